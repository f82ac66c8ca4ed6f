/*
 * Runs a view-model command when a DataGrid row is double-clicked, with the row's data item as the
 * parameter. The attached DoubleClickCommand is usually set through RowStyle. Its change handler
 * subscribes the row's MouseDoubleClick to OnRowDoubleClick. On a double-click, that handler
 * checks that the click landed inside a cell before it queries and runs the command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Fenvanex.Framework.Net.UI.WPF.Behaviors
{
	public static class DataGridRowHelper
	{
		/// <summary>
		/// .xamlでの使用方法
		/// <DataGrid.RowStyle>
		///   <Style TargetType="DataGridRow">
		///         <Setter Property="behaviors:DataGridRowHelper.DoubleClickCommand" Value="{Binding DataContext.DoubleClickCommand, RelativeSource={RelativeSource AncestorType=DataGrid}}"/>
		///     </Style>
		/// </DataGrid.RowStyle>
		/// </summary>
		public static readonly DependencyProperty DoubleClickCommandProperty =
			DependencyProperty.RegisterAttached("DoubleClickCommand", typeof(ICommand), typeof(DataGridRowHelper), new PropertyMetadata(null, OnDoubleClickCommandChanged));

		public static void SetDoubleClickCommand(DependencyObject element, ICommand value)
			=> element.SetValue(DoubleClickCommandProperty, value);
		public static ICommand GetDoubleClickCommand(DependencyObject element)
			=> (ICommand)element.GetValue(DoubleClickCommandProperty);

		private static void OnDoubleClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is DataGridRow row)
			{
				// 既存のハンドラを解除（二重登録防止）
				row.MouseDoubleClick -= OnRowDoubleClick;
				// Assigning null only removes the handler. A new command re-adds it once, because
				// the removal above ran first.
				if (e.NewValue is ICommand)
					row.MouseDoubleClick += OnRowDoubleClick;
			}
		}

		private static void OnRowDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (sender is DataGridRow row)
			{
				// e.OriginalSource からビジュアルツリー上の親を遡り、DataGridCell があるか検証する
				if (e.OriginalSource is DependencyObject source && !IsVisualInCell(source))
					return;

				// The command is read again at click time, so a binding that changed after
				// subscription still takes effect.
				var command = GetDoubleClickCommand(row);
				// row.DataContext is the item shown in the row. If CanExecute returns false, the
				// event is left unhandled and keeps bubbling.
				if (command != null && command.CanExecute(row.DataContext))
				{
					e.Handled = true; // イベントの伝播を止める場合
					command.Execute(row.DataContext);
				}
			}
		}

		/// <summary>
		/// Walks up from the clicked element through VisualTreeHelper.GetParent until it finds a
		/// DataGridCell or reaches the root. Clicks on the row header or on space outside any cell
		/// return false.
		/// </summary>
		private static bool IsVisualInCell(DependencyObject dep)
		{
			DependencyObject parent = dep;

			while (parent != null)
			{
				if (parent is DataGridCell)
					return true;

				parent = VisualTreeHelper.GetParent(parent);
			}

			return false;
		}
	}
}
