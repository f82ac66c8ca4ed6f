/*
 * Holds the editable profile of one company: identity and address, legal and insurance details,
 * branding, an accounting connection, tax settings and limits for a rich-text editor. A fresh
 * instance starts with country code "FR", tax regime 1, VAT on debit off, no font limits and an
 * active state.
 */
using Fenvanex.Framework.Net.Core.Attributes;
using Fenvanex.Framework.Net.Core.Extensions;

namespace Fenvanex.Framework.Net.Core.Model.DTO
{
    public class AppCompanyToEdit
    {
        public int? Id { get; set; }
        public string? CompanyName { get; set; }
        public string? RaisonSociale { get; set; }
        public string? Adresse { get; set; }
        public string? CodePostal { get; set; }
        public string? Ville { get; set; }
        public string? CodePays { get; set; } = "FR";
        public string? Siret { get; set; }
        public string? NumeroTvaIntra { get; set; }
        public string? Telephone { get; set; }
        public string? Email { get; set; }
        public byte[]? Logo_Data { get; set; }
        public string? PrimaryHexColor { get; set; }
        /// <summary>
        /// Computed on each read from PrimaryHexColor through the ToWebColor extension, so it has
        /// no setter and follows any change to the hex value.
        /// </summary>
        public string? PrimaryWebColor => PrimaryHexColor.ToWebColor();
        /// <summary>
        /// Marked with the Encrypted attribute, unlike every other property in this class.
        /// </summary>
        [Encrypted]
        public string? ComptaConnectionString { get; set; }
        public short? TaxRegime { get; set; } = 1;
        public string? FormeJuridique { get; set; }
        public decimal? CapitalSocial { get; set; }
        public string? RcsVille { get; set; }
        public string? RmNumero { get; set; }
        public string? AssuranceDecennaleCompagnie { get; set; }
        public string? AssuranceDecennalePolice { get; set; }
        public string? AssuranceDecennaleCouverture { get; set; }
        public string? SiteWeb { get; set; }
        public string? CodeApe { get; set; }
        public bool IsVatOnDebit { get; set; } = false;
        public string? RtfDefaultFontFamily { get; set; }
        public int? RtfDefaultFontSize { get; set; }
        public string? RtfAvailableFontFamilies { get; set; }
        /// <summary>
        /// Both font-limit flags start false.
        /// </summary>
        public bool RtfLimitFontFamilies { get; set; } = false;
        public string? RtfAvailableFontSizes { get; set; }
        public bool RtfLimitFontSizes { get; set; } = false;
        public bool IsActive { get; set; } = true;
    }
}
