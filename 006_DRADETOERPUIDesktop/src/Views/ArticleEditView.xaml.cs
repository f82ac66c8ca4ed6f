/*
 * Code-behind for the article edit view; its base type comes from the XAML.
 */
using System.Windows;
using DRADETO.ERP.UI.Desktop.ViewModels;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class ArticleEditView
{
    public ArticleEditView()
    {
        InitializeComponent();
    }
}
