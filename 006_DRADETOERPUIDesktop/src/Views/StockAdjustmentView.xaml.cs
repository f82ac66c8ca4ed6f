/*
 * Code-behind for the stock adjustment view; its base type comes from the XAML.
 */
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class StockAdjustmentView
{
    public StockAdjustmentView()
    {
        InitializeComponent();
    }
}
