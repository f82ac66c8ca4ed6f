/*
 * Data classes that System.Text.Json fills from a geocoding response shaped as a GeoJSON feature
 * collection: a response holds features, each with a geometry and a properties object. CodePays on
 * the feature is computed from its properties rather than read from the JSON.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Fenvanex.Framework.Net.Core.Model
{
    public class PAPIGeocodingResponse
    {
        [JsonPropertyName("type")]
        public string? Type { get; set; }

        [JsonPropertyName("version")]
        public string? Version { get; set; }

        [JsonPropertyName("attribution")]
        public string? Attribution { get; set; }

        [JsonPropertyName("licence")]
        public string? Licence { get; set; }

        [JsonPropertyName("query")]
        public string? Query { get; set; }

        /// <summary>
        /// Plain int, so it reads 0 when the field is absent.
        /// </summary>
        [JsonPropertyName("limit")]
        public int Limit { get; set; }

        /// <summary>
        /// Starts as an empty list, so a response without "features" can still be enumerated.
        /// </summary>
        [JsonPropertyName("features")]
        public List<PAPIGeocodingFeature> Features { get; set; } = new List<PAPIGeocodingFeature>();
    }

    public class PAPIGeocodingFeature
    {
        [JsonPropertyName("type")]
        public string? Type { get; set; }

        [JsonPropertyName("geometry")]
        public PAPIGeocodingGeometry? Geometry { get; set; }

        [JsonPropertyName("properties")]
        public PAPIGeocodingProperties? Properties { get; set; }

        /// <summary>
        /// Falls back to "FR" when properties are missing or carry no codepays; JsonIgnore keeps
        /// this derived value out of serialized output.
        /// </summary>
        [JsonIgnore]
        public string CodePays => Properties?.CodePays ?? "FR";
    }

    public class PAPIGeocodingGeometry
    {
        [JsonPropertyName("type")]
        public string? Type { get; set; }

        [JsonPropertyName("coordinates")]
        public List<double> Coordinates { get; set; } = new List<double>();
    }
}

namespace Fenvanex.Framework.Net.Core.Model
{
    /// <summary>
    /// The "properties" object of an address feature.
    /// </summary>
    public class PAPIGeocodingProperties
    {
        [JsonPropertyName("label")]
        public string? Label { get; set; }

        /// <summary>
        /// Plain double, 0 when the field is absent.
        /// </summary>
        [JsonPropertyName("score")]
        public double Score { get; set; }

        [JsonPropertyName("housenumber")]
        public string? HouseNumber { get; set; }

        [JsonPropertyName("street")]
        public string? Street { get; set; }

        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("postcode")]
        public string? Postcode { get; set; }

        [JsonPropertyName("citycode")]
        public string? CityCode { get; set; }

        [JsonPropertyName("city")]
        public string? City { get; set; }

        [JsonPropertyName("context")]
        public string? Context { get; set; }

        [JsonPropertyName("type")]
        public string? Type { get; set; }

        [JsonPropertyName("codepays")]
        public string? CodePays { get; set; }
    }
}
