using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views.Documents;

/// <summary>
/// Interaction logic for ExportComptaListView
/// </summary>
public partial class ExportComptaListView : UserControl
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ExportComptaListView"/> class.
    /// </summary>
    public ExportComptaListView()
    {
        // The export list's layout and bindings come entirely from its XAML markup.
        this.InitializeComponent();
    }

    #endregion Public Constructors
}
