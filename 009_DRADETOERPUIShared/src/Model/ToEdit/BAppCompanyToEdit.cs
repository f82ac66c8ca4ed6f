/*
 * Editable company profile, kept member-for-member with the shared DTO so Mapster copies it by
 * name convention. Each private field becomes a public observable property through the toolkit's
 * source generator. The one derived member, PrimaryWebColor, is recomputed from PrimaryHexColor,
 * and the attribute on that field makes its change notification fire as well, so bound views
 * refresh both. Fields with initialisers give a new company its starting values before any server
 * data is mapped over.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.UI.Core.Model;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    /// <summary>
    /// Forme éditable de AppCompanyToEdit (011) : mêmes membres, observables.
    /// </summary>
    public partial class BAppCompanyToEdit : BObjectWithId
    {
        [ObservableProperty] private string? companyName;
        [ObservableProperty] private string? raisonSociale;
        [ObservableProperty] private string? adresse;
        [ObservableProperty] private string? codePostal;
        [ObservableProperty] private string? ville;
        /// <summary>
        /// A new company starts with country code "FR"; mapping from the server replaces it, null
        /// included.
        /// </summary>
        [ObservableProperty] private string? codePays = "FR";
        [ObservableProperty] private string? siret;
        [ObservableProperty] private string? numeroTvaIntra;
        [ObservableProperty] private string? telephone;
        [ObservableProperty] private string? email;
        /// <summary>
        /// Generates the property Logo_Data, the underscore kept as written.
        /// </summary>
        [ObservableProperty] private byte[]? logo_Data;
        /// <summary>
        /// Changing PrimaryHexColor also raises PropertyChanged for PrimaryWebColor, because that
        /// property has no backing field of its own to notify.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(PrimaryWebColor))]
        private string? primaryHexColor;
        /// <summary>
        /// Read-only and computed on every get through the ToWebColor extension; it is never stored
        /// and never mapped back as data.
        /// </summary>
        public string? PrimaryWebColor => PrimaryHexColor.ToWebColor();
        [ObservableProperty] private string? comptaConnectionString;
        /// <summary>
        /// A new instance starts with 1, not 0, as its tax regime value.
        /// </summary>
        [ObservableProperty] private short? taxRegime = 1;
        [ObservableProperty] private string? formeJuridique;
        [ObservableProperty] private decimal? capitalSocial;
        [ObservableProperty] private string? rcsVille;
        [ObservableProperty] private string? rmNumero;
        [ObservableProperty] private string? assuranceDecennaleCompagnie;
        [ObservableProperty] private string? assuranceDecennalePolice;
        [ObservableProperty] private string? assuranceDecennaleCouverture;
        [ObservableProperty] private string? siteWeb;
        [ObservableProperty] private string? codeApe;
        /// <summary>
        /// Plain bool, so a new company starts with false.
        /// </summary>
        [ObservableProperty] private bool isVatOnDebit;
        [ObservableProperty] private string? rtfDefaultFontFamily;
        [ObservableProperty] private int? rtfDefaultFontSize;
        [ObservableProperty] private string? rtfAvailableFontFamilies;
        [ObservableProperty] private bool rtfLimitFontFamilies;
        [ObservableProperty] private string? rtfAvailableFontSizes;
        [ObservableProperty] private bool rtfLimitFontSizes;
        /// <summary>
        /// Starts true, unlike the other bool flags here, which start false.
        /// </summary>
        [ObservableProperty] private bool isActive = true;
    }
}
