/*
 * Replaces DataGrid's built-in sorting with sorting done by the view model. While Enabled is true,
 * a header click is intercepted in DataGrid_Sorting. That handler flips the clicked column's
 * arrow, clears the arrows on the other columns and passes the column's SortMemberPath and
 * direction to ISortableViewModel.ApplySort. On Loaded, ApplyDefaultSort copies the view model's
 * current sort back onto the matching column's arrow.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Fenvanex.Framework.Net.UI.Core.ViewModels;

namespace Fenvanex.Framework.Net.UI.WPF.Behaviors
{
	public static class DataGridSortBehavior
	{
		public static readonly DependencyProperty EnabledProperty =
			DependencyProperty.RegisterAttached("Enabled", typeof(bool), typeof(DataGridSortBehavior), new PropertyMetadata(false, OnEnabledChanged));

		public static void SetEnabled(DependencyObject element, bool value)
			=> element.SetValue(EnabledProperty, value);

		public static bool GetEnabled(DependencyObject element)
			=> (bool)element.GetValue(EnabledProperty);

		private static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not DataGrid dataGrid)
				return;

			// Turning the value from false to true subscribes both handlers, and turning it back
			// to false removes both.
			if ((bool)e.NewValue)
			{
        // 標準の並び替え挙動を上書き、ヘッダのクリック等によるソートで呼ばれる
				dataGrid.Sorting += DataGrid_Sorting;
				// 起動時に初期ソートを反映する
        dataGrid.Loaded += DataGrid_Loaded;
			}
			else
			{
				dataGrid.Sorting -= DataGrid_Sorting;
        dataGrid.Loaded -= DataGrid_Loaded;
      }
		}

		private static void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
		{
			// 並び替えの標準動作のキャンセル
			if (sender is not DataGrid dataGrid)
				return;

			// Marking the event handled stops the grid from sorting its own view, so the order
			// comes only from ApplySort.
			e.Handled = true;

			// Direction example: a column showing Ascending becomes Descending, while one with no
			// arrow (null) or Descending becomes Ascending.
			var column = e.Column;

			// 方向切り替え
			var direction = column.SortDirection is ListSortDirection.Ascending
				? ListSortDirection.Descending
				: ListSortDirection.Ascending;

			// 他の列の矢印を消す
			foreach (var other in dataGrid.Columns)
			{
				if (other != column)
					other.SortDirection = null;
			}

			// 現在列のソート方向を更新（ヘッダ矢印表示）
			column.SortDirection = direction;

			// The arrows above are already updated when the DataContext is not sortable or the
			// column has no SortMemberPath, but in those cases no sort is applied.
			if (dataGrid.DataContext is not ISortableViewModel viewModel)
				return;

			if (string.IsNullOrEmpty(column.SortMemberPath))
				return;

			viewModel.ApplySort(column.SortMemberPath, direction);
		}

    private static void DataGrid_Loaded(object sender, RoutedEventArgs e)
    {
      if (sender is not DataGrid dataGrid) return;
      // Loaded can fire each time the grid enters the visual tree, so the view model's sort is
      // re-read every time.
      ApplyDefaultSort(dataGrid);
    }

    private static void ApplyDefaultSort(DataGrid dataGrid)
    {
      if (dataGrid.DataContext is not ISortableViewModel viewModel)
        return;
      // UIに表示されているDataGridが保持しているカラムを、
      // VMの状態に合わせて更新する
      var sortMemberPath = viewModel.SortMemberPath;
      if (string.IsNullOrEmpty(sortMemberPath)) return;

      // Columns are matched by exact SortMemberPath. If no column matches, nothing changes and the
      // grid shows no arrow.
      var column = dataGrid.Columns.FirstOrDefault(c => c.SortMemberPath == sortMemberPath);
      if (column is not null)
      {
        column.SortDirection = viewModel.SortDirection;
        // Only the arrow is set here. ApplySort is not called, so the data order is whatever the
        // view model already holds.
        dataGrid.Items.Refresh(); // 念のため再描画
      }
    }
  }
}
