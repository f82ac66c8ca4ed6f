/*
 * Code-behind of the edit window; it only loads its markup.
 */
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class ParatonnerreEditView : Window
{
    public ParatonnerreEditView()
    {
        InitializeComponent();
    }
}
