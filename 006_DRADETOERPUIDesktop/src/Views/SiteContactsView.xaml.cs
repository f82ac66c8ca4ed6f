/*
 * Code-behind of the site contacts control, which only loads markup.
 */
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class SiteContactsView : UserControl
{
    public SiteContactsView()
    {
        InitializeComponent();
    }
}
