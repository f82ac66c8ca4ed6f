/*
 * Maps a JSON object with the keys nom, prenoms, qualite and type_dirigeant onto four string
 * properties through JsonPropertyName.
 */
using System.Text.Json.Serialization;

namespace Fenvanex.Framework.Net.Core.Model
{
    public class PAPIManager
    {
        [JsonPropertyName("nom")]
        public string Nom { get; set; }

        [JsonPropertyName("prenoms")]
        public string Prenoms { get; set; }

        [JsonPropertyName("qualite")]
        public string Qualite { get; set; }

        [JsonPropertyName("type_dirigeant")]
        public string TypeDirigeant { get; set; }
    }
}
