/*
 * Attached RowCount and ColumnCount properties let markup give a Grid a number of rows or columns
 * instead of listing definitions. Each change clears the grid's existing definitions and adds the
 * requested count again. Rows are sized Auto and columns share the width equally.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Behaviors
{
    public static class GridHelper
    {
        #region RowCount Property

        public static readonly DependencyProperty RowCountProperty =
            DependencyProperty.RegisterAttached("RowCount", typeof(int), typeof(GridHelper), new PropertyMetadata(0, OnRowCountChanged));

        public static int GetRowCount(DependencyObject obj) => (int)obj.GetValue(RowCountProperty);
        public static void SetRowCount(DependencyObject obj, int value) => obj.SetValue(RowCountProperty, value);

        /// <summary>
        /// Setting 3 yields three Auto-height rows; any row definitions already present, including
        /// ones written in markup, are removed first.
        /// </summary>
        private static void OnRowCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // On anything other than a Grid the value is stored but has no effect.
            if (d is Grid grid)
            {
                grid.RowDefinitions.Clear();
                int count = (int)e.NewValue;
                // A count of zero or below adds nothing, leaving the grid with no row definitions.
                for (int i = 0; i < count; i++)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
            }
        }

        #endregion

        #region ColumnCount Property

        public static readonly DependencyProperty ColumnCountProperty =
            DependencyProperty.RegisterAttached("ColumnCount", typeof(int), typeof(GridHelper), new PropertyMetadata(0, OnColumnCountChanged));

        public static int GetColumnCount(DependencyObject obj) => (int)obj.GetValue(ColumnCountProperty);
        public static void SetColumnCount(DependencyObject obj, int value) => obj.SetValue(ColumnCountProperty, value);

        private static void OnColumnCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Grid grid)
            {
                // Every column gets 1*, so ColumnCount 4 yields four columns of a quarter of the
                // width each.
                grid.ColumnDefinitions.Clear();
                int count = (int)e.NewValue;
                for (int i = 0; i < count; i++)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }
            }
        }

        #endregion
    }
}
