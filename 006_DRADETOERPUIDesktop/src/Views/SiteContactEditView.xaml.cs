/*
 * Code-behind of the site contact window, which only loads markup.
 */
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class SiteContactEditView : Window
{
    public SiteContactEditView()
    {
        InitializeComponent();
    }
}
