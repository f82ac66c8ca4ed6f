using HandyControl.Controls;

namespace DRADETO.ERP.UI.Desktop.Views.Documents;

/// <summary>
/// Interaction logic for DevisChangeStatutView
/// </summary>
public partial class DevisChangeStatutView : Window
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DevisChangeStatutView"/> class.
    /// </summary>
    public DevisChangeStatutView()
    {
        // A HandyControl window; its layout and bindings come entirely from its XAML.
        this.InitializeComponent();
    }

    #endregion Public Constructors
}
