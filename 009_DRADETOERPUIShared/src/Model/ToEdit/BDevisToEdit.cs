/*
 * Holds an editable quote for the desktop client, built from MVVM Toolkit observable fields whose
 * change hooks keep the selected client and site objects in step with their ids. Header text
 * blocks for the contracting client, the billing client and the site are built from name and
 * address lines, with blank lines dropped and the rest joined by newlines. ToFacture copies the
 * quote into an invoice, using billing data over contracting data when it is set. RefreshCalculs
 * asks each line to recompute its own figures.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using RtfPipe;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

/// <summary>
/// Représentation "décodée" d'un devis pour l'édition dans le Desktop.
/// </summary>
public partial class BDevisToEdit : BObjectWithId
{
	#region Enums
	/// <summary>
	/// Type d'information client à récupérer (Contractant, Facture ou Livraison).
	/// </summary>
	public enum ClientInfoType
	{
		Contractant,
		Facture,
		Livraison
	}
	#endregion

	#region Propriétés
	public int? CompanyId { get; set; }

	/// <summary>
	/// Starts at the current date and time, not midnight, so a new quote also carries a time of
	/// day.
	/// </summary>
	private DateTime dateDevis = DateTime.Now;

	/// <summary>
	/// Date du devis ; décaler la date déclenche un décalage identique de la date de validité.
	/// </summary>
	public DateTime DateDevis
	{
		get => dateDevis;
		set
		{
			if (dateDevis != value)
			{
				if (DateValidite != null)
				{
					// The difference must be taken before dateDevis is overwritten, or it would
					// always be zero. For example, moving the date from the 1st to the 11th gives
					// 10 days, so a validity date of the 31st becomes the 10th of the next month.
					double days = (value - dateDevis).TotalDays;
					DateValidite = DateValidite.Value.AddDays(days);
				}
				dateDevis = value;

				OnPropertyChanged();
			}
		}
	}

	/// <summary>
	/// Objet du devis converti de RTF en HTML.
	/// </summary>
	public string? ObjetHtml
	{
		get
		{
			try
			{
				// Computed on every read. If Objet is not valid RTF and the conversion throws, the
				// raw text is returned instead.
				return Rtf.ToHtml(Objet);
			}
			catch (Exception)
			{
				return Objet;
			}
		}
	}
	#endregion

	#region Properties auto-générées (observables)
	/// <summary>
	/// The toolkit generates a public property from each field (here NumeroDevis), plus the
	/// On…Changed partial hooks used below.
	/// </summary>
	[ObservableProperty]
	private string? numeroDevis;

	[ObservableProperty]
	private DateTime? dateValidite;

	[ObservableProperty]
	private StatutDevis statut;

	[ObservableProperty]
	private DateTime? statutDate;

	[ObservableProperty]
	private int? clientId_Contractant;

	[ObservableProperty]
	private string? clientEntete_Contractant;

	[ObservableProperty]
	private ClientToList? selectedClient_Contractant;

	[ObservableProperty]
	private int? adresseId_Contractant;

	[ObservableProperty]
	private int? clientId_Facture;

	[ObservableProperty]
	private string? clientEntete_Facture;

	[ObservableProperty]
	private ClientToList? selectedClient_Facture;

	[ObservableProperty]
	private int? adresseId_Facture;

	[ObservableProperty]
	private int? siteId;

	[ObservableProperty]
	private string? siteEntete;

	[ObservableProperty]
	private SiteToList? selectedSite;

	[ObservableProperty]
	private int? userId;

	[ObservableProperty]
	private int? sellerUserId;

	[ObservableProperty]
	private string? objet;

	[ObservableProperty]
	private string? notePublique;

	[ObservableProperty]
	private string? notePrivee;

	[ObservableProperty]
	private string? commentaireProduction;

	[ObservableProperty]
	private int? paymentModeId;

	[ObservableProperty]
	private int? ribId;

	[ObservableProperty]
	private decimal totalHT;

	[ObservableProperty]
	private decimal totalTVA;

	[ObservableProperty]
	private decimal totalTTC;

	[ObservableProperty]
	private decimal totalHT_Options;

	[ObservableProperty]
	private decimal totalTVA_Options;

	[ObservableProperty]
	private decimal totalTTC_Options;

	[ObservableProperty]
	private decimal totalHT_SansOptions;

	[ObservableProperty]
	private decimal totalTVA_SansOptions;

	[ObservableProperty]
	private decimal totalTTC_SansOptions;

	[ObservableProperty]
	private DateTime? dateAlerte;

	[ObservableProperty]
	private short? statutAlerte;

	[ObservableProperty]
	private int? originalAppFileId;

	[ObservableProperty]
	private List<BDevisLigneToEdit> lignes = [];

	[ObservableProperty]
	private List<DevisAppFileToList> attachments = [];

	[ObservableProperty]
	private List<DevisAppFileToList> generalAttachments = [];

	[ObservableProperty]
	private List<DevisAppFileToList> articleAttachments = [];

	[ObservableProperty]
	private int? fB_ID_F_DEVIS;
	#endregion

	/// <summary>
	/// Only a non-null selection copies its Id. Clearing the selection keeps the last client id.
	/// </summary>
	partial void OnSelectedClient_ContractantChanged(ClientToList? value)
	{
		if (value is not null)
		{
			ClientId_Contractant = value.Id;
		}
	}

	partial void OnSelectedClient_FactureChanged(ClientToList? value)
	{
		if (value is not null)
		{
			ClientId_Facture = value.Id;
		}
	}

	/// <summary>
	/// Clearing the id also clears the selected site. A non-null id does not look up a matching
	/// site.
	/// </summary>
	partial void OnSiteIdChanged(int? value)
	{
		if (value is null)
		{
			SelectedSite = null;
		}
	}

	/// <summary>
	/// Setting SiteId here re-enters OnSiteIdChanged with a non-null value, which does nothing, so
	/// the two hooks do not loop.
	/// </summary>
	partial void OnSelectedSiteChanged(SiteToList? value)
	{
		if (value is not null)
		{
			SiteId = value.Id;
		}
	}

	#region Calculs
	/// <summary>
	/// Renseigne les infos d'un devis suivant le type de client renseigné.
	/// </summary>
	public void SetClientInfos(ClientInfoType clientInfoType, ClientToList client, BClientAdresseToEdit? clientAdresse)
	{
		switch (clientInfoType)
		{
			case ClientInfoType.Contractant:
				ClientEntete_Contractant = GetEnteteClient(client, clientAdresse);
				break;
			case ClientInfoType.Facture:
				ClientEntete_Facture = GetEnteteClient(client, clientAdresse);
				break;
			// Livraison lands here, so no header is set for it.
			default:
				break;
		}
	}

	/// <summary>
	/// Construit l'en-tête d'un client à partir de son nom et de son adresse.
	/// </summary>
	private static string GetEnteteClient(ClientToList client, BClientAdresseToEdit? clientAdresse)
	{
		// Trim removes the leading space when the legal form is empty.
		List<string> infos =
		[
			$"{client.Forme_Juridique} {client.Nom}".Trim()
		];

		if (clientAdresse is not null && clientAdresse.Adresse is not null)
		{
			if (!string.IsNullOrWhiteSpace(clientAdresse.Adresse.Adresse_Txt))
			{
				infos.Add(clientAdresse.Adresse.Adresse_Txt ?? "");
			}
			infos.Add($"{clientAdresse.Adresse.Code_Postal} {clientAdresse.Adresse.Ville}");
			// An unknown code gives null, which becomes an empty string and is filtered out below.
			infos.Add(CountryConverter.GetCountryByCode(clientAdresse.Adresse.CodePays) ?? "");
		}

		// Blank entries are dropped. For example, a name "SARL X", an empty street, "75001 Paris"
		// and a null country give "SARL X\n75001 Paris".
		return string.Join("\n", infos.Where(l => !string.IsNullOrWhiteSpace(l)));
	}

	/// <summary>
	/// Renseigne les infos d'un devis suivant le type de client renseigné.
	/// </summary>
	public void SetClientInfos(ClientInfoType clientInfoType, BClientToEdit? client, BClientAdresseToEdit? clientAdresse)
	{
		switch (clientInfoType)
		{
			case ClientInfoType.Contractant:
				ClientEntete_Contractant = GetEnteteClient(client, clientAdresse);
				break;
			case ClientInfoType.Facture:
				ClientEntete_Facture = GetEnteteClient(client, clientAdresse);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Construit l'en-tête d'un client à partir de son nom et de son adresse.
	/// </summary>
	private static string GetEnteteClient(BClientToEdit? client, BClientAdresseToEdit? clientAdresse)
	{
		// Unlike the ClientToList overload, this one accepts a null client and adds no country
		// line.
		List<string> infos = [];

		if (client is not null)
		{
			infos.Add($"{client.Forme_Juridique} {client.Nom}".Trim());
		}

		if (clientAdresse is not null
			&& clientAdresse.Adresse is not null)
		{
			// Adresse_Txt is added without a check, because a null or blank value is removed by
			// the final filter.
			infos.Add(clientAdresse.Adresse.Adresse_Txt);
			infos.Add($"{clientAdresse.Adresse.Code_Postal} {clientAdresse.Adresse.Ville}".Trim());
		}

		return string.Join("\n", infos.Where(l => !string.IsNullOrWhiteSpace(l)));
	}

	/// <summary>
	/// Renseigne l'en-tête du site du devis.
	/// </summary>
	public void SetSiteInfos(SiteToList? site)
	{
		List<string> infos = [];

		// The null-conditional operator lets a null site produce an empty header.
		if (!string.IsNullOrWhiteSpace(site?.Nom_Site))
		{
			infos.Add(site.Nom_Site);
		}

		// Address lines are added only when the site has an address id. Otherwise the header holds
		// just the site name.
		if (site is not null
			&& site.Site_AdresseId is not null)
		{
			if (!string.IsNullOrWhiteSpace(site.Site_Adresse_Txt))
			{
				infos.Add(site.Site_Adresse_Txt);
			}
			infos.Add($"{site.Site_CodePostal} {site.Site_Ville}");
			infos.Add(CountryConverter.GetCountryByCode(site.Site_CodePays) ?? "");
		}

		SiteEntete = string.Join("\n", infos.Where(l => !string.IsNullOrWhiteSpace(l)));
	}

	/// <summary>
	/// Transforme le devis en facture.
	/// </summary>
	public BFactureToEdit ToFacture(int echeanceDefautJours)
	{
		// The invoice number is left empty. Both dates are based on today, not on the quote date:
		// with echeanceDefautJours set to 30, the due date is today plus 30 days.
		BFactureToEdit facture = new()
		{
			CompanyId = CompanyId,

			SourceDevisId = Id,
			NumeroDocument = null,
			DateDocument = DateTime.Today,
			DateEcheance = DateTime.Today.AddDays(echeanceDefautJours),
			ClientId = ClientId_Facture != null ? ClientId_Facture : ClientId_Contractant,
			ClientEntete = ClientId_Facture != null ? ClientEntete_Facture : ClientId_Contractant != null ? ClientEntete_Contractant : null,
			AdresseId = AdresseId_Facture != null ? AdresseId_Facture : AdresseId_Contractant,
			Objet = Objet,
			SiteId = SiteId,
			SiteEntete = SiteEntete
		};

		facture.Lignes = [];
		// Standard lines are always copied. Optional lines are copied only when they have been
		// selected.
		foreach (BDevisLigneToEdit ligne in Lignes.Where(o => !o.IsOptional || o.IsOptionalSelected))
		{
			facture.Lignes.Add(ligne.ToFactureLigne());
		}

		return facture;
	}

	public void RefreshCalculs()
	{
		// The null check guards against the list having been replaced by null through the
		// generated setter.
		if (Lignes != null)
		{
			foreach (BDevisLigneToEdit ligne in Lignes)
			{
				ligne.RefreshLineCalculs();
			}
		}
	}
	#endregion
}
