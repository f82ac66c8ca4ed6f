using System.Net.Http;

namespace Fenvanex.Framework.Net.UI.Core.Extensions
{
    public static class MultipartFormDataExtensions
    {
        /// <summary>
        /// Ajoute une chaîne au FormData uniquement si elle n'est pas nulle.
        /// </summary>
        public static void AddIfNotNull(this MultipartFormDataContent formData, string name, object value)
        {
            // Null values are skipped, so the form omits the field instead of sending an empty
            // one.
            if (value == null) return;

            // Conversion propre selon le type pour l'API
            string stringValue = value switch
            {
                bool b => b.ToString().ToLower(),
                DateTime dt => dt.ToString("o"), // ISO 8601
                _ => System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty
            };

            formData.Add(new StringContent(stringValue), name);
        }
    }
}
