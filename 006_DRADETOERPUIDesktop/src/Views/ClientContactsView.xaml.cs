/*
 * Code-behind for this view; the constructor only builds its markup-defined components.
 */
namespace DRADETO.ERP.UI.Desktop.Views;

public partial class ClientContactsView
{
    public ClientContactsView()
    {
        InitializeComponent();
    }
}
