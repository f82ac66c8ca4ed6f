using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

/// <summary>
/// Interaction logic for Update's View
/// </summary>
public partial class UpdateView : UserControl
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateView"/> class.
    /// </summary>
    public UpdateView()
    {
        // The view's layout and bindings come entirely from its XAML markup.
        this.InitializeComponent();
    }

    #endregion Public Constructors
}
