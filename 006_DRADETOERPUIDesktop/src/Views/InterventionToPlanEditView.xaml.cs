/*
 * Code-behind for a HandyControl window. Its constructor only loads the XAML-defined content
 * through InitializeComponent and holds no other logic.
 */
using DRADETO.ERP.Shared.Model;
using HandyControl.Controls;


using DRADETO.ERP.UI.Desktop.ViewModels;
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views
{
    public partial class InterventionToPlanEditView : HandyControl.Controls.Window
    {
        public InterventionToPlanEditView()
        {
            InitializeComponent();
        }
    }
}
