/*
 * Code-behind of the contracts list control, which only loads markup.
 */
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class ContratsView : UserControl
{
    public ContratsView()
    {
        InitializeComponent();
    }
}
