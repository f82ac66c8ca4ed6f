/*
 * Code-behind of the contract edit window, which only loads markup.
 */
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class ContratEditView : Window
{
    public ContratEditView()
    {
        InitializeComponent();
    }
}
