/*
 * HandyControl window for editing a quote; its code-behind does nothing beyond loading the XAML
 * layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels;
using HandyControl.Controls;

namespace DRADETO.ERP.UI.Desktop.Views
{
    /// <summary>
    /// Logique d'interaction pour DevisEditView.xaml
    /// </summary>
    public partial class DevisEditView : HandyControl.Controls.Window
    {
        public DevisEditView()
        {
            InitializeComponent();
        }
    }
}
