/*
 * Holds the editable state of a client for UI binding and fills it from a company lookup result.
 * Each field gets a public change-notifying property generated by CommunityToolkit, and IsPro and
 * IsParticulier are views over Pro_Particulier. MapPapiToEntity copies the name, SIRET and SIREN,
 * and a legal-form label derived by GetFormeJuridiqueFromCode. It also marks the client
 * professional and creates or updates the default contracting address, stripping the postal code
 * and town from its street text. Clone builds an independent copy through a JSON round trip.
 */
using PAPICompanyResult = Fenvanex.Framework.Net.Core.Model.PAPICompanyResult;
using Fenvanex.Framework.Net.UI.Core.Model;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;    // for ClientTypeToList
using DRADETO.ERP.Shared.Model.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BClientToEdit : BObjectWithId
    {
        /// <summary>
        /// Defaults to true, so a newly created client starts active.
        /// </summary>
        [ObservableProperty]
        private bool isActive = true;

        [ObservableProperty]
        private int? companyId;
        [ObservableProperty]
        private string nom;
        [ObservableProperty]
        private string email;
        [ObservableProperty]
        private int? mode_Reglement_Id;
        [ObservableProperty]
        private string code_Client;
        [ObservableProperty]
        private string telephone;
        [ObservableProperty]
        private string mobile;
        [ObservableProperty]
        private string fax;
        [ObservableProperty]
        private string commentaire;
        [ObservableProperty]
        private string code_Compta;
        [ObservableProperty]
        private string forme_Juridique;
        [ObservableProperty]
        private string en_Tete;

        [ObservableProperty]
        private ClientTypeToList client_Type;

        /// <summary>
        /// Raises change notifications for IsPro and IsParticulier as well, since both are computed
        /// from this field and bindings to them would otherwise show stale values.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsPro), nameof(IsParticulier))]
        private Enums.ProParticulier? pro_Particulier;

        [ObservableProperty]
        private string civilite;
        [ObservableProperty]
        private string prenom;
        [ObservableProperty]
        private string siret;
        [ObservableProperty]
        private string siren;
        [ObservableProperty]
        private string vatNumber;
        [ObservableProperty]
        private string nafCode;
        [ObservableProperty]
        private string rCSLocation;

        [ObservableProperty]
        private string code_Service;
        [ObservableProperty]
        private ClientActiveState? activeState;
        [ObservableProperty]
        private List<BClientAdresseToEdit> adresses;

        [ObservableProperty]
        private List<BClientContactToEdit> contacts;

        /// <summary>
        /// Null when Adresses is null or no address is flagged as default contracting. Because it
        /// is computed, it raises no notification of its own, and MapPapiToEntity raises it
        /// explicitly.
        /// </summary>
        public BClientAdresseToEdit MainAdresse => Adresses?.FirstOrDefault(o => o.IsDefautContractant);

        public bool IsPro { 
            get => Pro_Particulier == Enums.ProParticulier.Professionnel;
            // Only true has an effect. Setting false leaves Pro_Particulier unchanged, so the
            // value changes only when IsParticulier is set true or the field is set directly.
            set { if(value) Pro_Particulier = Enums.ProParticulier.Professionnel; }
        }

        public bool IsParticulier 
        { 
            get => Pro_Particulier == Enums.ProParticulier.Particulier;
            set { if(value) Pro_Particulier = Enums.ProParticulier.Particulier; }
        }

        // Clone deep copy
        public BClientToEdit Clone()
        {
            // The lists and nested address and contact objects are rebuilt from JSON, so the copy
            // shares none of them with the original. MainAdresse has no setter and is recomputed
            // on the copy.
            var json = JsonSerializer.Serialize(this);
            var clone = JsonSerializer.Deserialize<BClientToEdit>(json);
            // Deserialize yields null only for a JSON null, in which case an empty client is
            // returned.
            return clone ?? new BClientToEdit();
        }

        /// <summary>
        /// Applique les résultats PAPI sur le client
        /// </summary>
        public static void MapPapiToEntity(PAPICompanyResult papi, BClientToEdit entity)
        {
            // A null argument makes the call a silent no-op.
            if (papi == null || entity == null)
                return;

            // DONNÉES PRINCIPALES
            var raison = papi.NomRaisonSociale ?? papi.NomComplet ?? string.Empty;
            if (!string.IsNullOrWhiteSpace(raison))
            {
                // Nom is kept when it already contains the lookup name, ignoring case. For
                // example, "Dupont SARL (siège)" survives a lookup name of "DUPONT SARL", while
                // "Durand" is replaced.
                if (string.IsNullOrWhiteSpace(entity.Nom) ||
                    !entity.Nom.Contains(raison, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    entity.Nom = raison;
                }
            }

            // SIRET & SIREN
            if (papi.Siege != null)
                entity.Siret = papi.Siege.Siret;
            // Siret above is overwritten whenever Siege exists, even with a null value, but Siren
            // keeps its current value when the result has none.
            if (papi.Siren != null)
                entity.Siren = papi.Siren;

            // FORME JURIDIQUE
            if (!string.IsNullOrEmpty(papi.NatureJuridique))
                entity.Forme_Juridique = GetFormeJuridiqueFromCode(papi.NatureJuridique);

            // PRO / PARTICULIER
            entity.Pro_Particulier = Enums.ProParticulier.Professionnel;

            // ====================== ADRESSE ======================
            if (papi.Siege != null)
            {
                if (entity.Adresses == null)
                    entity.Adresses = new List<BClientAdresseToEdit>();

                // Reusing the default contracting address means repeated lookups update one entry
                // instead of adding duplicates.
                var existing = entity.Adresses
                    .FirstOrDefault(a => a.IsDefautContractant == true);

                if (existing == null)
                {
                    // A new address becomes the default for contracting, billing and delivery all
                    // at once.
                    existing = new BClientAdresseToEdit
                    {
                        IsContractant = true,
                        IsFacture = true,
                        IsLivraison = true,
                        IsDefautContractant = true,
                        IsDefautFacture = true,
                        IsDefautLivraison = true,
                        IsActive = true,
                        Adresse = new BAdresseToEdit
                        {
                            IsActive = true,
                            Titre = "Adresse principale"
                        }
                    };
                    entity.Adresses.Add(existing);
                }

                // Initialisation sécurisée
                if (existing.Adresse == null)
                {
                    // An existing entry may lack its nested address, and the assignments below
                    // would otherwise throw NullReferenceException.
                    existing.Adresse = new BAdresseToEdit 
                    { 
                        IsActive = true, 
                        Titre = "Adresse principale" 
                    };
                }

                // Missing parts become empty strings, so the removals below are skipped rather
                // than throwing.
                var fullText = papi.Siege.Adresse ?? "";
                var cp = papi.Siege.CodePostal ?? "";
                var ville = papi.Siege.LibelleCommune ?? "";

                var cleanedAddress = fullText;
                // The postal code and town are removed from the free-text registry address because
                // they are stored in their own fields. For example, "12 RUE X 75001 PARIS" becomes
                // "12 RUE X". Every occurrence of the postal code is removed, but only the last
                // occurrence of the town, so a town name inside the street text is kept.
                if (cp.Length > 0)
                    cleanedAddress = cleanedAddress.Replace(cp, string.Empty);
                if (ville.Length > 0)
                {
                    // The comparison is ordinal and case-sensitive, so a town written in different
                    // case in the street text is left in place.
                    var villeIndex = cleanedAddress.LastIndexOf(ville, System.StringComparison.Ordinal);
                    if (villeIndex >= 0)
                        cleanedAddress = cleanedAddress.Remove(villeIndex, ville.Length);
                }
                // Trims separators left behind by the removals. For "12 RUE X, 75001 PARIS",
                // removing the code and town gives "12 RUE X,  ", which trims to "12 RUE X".
                // Spaces left in the middle are not collapsed.
                cleanedAddress = cleanedAddress
                    .TrimEnd(',', ' ')
                    .Trim();

                existing.Adresse.Adresse_Txt = cleanedAddress;
                existing.Adresse.Code_Postal = cp;
                existing.Adresse.Ville = ville;

                // Mutating nested objects and adding to the existing list raise no notifications
                // for these properties, so bound views are refreshed manually.
                entity.OnPropertyChanged(nameof(MainAdresse));
                entity.OnPropertyChanged(nameof(Adresses));
            }
        }

        /// <summary>
        /// Exact codes are tested before prefixes, so order matters. "5499" gives SARL directly,
        /// "5485" reaches the "54" prefix for SARL, and "9230" falls to "92" for Association. An
        /// unknown code such as "7210", or a whitespace-only code (which passes the caller's
        /// IsNullOrEmpty check), returns null and so clears Forme_Juridique.
        /// </summary>
        private static string GetFormeJuridiqueFromCode(string code)
        {
            if (string.IsNullOrWhiteSpace(code)) return null;

            return code switch
            {
                "5499" => "SARL",
                "5710" => "SAS",
                "5599" => "SA",
                "3220" => "Société étrangère",
                "9220" => "Association déclarée",
                "9210" => "Association reconnue d'utilité publique",
                _ when code.StartsWith("1") => "Entrepreneur Individuel",
                _ when code.StartsWith("54") => "SARL",
                _ when code.StartsWith("57") => "SAS",
                _ when code.StartsWith("55") => "SA",
                _ when code.StartsWith("56") => "Société en commandite",
                _ when code.StartsWith("52") => "SNC",
                _ when code.StartsWith("6") => "Société Civile",
                _ when code.StartsWith("92") => "Association",
                _ => null
            };
        }
    }
}
