using DRADETO.ERP.UI.Desktop.ViewModels;
using HandyControl.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow
{
    /// <summary>
    /// The view model is injected and set as DataContext, so bindings resolve against it.
    /// </summary>
    public MainWindow(MainViewModel vm)
    {
        InitializeComponent ();
        DataContext = vm;
    }
}
