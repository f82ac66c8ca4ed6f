namespace DRADETO.ERP.UI.Desktop.Views;

/// <summary>
/// Logique d'interaction pour InterventionListView.xaml
/// </summary>
public partial class InterventionListView
{
    /// <summary>
    /// Code-behind holds only initialization; logic lives in the bound view model.
    /// </summary>
    public InterventionListView()
    {
        InitializeComponent();
    }
}
