/*
 * WPF user control that only loads its XAML layout in the constructor; no other code-behind.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views
{
    /// <summary>
    /// Interaction logic for ClientSelectView.xaml
    /// </summary>
    public partial class ClientSelectView : System.Windows.Controls.UserControl
    {
        public ClientSelectView()
        {
            InitializeComponent();
        }
    }
}
