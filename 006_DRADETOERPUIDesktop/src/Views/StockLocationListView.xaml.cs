/*
 * WPF user control listing stock locations; the constructor only loads its XAML layout and adds no
 * further logic.
 */
using System.Windows;
using System.Windows.Controls;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels;

namespace DRADETO.ERP.UI.Desktop.Views
{
    /// <summary>
    /// Interaction logic for StockLocationListView.xaml
    /// </summary>
    public partial class StockLocationListView : System.Windows.Controls.UserControl
    {
        public StockLocationListView()
        {
            InitializeComponent();
        }
    }
}
