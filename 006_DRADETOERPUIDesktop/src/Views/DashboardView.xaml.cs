/*
 * WPF user control whose code-behind only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using DRADETO.ERP.UI.Desktop.ViewModels;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class DashboardView : System.Windows.Controls.UserControl
{
    public DashboardView()
    {
        InitializeComponent();
    }
}
