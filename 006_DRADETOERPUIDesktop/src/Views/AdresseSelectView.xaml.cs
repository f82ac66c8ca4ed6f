/*
 * HandyControl-free WPF user control whose code-behind only loads its XAML layout and adds no
 * logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels;

namespace DRADETO.ERP.UI.Desktop.Views
{
    /// <summary>
    /// Interaction logic for AdresseSelectView.xaml
    /// </summary>
    public partial class AdresseSelectView : System.Windows.Controls.UserControl
    {
        public AdresseSelectView()
        {
            InitializeComponent();
        }
    }
}
