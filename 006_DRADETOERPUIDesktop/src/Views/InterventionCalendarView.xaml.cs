namespace DRADETO.ERP.UI.Desktop.Views;

/// <summary>
/// Logique d'interaction pour InterventionCalendarView.xaml
/// </summary>
public partial class InterventionCalendarView
{
    /// <summary>
    /// Code-behind holds only initialization; logic lives in the bound view model.
    /// </summary>
    public InterventionCalendarView()
    {
        InitializeComponent();
    }
}
