/*
 * Keeps a templated RichTextBox in step with two strings. RtfContent set from outside is parsed
 * into the box, edits in the box are saved back to RtfContent, and PlainContent is refreshed
 * either way. OnApplyTemplate loads the current RtfContent, so a value set before the template
 * exists still appears.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace Fenvanex.Framework.Net.UI.WPF.Controls
{
	[TemplatePart(Name = "PART_rtbDisplay", Type = typeof(RichTextBox))]
	public class RichTextDisplay : Control
	{
		/// <summary>
		/// Set while loading or saving. Loading fires TextChanged and saving sets RtfContent, and
		/// both handlers return early while the flag is set.
		/// </summary>
		private bool _isUpdating = false;
		private RichTextBox rtbEditor;

		public static readonly DependencyProperty RtfContentProperty =
			DependencyProperty.Register(nameof(RtfContent), typeof(string), typeof(RichTextDisplay),
				new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRtfContentChanged));

		public static readonly DependencyProperty PlainContentProperty =
			DependencyProperty.Register(nameof(PlainContent), typeof(string), typeof(RichTextDisplay),
				new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public string RtfContent
		{
			get => (string)GetValue(RtfContentProperty);
			set => SetValue(RtfContentProperty, value);
		}

		public string PlainContent
		{
			get => (string)GetValue(PlainContentProperty);
			set => SetValue(PlainContentProperty, value);
		}

		static RichTextDisplay()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RichTextDisplay), new FrameworkPropertyMetadata(typeof(RichTextDisplay)));
		}

		public override void OnApplyTemplate()
		{
			if (rtbEditor != null) rtbEditor.TextChanged -= RtbEditor_TextChanged;

			base.OnApplyTemplate();

			rtbEditor = GetTemplateChild("PART_rtbDisplay") as RichTextBox;
			if (rtbEditor != null) rtbEditor.TextChanged += RtbEditor_TextChanged;

			LoadRtfIntoEditor(RtfContent);
		}

		private static void OnRtfContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = (RichTextDisplay)d;
			/// skip change to FlowDocument
			if (control._isUpdating) return;

			control.LoadRtfIntoEditor(e.NewValue as string);
		}
			
		private void LoadRtfIntoEditor(string rtf)
		{
			// There is no box before the template is applied, so nothing loads and PlainContent
			// stays as it was until OnApplyTemplate calls this again.
			if (rtbEditor == null) return;

			_isUpdating = true;
			try
			{
				var doc = rtbEditor.Document;
				var range = new TextRange(doc.ContentStart, doc.ContentEnd);
				if (string.IsNullOrEmpty(rtf)) range.Text = string.Empty;
				else
				{
					using var stream = new MemoryStream(Encoding.UTF8.GetBytes(rtf));
					range.Load(stream, DataFormats.Rtf);
				}
			}
			catch
			{
				// If loading fails, the raw string is shown as plain text instead.
				var range = new TextRange(rtbEditor.Document.ContentStart, rtbEditor.Document.ContentEnd);
				range.Text = rtf ?? string.Empty;
			}
			finally
			{
				_isUpdating = false;
			}

			// The document text ends in a paragraph break, so trailing CR and LF are trimmed.
			PlainContent = new TextRange(rtbEditor.Document.ContentStart, rtbEditor.Document.ContentEnd).Text.TrimEnd('\r', '\n');
		}
			
		private void RtbEditor_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (_isUpdating) return;

			_isUpdating = true;
			try
			{
				var range = new TextRange(rtbEditor.Document.ContentStart, rtbEditor.Document.ContentEnd);

				using (var stream = new MemoryStream())
				{
					// The callback that setting RtfContent raises returns because the flag is set,
					// so the box is not reloaded from its own output.
					range.Save(stream, DataFormats.Rtf);
					RtfContent = Encoding.UTF8.GetString(stream.ToArray());
				}

				PlainContent = range.Text.TrimEnd('\r', '\n');
			}
			finally
			{
				_isUpdating = false;
			}
		}
	}
}
