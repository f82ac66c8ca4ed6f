/*
 * A control with no logic of its own: the default style, keyed to this type in the static
 * constructor, renders it from these four properties.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Fenvanex.Framework.Net.UI.WPF.Controls
{
	public class ListDirectory : Control
	{
		public static readonly DependencyProperty ItemsSourceProperty =
			DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(ListDirectory), new PropertyMetadata(null));

		/// <summary>
		/// Binds two-way by default, so a plain binding receives whatever the template writes here
		/// without needing Mode=TwoWay.
		/// </summary>
		public static readonly DependencyProperty SelectedItemProperty =
			DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(ListDirectory),
				new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		/// <summary>
		/// Registered with no metadata, so it stays null until a style or a binding sets it.
		/// </summary>
		public static readonly DependencyProperty ItemButtonStyleProperty =
			DependencyProperty.Register(nameof(ItemButtonStyle), typeof(Style), typeof(ListDirectory));

		/// <summary>
		/// CornerRadius takes top-left, top-right, bottom-right, bottom-left in that order, so the
		/// default rounds the top-left by 4 and the bottom-left by 16 and leaves the right side
		/// square.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty =
			DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(ListDirectory), new PropertyMetadata(new CornerRadius(4, 0, 0, 16)));

		static ListDirectory()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ListDirectory), new FrameworkPropertyMetadata(typeof(ListDirectory)));
		}

		public IEnumerable ItemsSource
		{
			get => (IEnumerable)GetValue(ItemsSourceProperty);
			set => SetValue(ItemsSourceProperty, value);
		}

		public object SelectedItem
		{
			get => GetValue(SelectedItemProperty);
			set => SetValue(SelectedItemProperty, value);
		}

		public Style ItemButtonStyle
		{
			get => (Style)GetValue(ItemButtonStyleProperty);
			set => SetValue(ItemButtonStyleProperty, value);
		}

		public CornerRadius CornerRadius
		{
			get => (CornerRadius)GetValue(CornerRadiusProperty);
			set => SetValue(CornerRadiusProperty, value);
		}
	}
}
