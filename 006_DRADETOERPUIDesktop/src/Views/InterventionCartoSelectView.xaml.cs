namespace DRADETO.ERP.UI.Desktop.Views;

/// <summary>
/// Logique d'interaction pour InterventionCartoSelectView.xaml
/// </summary>
public partial class InterventionCartoSelectView
{
    /// <summary>
    /// Code-behind holds only initialization; logic lives in the bound view model.
    /// </summary>
    public InterventionCartoSelectView()
    {
        InitializeComponent();
    }

}
