/*
 * Code-behind for the article stock status view, with no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views
{
    /// <summary>
    /// Logique d?interaction pour ArticleStockStatusView.xaml
    /// </summary>
    public partial class ArticleStockStatusView : UserControl
    {
        public ArticleStockStatusView()
        {
            // Builds the controls declared in the XAML; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
