using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views.Documents;

/// <summary>
/// Interaction logic for FacturesSelectView
/// </summary>
public partial class FacturesSelectView : UserControl
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="FacturesSelectView"/> class.
    /// </summary>
    public FacturesSelectView()
    {
        // The selection list's layout and bindings come entirely from its XAML markup.
        this.InitializeComponent();
    }

    #endregion Public Constructors
}
