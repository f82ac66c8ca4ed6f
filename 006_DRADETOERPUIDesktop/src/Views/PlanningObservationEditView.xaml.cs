namespace DRADETO.ERP.UI.Desktop.Views;

/// <summary>
/// Interaction logic for PlanningObservationEditView.xaml
/// </summary>
public partial class PlanningObservationEditView
{
    /// <summary>
    /// Only builds the XAML-defined content; no behaviour is added here.
    /// </summary>
    public PlanningObservationEditView()
    {
        InitializeComponent();
    }
}
