/*
 * Provides a rich-text editor whose document is synced to bound RtfContent and PlainContent
 * strings and whose toolbar both shows and changes the formatting of the current selection.
 * Incoming RTF is loaded into the RichTextBox, and typing serialises the document back to RTF and
 * plain text. On a selection change, the font size, weight, style, underline, alignment, family
 * and foreground colour are read and pushed into the toolbar controls, while toolbar events apply
 * values back to the selection. One _isUpdating flag is shared by all these paths, so a write made
 * while syncing in one direction is not echoed back in the other.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace DRADETO.ERP.UI.Desktop.Controls;

public partial class RichTextEditor : UserControl
{
    /// <summary>
    /// The rich text (RTF) content represented as an RTF string.
    /// </summary>
    public static readonly DependencyProperty RtfContentProperty =
        DependencyProperty.Register(nameof(RtfContent), typeof(string), typeof(RichTextEditor),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRtfContentChanged));

    /// <summary>
    /// The plain text content represented as a raw string, ignoring styles and formatting.
    /// </summary>
    public static readonly DependencyProperty PlainContentProperty =
        DependencyProperty.Register(nameof(PlainContent), typeof(string), typeof(RichTextEditor),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    /// The hex color code (#AARRGGBB) of the text foreground at the currently selected text context.
    /// </summary>
    public static readonly DependencyProperty SelectionHexForegroundColorProperty =
        DependencyProperty.Register(nameof(SelectionHexForegroundColor), typeof(string), typeof(RichTextEditor),
            new PropertyMetadata("#FF000000", (obj, e) =>
            {
                // Runs whenever SelectionHexForegroundColor changes: a string such as "#FFFF0000"
                // is converted to a brush and applied to the selection; a string the converter
                // cannot read throws, and the empty catch absorbs it.
                try
                {
                    // Skipped while _isUpdating is set, which is the case when
                    // RtbEditor_SelectionChanged writes the selection's own colour into this
                    // property, so reading a colour never reapplies it.
                    if (obj is RichTextEditor control && !control._isUpdating)
                    {
                        Brush? brush = null;
                        if (e.NewValue is string hex && !string.IsNullOrEmpty(hex))
                        {
                            var converter = new System.Windows.Media.BrushConverter();
                            brush = converter.ConvertFromString(hex) as Brush;
                        }
                        if (brush != null)
                        {
                            control.ApplyPropertyValueToSelection(System.Windows.Documents.TextElement.ForegroundProperty, brush);
                        }
                    }
                }
                catch { }
            }));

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

    public string SelectionHexForegroundColor
    {
        get => (string)GetValue(SelectionHexForegroundColorProperty);
        set => SetValue(SelectionHexForegroundColorProperty, value);
    }

    /// <summary>
    /// Shared guard for document loading, text serialisation and toolbar refresh; each path sets
    /// it, does its work and clears it in a finally block.
    /// </summary>
    private bool _isUpdating;

    public RichTextEditor()
    {
        InitializeComponent();

        rtbEditor.TextChanged += RtbEditor_TextChanged;
        InitializeFontFamilies();
    }

    private void InitializeFontFamilies()
    {
        try
        {
            // Sorted by family name so the list is alphabetical; the lookup in
            // RtbEditor_SelectionChanged casts every item to FontFamily, which relies on this
            // list.
            cmbFontFamily.ItemsSource = Fonts.SystemFontFamilies
                .OrderBy(f => f.Source)
                .ToList();
        }
        catch { }
    }

    private static void OnRtfContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var myControl = (RichTextEditor)d;
        if (myControl._isUpdating) return;

        myControl.LoadRtfIntoEditor(e.NewValue as string);
    }

    private void LoadRtfIntoEditor(string? rtf)
    {
        // TextChanged raised by the load is ignored because of this flag, so RtfContent is not
        // rewritten from the freshly loaded document.
        _isUpdating = true;
        try
        {
            var doc = rtbEditor.Document;
            var textRange = new TextRange(doc.ContentStart, doc.ContentEnd);

            if (string.IsNullOrEmpty(rtf))
            {
                textRange.Text = string.Empty;
            }
            else
            {
                using var stream = new MemoryStream(Encoding.UTF8.GetBytes(rtf));
                textRange.Load(stream, DataFormats.Rtf);
            }
        }
        catch
        {
            // Un-parseable RTF? Insert raw text as fallback
            var textRange = new TextRange(rtbEditor.Document.ContentStart, rtbEditor.Document.ContentEnd);
            textRange.Text = rtf ?? string.Empty;
        }
        finally
        {
            _isUpdating = false;
        }
    }

    private void RtbEditor_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (_isUpdating) return;

        _isUpdating = true;
        try
        {
            var doc = rtbEditor.Document;
            var textRange = new TextRange(doc.ContentStart, doc.ContentEnd);

            // Update RtfContent
            using var stream = new MemoryStream();
            textRange.Save(stream, DataFormats.Rtf);
            // Setting RtfContent re-enters OnRtfContentChanged, which returns early because the
            // flag is still set.
            RtfContent = Encoding.UTF8.GetString(stream.ToArray());

            // Update PlainContent
            PlainContent = textRange.Text.TrimEnd('\r', '\n');
        }
        finally
        {
            _isUpdating = false;
        }
    }

    private void FontSizeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_isUpdating) return;

        // Items may be ComboBoxItem entries or plain strings; any other item type leaves sizeStr
        // null, TryParse then fails, and nothing is applied.
        if (e.AddedItems.Count > 0)
        {
            string? sizeStr = null;
            if (e.AddedItems[0] is ComboBoxItem cbi)
            {
                sizeStr = cbi.Content?.ToString();
            }
            else if (e.AddedItems[0] is string str)
            {
                sizeStr = str;
            }

            // Parsing uses the current culture, matching the size.ToString() that
            // RtbEditor_SelectionChanged writes into the box.
            if (double.TryParse(sizeStr, out double newSize))
            {
                ApplyFontSize(newSize);
            }
        }
    }

    /// <summary>
    /// Covers sizes typed into the editable box, which raise no SelectionChanged; text that does
    /// not parse, including empty text, is ignored.
    /// </summary>
    private void FontSizeComboBox_LostFocus(object sender, RoutedEventArgs e)
    {
        if (double.TryParse(cmbFontSize.Text, out double newSize))
        {
            ApplyFontSize(newSize);
        }
    }

    private void FontSizeComboBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            if (double.TryParse(cmbFontSize.Text, out double newSize))
            {
                ApplyFontSize(newSize);
                // Focus goes back to the editor so typing continues at the new size.
                rtbEditor.Focus();
            }
            // Enter is marked handled even when the text does not parse, so it goes no further
            // along the route.
            e.Handled = true;
        }
    }

    private void ApplyFontSize(double size)
    {
        if (rtbEditor != null)
        {
            rtbEditor.Selection.ApplyPropertyValue(System.Windows.Documents.TextElement.FontSizeProperty, size);
        }
    }

    private void RtbEditor_SelectionChanged(object sender, RoutedEventArgs e)
    {
        // The null checks cover the event firing before the named toolbar controls exist; the flag
        // also stops the controls' own change events from writing back to the selection while they
        // are refreshed.
        if (cmbFontSize == null || _isUpdating) return;

        _isUpdating = true;
        try
        {
            var fontSizeVal = rtbEditor.Selection.GetPropertyValue(System.Windows.Documents.TextElement.FontSizeProperty);
            // A selection with mixed sizes yields UnsetValue and clears the box; a uniform size of
            // 12 shows "12".
            if (fontSizeVal != DependencyProperty.UnsetValue && fontSizeVal is double size)
            {
                cmbFontSize.Text = size.ToString();
            }
            else
            {
                cmbFontSize.Text = string.Empty;
            }

            if (btnBold != null)
            {
                var fontWeightVal = rtbEditor.Selection.GetPropertyValue(System.Windows.Documents.TextElement.FontWeightProperty);
                // A toggle is checked only when the whole selection shares that value; a mixed
                // selection yields UnsetValue and leaves the button unchecked.
                btnBold.IsChecked = fontWeightVal != DependencyProperty.UnsetValue && fontWeightVal is FontWeight fw && fw == FontWeights.Bold;
            }

            if (btnItalic != null)
            {
                var fontStyleVal = rtbEditor.Selection.GetPropertyValue(System.Windows.Documents.TextElement.FontStyleProperty);
                btnItalic.IsChecked = fontStyleVal != DependencyProperty.UnsetValue && fontStyleVal is FontStyle fs && fs == FontStyles.Italic;
            }

            if (btnUnderline != null)
            {
                var decorationsVal = rtbEditor.Selection.GetPropertyValue(System.Windows.Documents.Inline.TextDecorationsProperty);
                // Checked when the selection's decorations include the standard underline.
                btnUnderline.IsChecked = decorationsVal != DependencyProperty.UnsetValue &&
                                        decorationsVal is TextDecorationCollection td && td.Contains(TextDecorations.Underline[0]);
            }

            if (btnAlignLeft != null && btnAlignCenter != null && btnAlignRight != null && btnAlignJustify != null)
            {
                var alignVal = rtbEditor.Selection.GetPropertyValue(System.Windows.Documents.Block.TextAlignmentProperty);
                // Exactly one alignment button is checked for a uniform alignment, and none for
                // mixed paragraphs.
                if (alignVal != DependencyProperty.UnsetValue && alignVal is TextAlignment ta)
                {
                    btnAlignLeft.IsChecked = (ta == TextAlignment.Left);
                    btnAlignCenter.IsChecked = (ta == TextAlignment.Center);
                    btnAlignRight.IsChecked = (ta == TextAlignment.Right);
                    btnAlignJustify.IsChecked = (ta == TextAlignment.Justify);
                }
                else
                {
                    btnAlignLeft.IsChecked = false;
                    btnAlignCenter.IsChecked = false;
                    btnAlignRight.IsChecked = false;
                    btnAlignJustify.IsChecked = false;
                }
            }

            if (cmbFontFamily != null)
            {
                var familyVal = rtbEditor.Selection.GetPropertyValue(System.Windows.Documents.TextElement.FontFamilyProperty);
                if (familyVal != DependencyProperty.UnsetValue)
                {
                    if (familyVal is FontFamily selFamily)
                    {
                        // Matches on family name ignoring case, since the selection's FontFamily
                        // instance need not be the one in the list; no match leaves the combo box
                        // with no selection.
                        var match = cmbFontFamily.Items.Cast<FontFamily>().FirstOrDefault(f => f.Source.Equals(selFamily.Source, StringComparison.OrdinalIgnoreCase));
                        cmbFontFamily.SelectedItem = match;
                    }
                    else
                    {
                        cmbFontFamily.SelectedItem = null;
                    }
                }
                else
                {
                    cmbFontFamily.SelectedItem = null;
                }
            }

            var foregroundVal = rtbEditor.Selection.GetPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty);
            // Mixed colours or a non-solid brush leave the stored hex value unchanged.
            if (foregroundVal != DependencyProperty.UnsetValue)
            {
                if (foregroundVal is SolidColorBrush brush)
                {
                    var color = brush.Color;
                    // SetCurrentValue keeps any binding on the property in place; opaque red
                    // (A=255, R=255, G=0, B=0) gives "#FFFF0000".
                    SetCurrentValue(SelectionHexForegroundColorProperty, $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}");
                }
            }
        }
        finally
        {
            _isUpdating = false;
        }
    }

    private void FontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Ignored while the toolbar is being refreshed, so selecting the matching family in
        // RtbEditor_SelectionChanged does not reapply it.
        if (_isUpdating) return;

        if (cmbFontFamily.SelectedItem != null)
        {
            ApplyPropertyValueToSelection(System.Windows.Documents.TextElement.FontFamilyProperty, cmbFontFamily.SelectedItem);
        }
    }

    private void ApplyPropertyValueToSelection(DependencyProperty dp, object dpVal)
    {
        try
        {
            // Exceptions from applying the value are swallowed, leaving the selection as it was.
            rtbEditor?.Selection?.ApplyPropertyValue(dp, dpVal);
        }
        catch { }
    }
}
