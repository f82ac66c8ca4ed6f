/*
 * HandyControl window for editing a stock location; its code-behind only loads the XAML layout in
 * the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels;

namespace DRADETO.ERP.UI.Desktop.Views
{
    /// <summary>
    /// Interaction logic for StockLocationEditView.xaml
    /// </summary>
    public partial class StockLocationEditView : HandyControl.Controls.Window
    {
        public StockLocationEditView()
        {
            InitializeComponent();
        }
    }
}
