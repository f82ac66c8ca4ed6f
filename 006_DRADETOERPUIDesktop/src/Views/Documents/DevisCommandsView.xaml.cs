using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views.Documents;

/// <summary>
/// Interaction logic for DevisCommandsView
/// </summary>
public partial class DevisCommandsView : UserControl
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DevisCommandsView"/> class.
    /// </summary>
    public DevisCommandsView()
    {
        // The command bar's layout and bindings come entirely from its XAML markup.
        this.InitializeComponent();
    }

    #endregion Public Constructors
}
