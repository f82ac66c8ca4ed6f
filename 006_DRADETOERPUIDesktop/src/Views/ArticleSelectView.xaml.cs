/*
 * Code-behind for the article selection view; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class ArticleSelectView : UserControl
{
    public ArticleSelectView()
    {
        InitializeComponent();
    }
}
