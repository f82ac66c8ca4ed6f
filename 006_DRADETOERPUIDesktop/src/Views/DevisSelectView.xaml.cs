/*
 * WPF user control for choosing a quote; the constructor only loads its XAML, with no other
 * code-behind.
 */
using System.Windows;
using System.Windows.Controls;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels;

namespace DRADETO.ERP.UI.Desktop.Views
{
    /// <summary>
    /// Logique d'interaction pour DevisSelectView.xaml
    /// </summary>
    public partial class DevisSelectView : System.Windows.Controls.UserControl
    {
        public DevisSelectView()
        {
            InitializeComponent();
        }
    }
}
