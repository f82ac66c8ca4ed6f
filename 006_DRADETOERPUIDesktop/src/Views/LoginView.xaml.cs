using System.Windows;
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

/// <summary>
/// Interaction logic for LoginView.xaml
/// </summary>
public partial class LoginView
{
    public LoginView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Gère l'événement Loaded du PasswordBox.
    /// </summary>
    private void PassBox_Loaded(object sender, RoutedEventArgs e)
    {
    }
}
