/*
 * Code-behind for the article export dialog view, which only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class ArticleExportDialogView : UserControl
{
    public ArticleExportDialogView()
    {
        InitializeComponent();
    }
}
