/*
 * Code-behind of the observation edit window, which only loads markup.
 */
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class SiteObservationEditView : Window
{
    public SiteObservationEditView()
    {
        InitializeComponent();
    }
}
