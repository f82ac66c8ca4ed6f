/*
 * Converts plain text to an RTF string by placing it in one left-aligned paragraph of a
 * FlowDocument and saving the full range as RTF, then decoding the saved bytes as UTF-8.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;

namespace DRADETO.ERP.UI.Desktop.Extensions
{
  public static class RtfExtensions
  {
    public static string PlainTextToRtf(string text)
    {
      var document = new FlowDocument();
      document.Blocks.Add(new Paragraph(new Run(text))
      {
        TextAlignment = TextAlignment.Left
      });

      var textRange = new TextRange(document.ContentStart, document.ContentEnd);
      using (var ms = new MemoryStream())
      {
        textRange.Save(ms, DataFormats.Rtf);
        return Encoding.UTF8.GetString(ms.ToArray());
      }
    }
  }
}
