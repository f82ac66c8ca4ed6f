/*
 * Code-behind of the clients list control; it only loads markup.
 */
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class ClientsListView : UserControl
{
    public ClientsListView()
    {
        InitializeComponent();
    }
}
