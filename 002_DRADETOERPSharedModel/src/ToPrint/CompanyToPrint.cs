/*
 * Holds the issuing company's legal, contact and branding data for printed documents, with helpers
 * for the SIREN, a two-line address and a legal identity mention. Siren takes the first nine
 * characters of Siret, or all of it when shorter.
 */
namespace DRADETO.ERP.Shared.Model.ToPrint
{
      public class CompanyToPrint
      {
            /// <summary>
            /// Members marked required must be set in the object initializer, or the code does not
            /// compile.
            /// </summary>
            public required string RaisonSociale { get; set; }
            public string? NomCommercial { get; set; }
            public string? FormeJuridique { get; set; }
            public decimal? CapitalSocial { get; set; }
            public required string Siret { get; set; }
            public required string NumeroTvaIntra { get; set; }
            public string? RCSVille { get; set; }
            public string? CodeAPE { get; set; }

            public string? RMNumero { get; set; }
            public string? AssuranceDecennale_Compagnie { get; set; }
            public string? AssuranceDecennale_Couverture { get; set; }
            public string? AssuranceDecennale_Police { get; set; }

            public required string Adresse { get; set; }
            public required string CodePostal { get; set; }
            public required string Ville { get; set; }
            public string CodePays { get; set; } = "FR";

            public required string Telephone { get; set; }
            public required string Email { get; set; }
            public string? SiteWeb { get; set; }

            public byte[]? Logo_Data { get; set; }
            public string? CouleurPrimaire { get; set; }

            // --- Helpers ---
            public string Siren => Siret.Length >= 9 ? Siret[..9] : Siret;
            public string AdresseComplete => $"{Adresse}\n{CodePostal} {Ville}";
            /// <summary>
            /// Null without FormeJuridique; otherwise the legal form, followed by the capital in
            /// the current culture's currency format when CapitalSocial has a value.
            /// </summary>
            public string? MentionLegaleIdentite =>
                !string.IsNullOrEmpty(FormeJuridique)
                    ? $"{FormeJuridique}" + (CapitalSocial.HasValue ? $" – Capital : {CapitalSocial.Value:C}" : "")
                    : null;
      }
}
