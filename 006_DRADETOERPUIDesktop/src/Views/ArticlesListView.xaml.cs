/*
 * Code-behind for the articles list view; the constructor only loads the XAML markup.
 */
using DRADETO.ERP.UI.Desktop.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class ArticlesListView : UserControl
{
    public ArticlesListView()
    {
        InitializeComponent();
    }
}
