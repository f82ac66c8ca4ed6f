/*
 * HandyControl window whose constructor only loads its XAML layout.
 */
using HandyControl.Controls;

namespace DRADETO.ERP.UI.Desktop.Views
{
    public partial class ClientEditView : Window
    {
        public ClientEditView()
        {
            InitializeComponent();
        }
    }
}
