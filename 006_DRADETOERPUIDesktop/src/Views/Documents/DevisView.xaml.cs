using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views.Documents;

/// <summary>
/// Interaction logic for DevisView
/// </summary>
public partial class DevisView : UserControl
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DevisView"/> class.
    /// </summary>
    public DevisView()
    {
        // The view's layout and bindings come entirely from its XAML markup.
        this.InitializeComponent();
    }

    #endregion Public Constructors
}
