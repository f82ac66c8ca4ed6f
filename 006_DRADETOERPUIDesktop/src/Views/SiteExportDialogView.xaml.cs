/*
 * Code-behind of the site export dialog, which only loads markup.
 */
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class SiteExportDialogView : UserControl
{
    public SiteExportDialogView()
    {
        InitializeComponent();
    }
}
