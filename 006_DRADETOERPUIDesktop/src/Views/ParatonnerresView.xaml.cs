/*
 * Code-behind of the list control; it only loads its markup.
 */
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class ParatonnerresView : UserControl
{
    public ParatonnerresView()
    {
        InitializeComponent();
    }
}
