using HandyControl.Controls;

namespace DRADETO.ERP.UI.Desktop.Views.Documents;

/// <summary>
/// Interaction logic for RelanceEditView
/// </summary>
public partial class RelanceEditView : Window
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="RelanceEditView"/> class.
    /// </summary>
    public RelanceEditView()
    {
        // A HandyControl window; its layout and bindings come entirely from its XAML.
        this.InitializeComponent();
    }

    #endregion Public Constructors
}
