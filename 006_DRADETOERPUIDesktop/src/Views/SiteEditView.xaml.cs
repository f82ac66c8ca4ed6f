/*
 * Code-behind of the site edit window, which only loads markup.
 */
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class SiteEditView : Window
{
    public SiteEditView()
    {
        InitializeComponent();
    }
}
