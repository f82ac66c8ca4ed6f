/*
 * Data classes for a company search response: a page of results, each company with its head
 * office, flags and managers. Country code resolution chains downward, the result asking its Siege
 * and the establishment falling back to "FR" when no foreign country code is present. Property
 * names map to the JSON keys given in each JsonPropertyName.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Fenvanex.Framework.Net.Core.Model
{
    public class PAPICompanyResult
    {
        [JsonPropertyName("siren")]
        public string? Siren { get; set; }

        [JsonPropertyName("nom_complet")]
        public string? NomComplet { get; set; }

        [JsonPropertyName("nom_raison_sociale")]
        public string? NomRaisonSociale { get; set; }

        [JsonPropertyName("categorie_entreprise")]
        public string? CategorieEntreprise { get; set; } // PME, ETI, etc.

        /// <summary>
        /// Kept as a string; no date parsing happens here.
        /// </summary>
        [JsonPropertyName("date_creation")]
        public string? DateCreation { get; set; }

        [JsonPropertyName("siege")]
        public PAPIEstablishment? Siege { get; set; }
        
        [JsonPropertyName("nature_juridique")]
        public string? NatureJuridique { get; set; }

        [JsonPropertyName("complements")]
        public PAPIComplements? Complements { get; set; }

        /// <summary>
        /// Empty list by default so a result lacking "dirigeants" can still be enumerated.
        /// </summary>
        [JsonPropertyName("dirigeants")]
        public List<PAPIManager> Dirigeants { get; set; } = new List<PAPIManager>();

        /// <summary>
        /// "FR" when there is no Siege; otherwise the establishment's own rule applies, so this
        /// never returns null despite the nullable type.
        /// </summary>
        [JsonIgnore]
        public string? CodePays => Siege?.CodePays ?? "FR";
    }

    public class PAPICompanySearchResponse
    {
        /// <summary>
        /// Plain int, as are Page and TotalPages, so each reads 0 when absent.
        /// </summary>
        [JsonPropertyName("total_results")]
        public int TotalResults { get; set; }

        [JsonPropertyName("page")]
        public int Page { get; set; }

        [JsonPropertyName("total_pages")]
        public int TotalPages { get; set; }

        [JsonPropertyName("results")]
        public List<PAPICompanyResult> Results { get; set; } = new List<PAPICompanyResult>();
    }

    public class PAPIComplements
    {
        [JsonPropertyName("est_entrepreneur_individuel")]
        public bool EstEntrepreneurIndividuel { get; set; }

        [JsonPropertyName("est_association")]
        public bool EstAssociation { get; set; }
    }

    public class PAPIEstablishment
    {
        [JsonPropertyName("siret")]
        public string? Siret { get; set; }

        [JsonPropertyName("adresse")]
        public string? Adresse { get; set; }

        [JsonPropertyName("code_postal")]
        public string? CodePostal { get; set; }

        [JsonPropertyName("commune")]
        public string? Commune { get; set; }

        [JsonPropertyName("libelle_commune")]
        public string? LibelleCommune { get; set; }

        [JsonPropertyName("activite_principale")]
        public string? ActivitePrincipale { get; set; }

        /// <summary>
        /// Coordinates arrive as strings here, unlike the numeric list of the geocoding model, and
        /// are not converted.
        /// </summary>
        [JsonPropertyName("latitude")]
        public string? Latitude { get; set; }

        [JsonPropertyName("longitude")]
        public string? Longitude { get; set; }

        [JsonPropertyName("code_pays_etranger")]
        public string? CodePaysEtranger { get; set; }

        [JsonPropertyName("libelle_pays_etranger")]
        public string? LibellePaysEtranger { get; set; }

        /// <summary>
        /// A null or empty CodePaysEtranger gives "FR"; any other value, such as "BE", is returned
        /// unchanged.
        /// </summary>
        [JsonIgnore]
        public string CodePays => string.IsNullOrEmpty(CodePaysEtranger) ? "FR" : CodePaysEtranger;
    }
}
