/*
 * WPF user control for a client's addresses; its constructor only loads the XAML layout, with no
 * further code-behind.
 */
using System.Windows;
using System.Windows.Controls;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels;

namespace DRADETO.ERP.UI.Desktop.Views
{
    /// <summary>
    /// Interaction logic for ClientAdressesView.xaml
    /// </summary>
    public partial class ClientAdressesView : System.Windows.Controls.UserControl
    {
        public ClientAdressesView()
        {
            InitializeComponent();
        }
    }
}
