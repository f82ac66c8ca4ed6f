/*
 * Code-behind of the edit window; it only loads its markup.
 */
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class ClocheEditView : Window
{
    public ClocheEditView()
    {
        InitializeComponent();
    }
}
