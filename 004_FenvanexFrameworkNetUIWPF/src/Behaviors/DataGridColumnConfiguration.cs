/*
 * Lets a XAML column declare a horizontal alignment, which is then applied to its header and, for
 * text columns, to the TextBlock in each cell. Setting the attached Alignment value runs
 * OnAlignmentChanged. That handler queues work on the dispatcher at Loaded priority, and the
 * queued work swaps the column's HeaderStyle and ElementStyle for new styles based on the current
 * ones plus alignment setters. Styles are rebuilt only when the value changes, so a column keeps
 * whatever was applied at its last change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Fenvanex.Framework.Net.UI.WPF.Behaviors
{
	/// <summary>
	/// WPFの DataGridColumn でセル内容およびヘッダの左右や垂直方向の整列を可能にする拡張
	/// 変更があった場合のみ表示が更新されるのでIsReadOnly以外を変更したい場合は予め表示したい各行を把握する必要がある
	/// .xaml での使用方法
	/// <DataGridTextColumn
	///   Header="Id" Width="30"
	///   Binding="{Binding Id}"
	///   behaviors:DataGridColumnConfiguration.Alignment="{Binding HorizontalAlignment, RelativeSource={RelativeSource Self}}"/>
	/// </summary>
	public static class DataGridColumnConfiguration
	{
    /// <summary>
    /// .xamlでの使用方法
    /// <DataGridTextColumn
    ///     behaviors:DataGridColumnConfiguration.Alignment="{Binding HorizontalAlignment, RelativeSource={RelativeSource Self}}"/>
    /// </summary>
    public static readonly DependencyProperty AlignmentProperty =
			DependencyProperty.RegisterAttached("Alignment", typeof(HorizontalAlignment?), typeof(DataGridColumnConfiguration),
				new PropertyMetadata(null, OnAlignmentChanged));

		public static void SetAlignment(DataGridColumn obj, HorizontalAlignment? value)
			=> obj.SetValue(AlignmentProperty, value);

		public static HorizontalAlignment? GetAlignment(DataGridColumn obj)
				=> (HorizontalAlignment?)obj.GetValue(AlignmentProperty);

		/// <summary>
		/// データグリッドカラムの行揃えを反映する
		/// </summary>
		private static void OnAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// A null value, which clears the property, returns here without touching the styles,
			// so setters added earlier stay in effect.
			if (d is not DataGridColumn column || e.NewValue is not HorizontalAlignment alignment)
				return;

			// 現在のスタイルを取得（なければアプリケーションリソースから取得）
			// Stylesフィールドのドキュメントには読み取り専用の旨が書かれているが条件付き代入では更新できるようなのでそれを利用する
			_ = Application.Current.Dispatcher.BeginInvoke(() =>
			{
				// The base is the column's own header style, then an implicit DataGridColumnHeader
				// style from application resources, then an empty style. Deriving through BasedOn
				// keeps the base's setters and adds the alignment.
				var currentHeaderStyle = column.HeaderStyle
				?? Application.Current.TryFindResource(typeof(DataGridColumnHeader)) as Style
				?? new Style(typeof(DataGridColumnHeader));

				// With neither an explicit nor an implicit header style, an empty style serves
				// as the base.
				if (currentHeaderStyle is not null)
				{
					var style = new Style(typeof(DataGridColumnHeader), currentHeaderStyle);
					style.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, alignment));

					// Each later change uses this derived style as its new base, so setters pile
					// up in a chain; the newest alignment wins because derived setters override
					// base ones.
					column.HeaderStyle = style;
				}

				if (column is DataGridTextColumn textCol)
				{
					// Unlike the header, there is no empty fallback here. Without an explicit
					// ElementStyle or an application-level TextBlock style, the cells keep their
					// current alignment.
					var currentElementStyle = textCol.ElementStyle
						?? Application.Current.TryFindResource(typeof(TextBlock)) as Style;

					if (currentElementStyle is not null)
					{
						var style = new Style(typeof(TextBlock), currentElementStyle);
						// セル（TextBlock）の水平配置を同期させる
						style.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, alignment));

						// 右寄せ時のみ、視覚的なバランスをとるためにマージンを付与する
						if (alignment == HorizontalAlignment.Right)
						{
							// Thickness(0, 0, 5, 0) means left 0, top 0, right 5, bottom 0, so
							// right-aligned text sits 5 units in from the cell's right edge.
							style.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(0, 0, 5, 0)));
						}

						textCol.ElementStyle = style;
					}
				}
			}, System.Windows.Threading.DispatcherPriority.Loaded);
		}
	}
}
