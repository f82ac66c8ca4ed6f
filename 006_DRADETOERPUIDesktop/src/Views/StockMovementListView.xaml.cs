/*
 * WPF user control listing stock movements; the constructor only loads its XAML layout, nothing
 * more.
 */
using System.Windows.Controls;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels;

namespace DRADETO.ERP.UI.Desktop.Views
{
    /// <summary>
    /// Interaction logic for StockMovementListView.xaml
    /// </summary>
    public partial class StockMovementListView : System.Windows.Controls.UserControl
    {
        public StockMovementListView()
        {
            InitializeComponent();
        }
    }
}
