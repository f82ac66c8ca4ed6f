namespace DRADETO.ERP.UI.Desktop.Views
{
    /// <summary>
    /// Interaction logic for StockMovementReceiptView.xaml
    /// </summary>
    public partial class StockMovementReceiptView : HandyControl.Controls.Window
    {
        /// <summary>
        /// Only loads the XAML; receipt data reaches the window through its DataContext.
        /// </summary>
        public StockMovementReceiptView()
        {
            InitializeComponent();
        }
    }
}
