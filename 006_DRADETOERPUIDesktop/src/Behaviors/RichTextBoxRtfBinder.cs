using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DRADETO.ERP.UI.Desktop.Behaviors;

/// <summary>
///     Classe que fornece uma propriedade de anexo para ligar a propriedade RTF do RichTextBox a uma propriedade string.
/// </summary>
public static class RichTextBoxRtfBinder
{
    /// <summary>
    ///     Propriedade de anexo para ligar o RTF do RichTextBox.
    /// </summary>
    public static readonly DependencyProperty RtfSourceProperty =
        DependencyProperty.RegisterAttached(
            "RtfSource",
            typeof(string),
            typeof(RichTextBoxRtfBinder),
            new FrameworkPropertyMetadata(
                default(string), 
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, 
                OnRtfSourceChanged,
                CoerceRtfSource));

    /// <summary>
    /// Runs whenever the value is set, even if it equals the default, so the handler is attached
    /// for sources that start as null.
    /// </summary>
    private static object CoerceRtfSource(DependencyObject d, object baseValue)
    {
        if (d is RichTextBox rtb && !GetIsUpdating(rtb))
        {
            rtb.TextChanged -= Rtb_TextChanged;
            rtb.TextChanged += Rtb_TextChanged;
        }
        return baseValue;
    }

    public static void SetRtfSource(DependencyObject element, string value)
    {
        element.SetValue(RtfSourceProperty, value);
    }

    public static string GetRtfSource(DependencyObject element)
    {
        return (string)element.GetValue(RtfSourceProperty);
    }

    /// <summary>
    ///     Variável auxiliar para controlar a recursão de eventos (quando o Loaded modifica o TextBox, que por sua vez dispara a propriedade novamente etc).
    /// </summary>
    private static readonly DependencyProperty IsUpdatingProperty =
        DependencyProperty.RegisterAttached(
            "IsUpdating",
            typeof(bool),
            typeof(RichTextBoxRtfBinder),
            new PropertyMetadata(default(bool)));

    private static void SetIsUpdating(DependencyObject element, bool value)
    {
        element.SetValue(IsUpdatingProperty, value);
    }

    private static bool GetIsUpdating(DependencyObject element)
    {
        return (bool)element.GetValue(IsUpdatingProperty);
    }

    /// <summary>
    /// This is the source-to-document direction. The content is always cleared first, so null,
    /// empty or unreadable RTF leaves an empty document.
    /// </summary>
    private static void OnRtfSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is RichTextBox rtb)
        {
            if (GetIsUpdating(rtb)) return; // Se o TextChanged etc disparou, não faz nada.

            var document = rtb.Document;
            if (document == null)
            {
                document = new FlowDocument();
                rtb.Document = document;
            }
            else
            {
                document.Blocks.Clear();
            }

            if (e.NewValue is string rtfContent && !string.IsNullOrEmpty(rtfContent))
            {
                try
                {
                    var range = new TextRange(document.ContentStart, document.ContentEnd);
                    // The RTF string becomes UTF-8 bytes here, the same encoding used when saving,
                    // so the string survives a round trip through the document.
                    using var ms = new MemoryStream(Encoding.UTF8.GetBytes(rtfContent));
                    range.Load(ms, DataFormats.Rtf);
                }
                catch
                {
                    // RTF inválido ou vazio
                }
            }

            // Unsubscribing first keeps exactly one handler attached. The coerce callback also
            // attaches it, so edits flow back even when the source never changes.
            rtb.TextChanged -= Rtb_TextChanged;
            rtb.TextChanged += Rtb_TextChanged;
        }
    }

    /// <summary>
    /// This is the document-to-source direction. While IsUpdating is set, OnRtfSourceChanged
    /// returns early, so writing the source does not clear and reload the document being edited.
    /// </summary>
    private static void Rtb_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (sender is RichTextBox rtb)
        {
            rtb.TextChanged -= Rtb_TextChanged; // Previne recursão imediata se o extrator recarregar o documento (muito raro)
            
            try
            {
                SetIsUpdating(rtb, true);

                var range = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
                using var ms = new MemoryStream();
                range.Save(ms, DataFormats.Rtf);
                var rtf = Encoding.UTF8.GetString(ms.ToArray());

                // Atualiza a ViewModel sem disparar o OnRtfSourceChanged novamente
                if (GetRtfSource(rtb) != rtf)
                {
                    // Comparing first avoids pushing an identical string back through the two-way
                    // binding.
                    SetRtfSource(rtb, rtf);
                }
            }
            catch
            {
                // Falhar silenciosamente caso faltam permissões etc
            }
            finally
            {
                // Resetting the flag and reattaching the handler in finally means a failed save
                // does not leave the box ignoring later edits.
                SetIsUpdating(rtb, false);
                rtb.TextChanged += Rtb_TextChanged;
            }
        }
    }
}
