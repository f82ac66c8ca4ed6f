using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvanex.Framework.Net.UI.WPF.Controls.Extensions
{
    /// <summary>
    /// Outils communs aux éditeurs (saisie forcée, espaces de groupement, position du curseur)
    /// </summary>
    public static class TextBoxExtensions
    {
        /// <summary>
        /// Saisie forcée : chaque caractère passe par la saisie de texte du contrôle (PreviewTextInput puis TextInput), comme au clavier
        /// </summary>
        public static void ManualTextInput(TextBox textBox, string inputText)
        {
            foreach (char c in inputText)
            {
                TextCompositionManager.StartComposition(new TextComposition(InputManager.Current, textBox, c.ToString()));
            }
        }
        /// <summary>
        /// Retire tous les espaces (y compris insécables) du texte
        /// </summary>
        public static string ClearAllSpaces(string text)
        {
            return new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }
        /// <summary>
        /// Position du curseur comptée sans les espaces qui le précèdent
        /// </summary>
        public static int CursorPositionExcludingSpaces(TextBox textBox)
        {
            int start = Math.Min(textBox.SelectionStart, textBox.Text.Length);
            return textBox.Text.Take(start).Count(c => !char.IsWhiteSpace(c));
        }
        /// <summary>
        /// Position dans le texte actuel après le même nombre de caractères hors espaces
        /// </summary>
        public static int NewCursorPositionExcludingSpaces(TextBox textBox, int positionExcludingSpaces)
        {
            int count = 0;
            for (int i = 0; i < textBox.Text.Length; i++)
            {
                if (count == positionExcludingSpaces) { return i; }
                if (!char.IsWhiteSpace(textBox.Text[i])) { count++; }
            }
            return textBox.Text.Length;
        }
    }
}
