/*
 * HandyControl window for editing a stock movement; besides loading its XAML, it only handles a
 * close button.
 */
using System.Windows;
using HandyControl.Controls;

namespace DRADETO.ERP.UI.Desktop.Views
{
    /// <summary>
    /// Interaction logic for StockMovementEditView.xaml
    /// </summary>
    public partial class StockMovementEditView : HandyControl.Controls.Window
    {
        public StockMovementEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes the window directly from code-behind, without going through the view model.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
