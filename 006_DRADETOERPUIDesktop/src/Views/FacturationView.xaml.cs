using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

/// <summary>
/// Logique d'interaction pour FacturationView.xaml
/// </summary>
public partial class FacturationView : System.Windows.Controls.UserControl
{
    /// <summary>
    /// Only loads the XAML; invoicing behaviour comes from the bound DataContext.
    /// </summary>
    public FacturationView()
    {
        InitializeComponent();
    }
}
