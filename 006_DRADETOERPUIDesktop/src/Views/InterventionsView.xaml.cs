/*
 * Code-behind for a user control; its constructor only calls InitializeComponent.
 */
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views
{
    public partial class InterventionsView : UserControl
    {
        public InterventionsView()
        {
            InitializeComponent();
        }
    }
}
