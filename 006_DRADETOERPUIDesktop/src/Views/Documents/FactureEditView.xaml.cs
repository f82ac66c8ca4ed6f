using System.Windows.Controls;
using DRADETO.ERP.UI.Desktop.Services;
using HandyControl.Controls;

namespace DRADETO.ERP.UI.Desktop.Views.Documents;

/// <summary>
/// Interaction logic for Invoice's View
/// </summary>
public partial class FactureEditView : Window
{
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="FactureEditView"/> class.
    /// </summary>
    public FactureEditView()
    {
        // A HandyControl window; its layout and bindings come entirely from its XAML markup file.
        this.InitializeComponent();      
    }
    #endregion Public Constructors
}
