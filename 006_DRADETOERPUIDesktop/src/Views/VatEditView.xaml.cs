/*
 * HandyControl window for editing a VAT rate; the constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using DRADETO.ERP.UI.Desktop.ViewModels;

namespace DRADETO.ERP.UI.Desktop.Views
{
    /// <summary>
    /// Interaction logic for VatEditView.xaml
    /// </summary>
    public partial class VatEditView : HandyControl.Controls.Window
    {
        public VatEditView()
        {
            InitializeComponent();
        }
    }
}
