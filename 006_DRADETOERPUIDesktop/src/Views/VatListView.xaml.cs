using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views
{
    /// <summary>
    /// Interaction logic for VatListView.xaml
    /// </summary>
    public partial class VatListView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Only loads the XAML; the VAT list is driven by the bound DataContext.
        /// </summary>
        public VatListView()
        {
            InitializeComponent();
        }
    }
}
