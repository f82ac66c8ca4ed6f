using System.Windows;
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views.Documents;

/// <summary>
/// Interaction logic for FactureListView.xaml
/// </summary>
public partial class FactureListView : UserControl
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="FactureListView"/> class.
    /// </summary>
    public FactureListView()
    {
        // The list's layout, columns and bindings come entirely from its XAML markup file.
        this.InitializeComponent();
    }

    #endregion Public Constructors
}
