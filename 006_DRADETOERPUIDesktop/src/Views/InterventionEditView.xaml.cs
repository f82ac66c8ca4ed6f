/*
 * Code-behind for the intervention edit view; it only loads its XAML.
 */
namespace DRADETO.ERP.UI.Desktop.Views;

public partial class InterventionEditView
{
    public InterventionEditView()
    {
        InitializeComponent();
    }
}
