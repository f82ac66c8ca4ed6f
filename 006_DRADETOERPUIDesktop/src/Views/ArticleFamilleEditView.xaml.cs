/*
 * Code-behind for the article family edit view; its base type comes from the XAML.
 */
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class ArticleFamilleEditView
{
    public ArticleFamilleEditView()
    {
        InitializeComponent();
    }
}
