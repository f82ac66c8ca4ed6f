/*
 * Shows a HandyControl ColorPicker in a drop-down opened by a template button, and exposes the
 * colour both as SelectedBrush and as SelectedHexColor. SelectedHexColor holds the committed
 * colour. While the drop-down is open, SelectedBrush is a working copy: ColorPicker_Confirmed
 * writes it into the hex string, and Canceled, or any close, rebuilds it from the hex string. The
 * _isInternalChange flag is shared by the three property callbacks and the cancel handler, and
 * marks each derived assignment so that the callback it raises does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Fenvanex.Framework.Net.UI.WPF.Extensions;
using HandyControl.Controls;
using HandyControl.Data;

namespace Fenvanex.Framework.Net.UI.WPF.Controls
{
	[TemplatePart(Name = "PART_ButtonOpen", Type = typeof(Button))]
	[TemplatePart(Name = "PART_ColorPicker", Type = typeof(ColorPicker))]
	public class ColorPickerPopup : Control
	{
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register(nameof(Title), typeof(string), typeof(ColorPickerPopup), new PropertyMetadata(string.Empty));

		public static readonly DependencyProperty TitlePlacementProperty =
			DependencyProperty.Register(nameof(TitlePlacement), typeof(TitlePlacementType), typeof(ColorPickerPopup), new PropertyMetadata(TitlePlacementType.Left));

		/// <summary>
		/// Defaults to false. Only the change to false does any work, in OnIsDropDownOpenChanged,
		/// which rebuilds the brush from the hex string.
		/// </summary>
		public static readonly DependencyProperty IsDropDownOpenProperty =
			DependencyProperty.Register(nameof(IsDropDownOpen), typeof(bool), typeof(ColorPickerPopup), new PropertyMetadata(false, OnIsDropDownOpenChanged));

		/// <summary>
		/// Kept in step with SelectedHexColor both ways, so binding either one is enough to read or
		/// set the colour. Brush changes made while the drop-down is open reach the hex value only on confirm.
		/// </summary>
		public static readonly DependencyProperty SelectedBrushProperty =
			DependencyProperty.Register(nameof(SelectedBrush), typeof(System.Windows.Media.SolidColorBrush), typeof(ColorPickerPopup),
				new FrameworkPropertyMetadata(System.Windows.Media.Brushes.White, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedBrushChanged));

		/// <summary>
		/// The default "#FFFFFFFF" is the same opaque white as SelectedBrush's default, so the two
		/// start in agreement without any callback running.
		/// </summary>
		public static readonly DependencyProperty SelectedHexColorProperty =
			DependencyProperty.Register(nameof(SelectedHexColor), typeof(string), typeof(ColorPickerPopup),
				new FrameworkPropertyMetadata("#FFFFFFFF", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedHexColorChanged));

		public string Title
		{
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}

		public TitlePlacementType TitlePlacement
		{
			get => (TitlePlacementType)GetValue(TitlePlacementProperty);
			set => SetValue(TitlePlacementProperty, value);
		}

		public bool IsDropDownOpen
		{
			get => (bool)GetValue(IsDropDownOpenProperty);
			set => SetValue(IsDropDownOpenProperty, value);
		}

		public System.Windows.Media.SolidColorBrush SelectedBrush
		{
			get => (System.Windows.Media.SolidColorBrush)GetValue(SelectedBrushProperty);
			set => SetValue(SelectedBrushProperty, value);
		}

		public string SelectedHexColor
		{
			get => (string)GetValue(SelectedHexColorProperty);
			set => SetValue(SelectedHexColorProperty, value);
		}

		/// <summary>
		/// True only for the span of one derived assignment, so the callback that assignment raises
		/// returns at once; every setter clears it straight after.
		/// </summary>
		private bool _isInternalChange = false;
		private Button _buttonOpen;
		private ColorPicker _colorPicker;

		static ColorPickerPopup()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPickerPopup), new FrameworkPropertyMetadata(typeof(ColorPickerPopup)));
		}

		private static void OnSelectedBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is ColorPickerPopup draftColorPicker)
			{
				// Set while the other property is being derived; returning here stops brush -> hex
				// -> brush ping-pong. While the drop-down is open the brush is a draft that Confirmed
				// commits or Canceled reverts.
				if (draftColorPicker._isInternalChange || draftColorPicker.IsDropDownOpen) return;
				draftColorPicker._isInternalChange = true;
				draftColorPicker.SelectedHexColor = draftColorPicker.SelectedBrush.ToHexa(true);
				draftColorPicker._isInternalChange = false;
			}
		}

		private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Closing without Confirmed (click outside, toggle button) drops the draft, as Canceled does.
			if (d is ColorPickerPopup draftColorPicker && !(bool)e.NewValue)
			{
				draftColorPicker._isInternalChange = true;
				draftColorPicker.SelectedBrush = draftColorPicker.SelectedHexColor.ToSolidColorBrush();
				draftColorPicker._isInternalChange = false;
			}
		}

		/// <summary>
		/// Unlike the brush callback, this one ignores IsDropDownOpen, so a hex value set while the
		/// drop-down is open replaces the working brush at once.
		/// </summary>
		private static void OnSelectedHexColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is ColorPickerPopup draftColorPicker)
			{
				if (draftColorPicker._isInternalChange) return;
				draftColorPicker._isInternalChange = true;
				draftColorPicker.SelectedBrush = draftColorPicker.SelectedHexColor.ToSolidColorBrush();
				draftColorPicker._isInternalChange = false;
			}
		}

		/// <summary>
		/// Handlers come off the old parts before the new parts are looked up, so applying a
		/// template again leaves no stale part wired and no handler attached twice.
		/// </summary>
		public override void OnApplyTemplate()
		{
			if (_buttonOpen != null)
				_buttonOpen.Click -= SplitButton_Click;

			if (_colorPicker != null)
			{
				_colorPicker.Confirmed -= ColorPicker_Confirmed;
				_colorPicker.Canceled -= ColorPicker_Canceled;
			}

			base.OnApplyTemplate();

			// The as-casts give null for a part that is missing or of the wrong type, and the
			// matching events are then simply not wired.
			_buttonOpen = GetTemplateChild("PART_ButtonOpen") as Button;
			_colorPicker = GetTemplateChild("PART_ColorPicker") as ColorPicker;

			if (_buttonOpen != null)
				_buttonOpen.Click += SplitButton_Click;

			if (_colorPicker != null)
			{
				_colorPicker.Confirmed += ColorPicker_Confirmed;
				_colorPicker.Canceled += ColorPicker_Canceled;
			}
		}

		private void SplitButton_Click(object sender, RoutedEventArgs e)
		{
			IsDropDownOpen = !IsDropDownOpen;
		}

		/// <summary>
		/// The colour comes from SelectedBrush, not from the event argument. Setting the hex value
		/// here, with the flag clear, also runs OnSelectedHexColorChanged, which rebuilds the brush
		/// from that value before the close does the same again.
		/// </summary>
		private void ColorPicker_Confirmed(object sender, FunctionEventArgs<System.Windows.Media.Color> e)
		{
			SelectedHexColor = SelectedBrush.ToHexa(true);
			IsDropDownOpen = false;
		}

		/// <summary>
		/// Restores the brush from the committed hex value and then closes; the close runs
		/// OnIsDropDownOpenChanged, which rebuilds the brush from the same hex value once more.
		/// </summary>
		private void ColorPicker_Canceled(object sender, System.EventArgs e)
		{
			this._isInternalChange = true;
			SelectedBrush = SelectedHexColor.ToSolidColorBrush();
			this._isInternalChange = false;

			IsDropDownOpen = false;
		}
	}
}
