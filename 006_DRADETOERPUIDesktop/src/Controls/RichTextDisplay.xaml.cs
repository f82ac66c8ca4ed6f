/*
 * Shows an RTF string in a RichTextBox and keeps two bound strings in step with it. RtfContent
 * flows in and is loaded into the document, while edits in the box are saved back out as RTF and
 * as plain text. A shared _isUpdating flag breaks the loop between the property callback and the
 * box's TextChanged event. Because of it, loading a document does not immediately re-serialise it,
 * and writing RtfContent after an edit does not reload it.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DRADETO.ERP.UI.Desktop.Controls;

public partial class RichTextDisplay : UserControl
{
    /// <summary>
    /// The RTF content string to bind to this display control.
    /// </summary>
    public static readonly DependencyProperty RtfContentProperty =
        DependencyProperty.Register(nameof(RtfContent), typeof(string), typeof(RichTextDisplay),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRtfContentChanged));

    /// <summary>
    /// The plain text content string output of this display control.
    /// </summary>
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

    /// <summary>
    /// True while one direction of the sync is running; both OnRtfContentChanged and
    /// RtbEditor_TextChanged check it before doing anything.
    /// </summary>
    private bool _isUpdating;

    public RichTextDisplay()
    {
        InitializeComponent();

        rtbEditor.TextChanged += RtbEditor_TextChanged;
    }

    private static void OnRtfContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var myControl = (RichTextDisplay)d;
        if (myControl._isUpdating) return;

        myControl.LoadRtfIntoEditor(e.NewValue as string);
    }

    private void LoadRtfIntoEditor(string rtf)
    {
        _isUpdating = true;
        try
        {
            var doc = rtbEditor.Document;
            var textRange = new TextRange(doc.ContentStart, doc.ContentEnd);

            // Null or empty input clears the document instead of being parsed.
            if (string.IsNullOrEmpty(rtf))
            {
                textRange.Text = string.Empty;
            }
            else
            {
                // The string is encoded as UTF-8 bytes because TextRange.Load reads from a stream,
                // not a string.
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
            // PlainContent is refreshed on every path, including the fallback, with trailing CR
            // and LF characters stripped, so "abc\r\n" becomes "abc".
            PlainContent = new TextRange(rtbEditor.Document.ContentStart, rtbEditor.Document.ContentEnd).Text.TrimEnd('\r', '\n');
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
}
