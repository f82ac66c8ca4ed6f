/*
 * Runs a view-model command when an item container in a list control is double-clicked, such as a
 * ListViewItem set through ItemContainerStyle, with the item's DataContext as the parameter. The
 * change handler subscribes MouseDoubleClick for any Control. The click handler applies a cell
 * check only when the control is a DataGridRow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Fenvanex.Framework.Net.UI.WPF.Behaviors
{
	public static class ListControlItemHelper
	{
		/// <summary>
		/// .xamlでの使用方法
		/// <ListView.ItemContainerStyle>
		///   <Style TargetType="ListViewItem">
		///     <Setter Property="behaviors:ListControlItemHelper.DoubleClickCommand" Value="{Binding DataContext.DoubleClickCommand, RelativeSource={RelativeSource AncestorType=ListView}}"/>
		///   </Style>
		/// </ListView.ItemContainerStyle>
		/// </summary>
		public static readonly DependencyProperty DoubleClickCommandProperty =
			DependencyProperty.RegisterAttached("DoubleClickCommand", typeof(ICommand), typeof(ListControlItemHelper),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnDoubleClickCommandChanged)
			{
				BindsTwoWayByDefault = false
			});

		public static void SetDoubleClickCommand(DependencyObject element, ICommand value)
			=> element.SetValue(DoubleClickCommandProperty, value);
		public static ICommand GetDoubleClickCommand(DependencyObject element)
			=> (ICommand)element.GetValue(DoubleClickCommandProperty);

		private static void OnDoubleClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is Control control)
			{
				// Removing before adding keeps exactly one subscription when the command is
				// replaced. Setting null leaves it unsubscribed.
				control.MouseDoubleClick -= OnItemDoubleClick;
				if (e.NewValue is ICommand)
					control.MouseDoubleClick += OnItemDoubleClick;
			}
		}

		private static void OnItemDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// For controls other than DataGridRow, a double-click anywhere inside the container
			// counts, including padding and borders.
			if (sender is Control control)
			{
				// e.OriginalSource からビジュアルツリー上の親を遡り、DataGridCell があるか検証する
				if (e.OriginalSource is DependencyObject source && control is DataGridRow && !IsVisualInCell(source))
					return;

				// DataGridRow, 伝播されたイベントは内部で扱われるため ListControl/TreeControl イベントのみ

				var command = GetDoubleClickCommand(control);
				// Handled is set only when the command actually runs. Otherwise the event keeps
				// routing to outer elements.
				if (command != null && command.CanExecute(control.DataContext))
				{
					e.Handled = true; // イベントの伝播を止める場合
					command.Execute(control.DataContext);
				}
			}
		}

		/// <summary>
		/// Walks parent links from the clicked element until a DataGridCell is found or the tree
		/// ends.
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
