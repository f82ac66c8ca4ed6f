/*
 * Holds the editable state of an invoice or credit note for data binding, with most fields turned
 * into change-notifying properties by the CommunityToolkit source generator. Each id/selection
 * pair is kept in step by the generated partial change hooks: choosing an item writes its id, and
 * clearing the id clears the choice. Changing the document date moves the due date by the same
 * number of days. The two Set*Infos helpers build the multi-line address headers shown on the
 * document, and RefreshCalculs asks every line to recompute.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

public partial class BFactureToEdit : BObjectWithId
{
    /// <summary>
    /// Plain auto-property: unlike the generated properties, setting it raises no change
    /// notification.
    /// </summary>
    public int? CompanyId { get; set; }

    [ObservableProperty]
    private string? numeroDocument;

    private DateTime? dateDocument;
    /// <summary>
    /// Hand-written rather than generated so the setter can read the old date before overwriting
    /// it.
    /// </summary>
    public DateTime? DateDocument
    {
        get => dateDocument;
        set
        {
            // Assigning the same value does nothing, so no due-date shift and no notification
            // happen.
            if (dateDocument != value)
            {
                // Auto-calcul échéance si l'ancienne date n'était pas vide
                if (dateDocument.HasValue && DateEcheance.HasValue && value.HasValue)
                {
                    // On garde le décalage (ex: paiement à 30 jours)
                    var daysDiff = (value.Value - dateDocument.Value).TotalDays;
                    // Example: document date moved from 1 to 10 January with the due date on 31
                    // January gives a 9-day difference, so the due date becomes 9 February. Going
                    // through the property also raises DateEcheance's notification. Nothing is
                    // shifted when the old date, the due date or the new value is null.
                    DateEcheance = DateEcheance.Value.AddDays(daysDiff);
                }
                // Stored only after the shift, because the difference is computed from the
                // previous value.
                dateDocument = value;
                OnPropertyChanged(nameof(DateDocument));
            }
        }
    }

    [ObservableProperty]
    private DateTime? dateEcheance;

    // --- DEVISE START ---
    [ObservableProperty]
    private string devise = "EUR";
    // --- DEVISE END ---

    // --- NOUVELLE LOGIQUE : Type Document (Facture/Avoir) ---
    [ObservableProperty]
    private DocumentType documentType = DocumentType.Facture;


    [ObservableProperty]
    private int? clientId;
    /// <summary>
    /// Only a null id clears the selection; a non-null id leaves SelectedClient as it is, so the
    /// two can differ until a client is chosen.
    /// </summary>
    partial void OnClientIdChanged(int? value)
    {
        if (value == null)
            SelectedClient = null;
    }

    [ObservableProperty]
    private string? clientEntete;

    [ObservableProperty]
    private ClientToList? selectedClient;
    /// <summary>
    /// Clearing the selection does not reset ClientId; only a chosen client writes its id.
    /// </summary>
    partial void OnSelectedClientChanged(ClientToList? value)
    {
        if (value != null)
        {
            ClientId = value.Id;
        }
    }

    [ObservableProperty]
    private int? adresseId;

    [ObservableProperty]
    private int? contractId;
    partial void OnContractIdChanged(int? value)
    {
        if (value == null)
            SelectedContract = null;
    }

    [ObservableProperty]
    private ContratToList? selectedContract;
    /// <summary>
    /// Besides the id, the contract's caption is copied into ReferenceContrat, overwriting any text
    /// typed there.
    /// </summary>
    partial void OnSelectedContractChanged(ContratToList? value)
    {
        if (value != null)
        {
            ContractId = value.Id;
            ReferenceContrat = value.Caption;
        }
    }

    [ObservableProperty]
    private int? siteId;
    partial void OnSiteIdChanged(int? value)
    {
        if (value == null)
            SelectedSite = null;
    }

    [ObservableProperty]
    private SiteToList? selectedSite;
    partial void OnSelectedSiteChanged(SiteToList? value)
    {
        if (value != null)
        {
            SiteId = value.Id;
        }
    }

    [ObservableProperty]
    private string? siteEntete;

    [ObservableProperty]
    private string? referenceCommande;

    [ObservableProperty]
    private string? referenceContrat;

    [ObservableProperty]
    private string? numeroBonLivraison;

    [ObservableProperty]
    private string? referenceProjet;

    [ObservableProperty]
    private string? objet;

    [ObservableProperty]
    private string? notePrivee;

    [ObservableProperty]
    private string? notePublique;

    [ObservableProperty]
    private string? iban;

    [ObservableProperty]
    private string? bic;

    [ObservableProperty]
    private string? nomBanque;

    [ObservableProperty]
    private string modePaiement = "30";

    [ObservableProperty]
    private string? conditionsReglement;

    // --- NOUVELLE LOGIQUE : Statuts (Enum) ---
    [ObservableProperty]
    private StatutFacture? statut = StatutFacture.EnAttente;

    // --- NOUVELLE LOGIQUE : Acompte déjà payé ---
    [ObservableProperty]
    private decimal montantDejaPaye = 0;

    // --- NOUVELLE LOGIQUE : Mentions Légales ---
    [ObservableProperty]
    private string? escompteSiPaiementAnticipe;
    [ObservableProperty]
    private string? penalitesRetard;
    [ObservableProperty]
    private string? indemniteRecouvrement;

    // --- NOUVEAU BLOC START : REMISE GLOBALE ---
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasGlobaleRemise))]
    private decimal? remiseGlobaleMontant; // Valeur monétaire (calculée ou saisie si prix fixe)

    /// <summary>
    /// Stored totals: nothing in this type computes them, so they only change when assigned.
    /// </summary>
    [ObservableProperty]
    private decimal totalHTAvantRemise;    // Somme des lignes HT (pour affichage)

    [ObservableProperty]
    private decimal? remiseGlobalePrct;    // Pourcentage saisi

    [ObservableProperty]
    private decimal totalHT;               // Net HT

    [ObservableProperty]
    private decimal totalTVA;              // TVA de l'assiette

    [ObservableProperty]
    private decimal totalTTC;              // Net TTC

    [ObservableProperty]
    private decimal netAPayer;             // Total Net à Payer avec acompte et autres frais !

    /// <summary>
    /// True only for a positive amount; null, zero or a negative amount count as no discount. The
    /// NotifyPropertyChangedFor attribute on RemiseGlobaleMontant refreshes it.
    /// </summary>
    public bool HasGlobaleRemise => RemiseGlobaleMontant.HasValue && RemiseGlobaleMontant.Value > 0;
    // --- NOUVEAU BLOC END : REMISE GLOBALE ---

    [ObservableProperty]
    private int? exportId;

    // --- NOUVELLE LOGIQUE : RIB et Statuts ---
    [ObservableProperty]
    private int? ribId;

    [ObservableProperty]
    private DateTime? statutDate;

    // --- NOUVELLE LOGIQUE : Traçabilité (Facture issue de Devis) ---
    [ObservableProperty]
    private int? sourceDevisId;

    // --- NOUVELLE LOGIQUE : Intégration Chorus Facture Pro ---
    [ObservableProperty]
    private string? chorusCodeService;

    [ObservableProperty]
    private string? chorusNumeroEngagement;

    [ObservableProperty]
    private string? chorusIdFacture;

    [ObservableProperty]
    private string? chorusStatut;

    /// <summary>
    /// A plain List, so adding or removing lines raises no notification; only assigning a new list
    /// does.
    /// </summary>
    [ObservableProperty]
    private List<BFactureLigneToEdit> lignes = new List<BFactureLigneToEdit>();

    // --- NOUVEAU : Cache du Récapitulatif TVA en base ---
    [ObservableProperty]
    private List<BFactureTvaRecapToEdit> tableTva = new List<BFactureTvaRecapToEdit>();
    // --------------------------------------------------

    // --- NOUVELLE LOGIQUE : Attachements ---
    [ObservableProperty]
    private List<FactureAppFileToList> attachments = new List<FactureAppFileToList>();

    // --- NOUVELLE LOGIQUE : Pièces jointes Facture Racine (HochetPot + AppFile) ---
    [ObservableProperty]
    private List<FactureAppFileToList> generalAttachments = new List<FactureAppFileToList>();

    // --- NOUVELLE LOGIQUE : Pièces jointes Articles (HFACTA + AppFile Specific) ---
    [ObservableProperty]
    private List<FactureAppFileToList> articleAttachments = new List<FactureAppFileToList>();


    [ObservableProperty]
    private int? originalAppFileId;

    // Nouvelle gestion Legacy FACTUSER FB_ID_F_FACTURE (identifiant de la facture)
    [ObservableProperty]
    private int? fB_ID_F_FACTURE;

    // ### NOUVEAU BLOC START : INTERVENTION ###
    [ObservableProperty]
    private int? interventionId;
    // ### NOUVEAU BLOC END : INTERVENTION ###

    public void RefreshCalculs()
    {
        // Notification explicite pour le XAML
        OnPropertyChanged(nameof(HasGlobaleRemise));

        // Does not recompute the invoice totals; it only refreshes the discount flag and each
        // line.
        if (Lignes != null)
        {
            foreach (var l in Lignes) l.RefreshLineCalculs();
        }
    }

    // Méthodes d'aide pour le formatage
    public void SetSiteInfos(SiteToList? site)
    {
        // Lines are collected and blank ones are dropped at the end, so missing parts leave no
        // empty rows.
        var lines = new List<string>();
        if (!string.IsNullOrWhiteSpace(site?.Nom_Site)) lines.Add(site.Nom_Site);

        // Address lines are added only when the site has an address id, even if the text fields
        // are filled.
        if (site != null && site.Site_AdresseId.HasValue)
        {
            if (!string.IsNullOrWhiteSpace(site.Site_Adresse_Txt)) lines.Add(site.Site_Adresse_Txt);
            // With an empty postal code and city this gives a single space, which the final filter
            // removes.
            lines.Add($"{site.Site_CodePostal} {site.Site_Ville}");
            // A country code that cannot be resolved yields an empty string, which is then
            // dropped.
            lines.Add(CountryConverter.GetCountryByCode(site.Site_CodePays) ?? "");
        }
        // Lines are joined with "\n"; a null site gives an empty header rather than null.
        SiteEntete = string.Join("\n", lines.Where(l => !string.IsNullOrWhiteSpace(l)));
    }

    public void SetClientInfos(BClientToEdit? client, BAdresseToEdit? adresse)
    {
        var lines = new List<string>();
        if (client != null)
        {
            // Trim removes the leading space when the legal form is empty; if both parts are empty
            // the line is filtered out.
            lines.Add($"{client.Forme_Juridique} {client.Nom}".Trim());
        }
        if (adresse != null)
        {
            if (!string.IsNullOrWhiteSpace(adresse.Adresse_Txt)) lines.Add(adresse.Adresse_Txt);
            lines.Add($"{adresse.Code_Postal} {adresse.Ville}");
            // Same rule as for sites: an unknown country code adds nothing.
            lines.Add(CountryConverter.GetCountryByCode(adresse.CodePays) ?? "");
        }
        // Client and address are independent: an address without a client still yields the address
        // lines.
        ClientEntete = string.Join("\n", lines.Where(l => !string.IsNullOrWhiteSpace(l)));
    }
}
