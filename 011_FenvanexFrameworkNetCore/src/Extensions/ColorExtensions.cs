namespace Fenvanex.Framework.Net.Core.Extensions
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Convertit une chaîne de couleur hexadécimale (ex: #FFFF7043), en code couleur HTML (ex: #FF7043)
        /// </summary>
        public static string? ToWebColor(this string? hexColor)
        {
            // Only the length is checked: 9-character input loses characters 1 and 2, and anything
            // else comes back unchanged.
            if (!string.IsNullOrEmpty(hexColor) && hexColor.Length == 9)
            {
                return "#" + hexColor.Substring(3);
            }

            return hexColor;
        }
    }
}
