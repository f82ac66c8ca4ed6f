using HandyControl.Controls;

namespace DRADETO.ERP.UI.Desktop.Views.Documents;

/// <summary>
/// Interaction logic for ReglementEditView
/// </summary>
public partial class ReglementEditView : Window
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ReglementEditView"/> class.
    /// </summary>
    public ReglementEditView()
    {
        // A HandyControl window; its layout and bindings come entirely from its XAML.
        this.InitializeComponent();
    }

    #endregion Public Constructors
}
