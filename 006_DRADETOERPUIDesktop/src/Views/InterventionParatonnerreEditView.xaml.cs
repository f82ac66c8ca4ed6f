namespace DRADETO.ERP.UI.Desktop.Views;

/// <summary>
/// Logique d'interaction pour InterventionParatonnerreEditView.xaml
/// </summary>
public partial class InterventionParatonnerreEditView
{
    /// <summary>
    /// Code-behind holds only initialization; logic lives in the bound view model.
    /// </summary>
    public InterventionParatonnerreEditView()
    {
        InitializeComponent();
    }
}
