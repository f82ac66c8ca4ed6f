using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

/// <summary>
/// Interaction logic for ValidationDialogView
/// </summary>
public partial class ValidationDialogView : UserControl
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ValidationDialogView"/> class.
    /// </summary>
    public ValidationDialogView()
    {
        // The dialog's layout and bindings come entirely from its XAML markup.
        this.InitializeComponent();
    }

    #endregion Public Constructors
}
