namespace DRADETO.ERP.UI.Desktop.Views;

/// <summary>
/// Logique d'interaction pour FileEditView.xaml
/// </summary>
public partial class FileEditView
{
    /// <summary>
    /// Code-behind holds only initialization; logic lives in the bound view model.
    /// </summary>
    public FileEditView()
    {
        InitializeComponent();
    }
}
