namespace DRADETO.ERP.UI.Desktop.Views;

/// <summary>
/// Interaction logic for SettingsView.xaml
/// </summary>
public partial class SettingsView
{
    /// <summary>
    /// Only builds the XAML-defined content; no behaviour is added here.
    /// </summary>
    public SettingsView()
    {
        InitializeComponent();
    }
}
