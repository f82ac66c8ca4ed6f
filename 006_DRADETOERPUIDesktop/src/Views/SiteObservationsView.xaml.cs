/*
 * Code-behind of the site observations control, which only loads markup.
 */
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class SiteObservationsView : UserControl
{
    public SiteObservationsView()
    {
        InitializeComponent();
    }
}
