using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Extensions
{
  public static class TextBoxExtensions
  {
    /// <summary>
    /// Insère le texte à la position du curseur et remplace la sélection éventuelle.
    /// </summary>
    public static void InsertText(this TextBox textBox, string textToInsert)
    {
      if (textBox is null) return;

      // Sauvegarde de la position du curseur avant l'insertion
      int originalSelectionStart = textBox.SelectionStart;

      // Découpage du texte en deux : départ jusqu'à la sélection, et fin de la sélection jusqu'à la fin
      string start = textBox.Text.Substring(0, textBox.SelectionStart);
      // The selected span is left out of both pieces, so a selection is replaced rather than kept.
      string end = textBox.Text.Substring(textBox.SelectionStart + textBox.SelectionLength);

      // Concaténation : Le nouveau texte est intégré
      textBox.Text = start + textToInsert + end;

      // Replacement du focus
      textBox.Focus();

      // Mise à jour de la position du curseur juste après le texte ajouté
      textBox.SelectionStart = originalSelectionStart + textToInsert.Length;
      // The caret lands just after the inserted text, e.g. start 5 plus "abc" puts it at 8.
      textBox.SelectionLength = 0;
    }
  }
}
