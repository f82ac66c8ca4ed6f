using System.Windows;
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views.Documents;

/// <summary>
/// Interaction logic for ReglementListView
/// </summary>
public partial class ReglementListView : UserControl
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ReglementListView"/> class.
    /// </summary>
    public ReglementListView()
    {
        // The list's layout, columns and bindings come entirely from its XAML markup file.
        this.InitializeComponent();
    }

    #endregion Public Constructors
}
