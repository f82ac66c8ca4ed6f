/*
 * Code-behind for a site selection user control; it only loads its XAML-defined layout when
 * constructed and holds no other logic.
 */
using DRADETO.ERP.Shared.Model;
using CommunityToolkit.Mvvm.Messaging;
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views
{
    /// <summary>
    /// Logique d'interaction pour SiteSelectView.xaml
    /// </summary>
    public partial class SiteSelectView : UserControl
    {
        public SiteSelectView()
        {
            InitializeComponent();
        }
    }
}
