using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views.Documents;

/// <summary>
/// Interaction logic for ArticlesSelectView
/// </summary>
public partial class ArticlesSelectView : UserControl
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ArticlesSelectView"/> class.
    /// </summary>
    public ArticlesSelectView()
    {
        // The selection list's layout and bindings come entirely from its XAML markup.
        this.InitializeComponent();
    }

    #endregion Public Constructors
}
