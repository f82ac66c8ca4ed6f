using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

/// <summary>
/// Interaction logic for Site's View
/// </summary>
public partial class SitesView : UserControl
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SitesView"/> class.
    /// </summary>
    public SitesView()
    {
        // The view's layout and bindings come entirely from its XAML.
        this.InitializeComponent();
    }

    #endregion Public Constructors
}
