/*
 * Holds the ERP's route strings as public constants, in groups where a controller-name constant is
 * followed by the paths of that area. Values are spelled several ways: slash-separated
 * entity/action as in "sites/search", run together as in "facturesearch", or with an underscore as
 * in "devis_getoriginalpdf". A path therefore can't be rebuilt from a member name. Because these
 * are const, their values are copied into compiled callers, so a changed value reaches another
 * assembly only once that assembly is rebuilt.
 */
namespace DRADETO.ERP.Shared;

using Fenvanex.Framework.Net.Core;

/// <summary>
/// Deriving from Routes lets members declared there be referenced through ERPRoutes as well; the
/// constants here add to them.
/// </summary>
public class ERPRoutes : Routes
{
	/// <summary>
	/// Controller constants like this one are lowercase names ending in controller, and the path
	/// constants that follow each one do not embed that name.
	/// </summary>
	public const string SettingsController = "settingscontroller";

	/// <summary>
	/// This group mixes two prefixes: User_ members start with user/ and ERPUser_ members with
	/// erpuser/, so the member prefix, not the group, tells you the path.
	/// </summary>
	public const string User_LdapUsersSearch = "user/ldapuserssearch";
	public const string ERPUser_Search = "erpuser/search";
	public const string ERPUser_GetForEdit = "erpuser/getforedit";
	public const string ERPUser_Edit = "erpuser/edit";
	public const string User_GetCodesPostauxInterventions = "user/getcodespostauxinterventions";

	public const string SiteController = "sitecontroller";
	/// <summary>
	/// Sites_ members use the plural sites/ prefix and Site_ members the singular site/.
	/// </summary>
	public const string Sites_Search = "sites/search";
	public const string Sites_SearchByIds = "sites/searchbyids";
	public const string Sites_SearchByClientId = "sites/searchbyclientid";
	/// <summary>
	/// The path drops the Get of the member name: GetNearbyFromSite maps to sites/nearbyfromsite.
	/// </summary>
	public const string Sites_GetNearbyFromSite = "sites/nearbyfromsite";
	public const string Sites_GetNearbyFromCoordinates = "sites/nearbyfromcoordinates";
	public const string Site_GetForEdit = "site/getforedit";
	public const string Site_Edit = "site/edit";
	public const string Site_Delete = "site/delete";
	/// <summary>
	/// Cadran, cloche and paratonnerre routes repeat one pattern: a plural search plus singular
	/// getforedit, edit, delete and move. Only cloche adds print.
	/// </summary>
	public const string Cadrans_Search = "cadrans/search";
	public const string Cadran_GetForEdit = "cadran/getforedit";
	public const string Cadran_Edit = "cadran/edit";
	public const string Cadran_Delete = "cadran/delete";
	public const string Cadran_Move = "cadran/move";
	public const string Cloches_Search = "cloches/search";
	public const string Cloche_GetForEdit = "cloche/getforedit";
	public const string Cloche_Edit = "cloche/edit";
	public const string Cloche_Delete = "cloche/delete";
	public const string Cloche_Move = "cloche/move";
	public const string Cloche_Print = "cloche/print";
	public const string Paratonnerres_Search = "paratonnerres/search";
	public const string Paratonnerre_GetForEdit = "paratonnerre/getforedit";
	public const string Paratonnerre_Edit = "paratonnerre/edit";
	public const string Paratonnerre_Delete = "paratonnerre/delete";
	public const string Paratonnerre_Move = "paratonnerre/move";
	/// <summary>
	/// Observation routes nest three segments deep under site/, and the plural member
	/// SiteObservations_GetBySiteId maps to site/observations, not to a sites/ prefix.
	/// </summary>
	public const string SiteObservations_GetBySiteId = "site/observations";
	public const string SiteObservation_GetForEdit = "site/observation/getforedit";
	public const string SiteObservation_Edit = "site/observation/edit";
	public const string SiteObservation_Delete = "site/observation/delete";
	public const string Sites_UpdateAllAlertes = "sites/updateallalertes";
	public const string Sites_MigrationAutresInformations = "sites/migrationautresinformations";
	public const string Sites_ExportCsv = "sites/exportcsv";

	/// <summary>
	/// Contact routes come in three families with their own prefixes, contact/, clientcontact/ and
	/// sitecontact/, each with a plural search and singular getforedit and edit. Only the client
	/// and site families add setpardefaut.
	/// </summary>
	public const string ContactController = "contactcontroller";
	public const string Contacts_Search = "contacts/search";
	public const string Contact_GetForEdit = "contact/getforedit";
	public const string Contact_Edit = "contact/edit";
	public const string ClientContacts_Search = "clientcontacts/search";
	public const string ClientContact_GetForEdit = "clientcontact/getforedit";
	public const string ClientContact_Edit = "clientcontact/edit";
	public const string ClientContact_SetParDefaut = "clientcontact/setpardefaut";
	public const string SiteContacts_Search = "sitecontacts/search";
	public const string SiteContact_GetForEdit = "sitecontact/getforedit";
	public const string SiteContact_Edit = "sitecontact/edit";
	public const string SiteContact_SetParDefaut = "sitecontact/setpardefaut";
	/// <summary>
	/// The member name has no Contact_ prefix, yet its path lives under contact/.
	/// </summary>
	public const string UpdateMaireAncienMaireState = "contact/updatemaireancienmairestate";

	public const string ClientController = "clientcontroller";
	public const string Clients_Search = "clients/search";
	public const string Clients_SearchByIds = "clients/searchbyids";
	public const string Client_GetForEdit = "client/getforedit";
	public const string Client_Edit = "client/edit";
	/// <summary>
	/// The three Check routes share the client/check...exists shape and differ only in the middle
	/// word.
	/// </summary>
	public const string Client_CheckSiretExists = "client/checksiretexists";
	public const string Client_CheckCodeClientExists = "client/checkcodeclientexists";
	public const string Client_CheckCodeComptaExists = "client/checkcodecomptaexists";
	public const string Client_Delete = "client/delete";
	/// <summary>
	/// Members named GetList map to a getliste segment, here and for civilites, formesjuridiques
	/// and fonctions, so copying the member name into a path gives the wrong value.
	/// </summary>
	public const string ClientTypes_GetList = "clienttypes/getliste";
	public const string ClientTypes_GetAllForEdit = "clienttypes/getallforedit";
	public const string ClientTypes_EditAll = "clienttypes/editall";
	public const string Civilites_GetList = "civilites/getliste";
	public const string FormesJuridiques_GetList = "formesjuridiques/getliste";
	public const string Fonctions_GetList = "fonctions/getliste";

	public const string AdresseController = "adressecontroller";
	public const string Adresse_Edit = "adresse/edit";
	public const string Adresse_GeocodePending = "adresse/geocodepending";
	public const string Adresse_Geocode = "adresse/geocode";

	/// <summary>
	/// These routes and the ERPFile routes below have no controller constant of their own. Singular
	/// members such as DepartementConfiguration_GetForEdit still use the plural
	/// departementconfigurations/ prefix.
	/// </summary>
	public const string DepartementConfigurations_GetAll = "departementconfigurations/getall";
	public const string DepartementConfigurations_GetAllToEdit = "departementconfigurations/getalltoedit";
	public const string DepartementConfiguration_GetForEdit = "departementconfigurations/getforedit";
	public const string DepartementConfiguration_Edit = "departementconfigurations/edit";
	public const string DepartementConfiguration_InsertDefaults = "departementconfigurations/insertdefaults";

	/// <summary>
	/// The ERPFile routes share the erpfile/ prefix and cover search, getforedit, add, update and
	/// delete; here update is used where other groups use edit.
	/// </summary>
	public const string ERPFile_Search = "erpfile/search";

	public const string ERPFile_GetForEdit = "erpfile/getforedit";

	public const string ERPFile_Add = "erpfile/add";

	public const string ERPFile_Update = "erpfile/update";

	public const string ERPFile_Delete = "erpfile/delete";

	public const string CompanyAppFile_Add = "companyfile/add";

	/// <summary>
	/// Contract routes pair contrats/ and contrat/ for contracts with typescontrats/ and
	/// typecontrat/ for contract types, each with search, getforedit, edit and delete.
	/// </summary>
	public const string ContratController = "contratcontroller";
	public const string Contrats_Search = "contrats/search";
	public const string Contrat_GetForEdit = "contrat/getforedit";
	public const string Contrat_Edit = "contrat/edit";
	public const string Contrat_Delete = "contrat/delete";
	public const string TypesContrats_Search = "typescontrats/search";
	public const string TypeContrat_GetForEdit = "typecontrat/getforedit";
	public const string TypeContrat_Edit = "typecontrat/edit";
	public const string TypeContrat_Delete = "typecontrat/delete";

	/// <summary>
	/// Besides the plain intervention routes, this group holds sub-families under
	/// interventionstoplan/, interventioncloche/ and interventionparatonnerre/. interventioncloche
	/// has getallforedit rather than getforedit.
	/// </summary>
	public const string InterventionController = "interventioncontroller";
	public const string Interventions_Search = "interventions/search";
	public const string Intervention_GetForEdit = "intervention/getforedit";
	public const string Intervention_Edit = "intervention/edit";
	public const string Intervention_Delete = "intervention/delete";
	public const string Intervention_Print = "intervention/print";
	public const string Intervention_Generate = "intervention/generate";
	public const string Intervention_CreateFacture = "intervention/createfacture";
	public const string InterventionsToPlan_Search = "interventionstoplan/search";
	public const string InterventionToPlan_GetForEdit = "interventiontoplan/getforedit";
	public const string InterventionToPlan_Edit = "interventiontoplan/edit";
	public const string InterventionCloche_GetAllForEdit = "interventioncloche/getallforedit";
	public const string InterventionCloche_Edit = "interventioncloche/edit";
	public const string InterventionParatonnerre_GetForEdit = "interventionparatonnerre/getforedit";
	public const string InterventionParatonnerre_Edit = "interventionparatonnerre/edit";
	public const string InterventionParatonnerre_Print = "interventionparatonnerre/print";
	public const string InterventionsObservations_GetBySiteId = "interventions/observations";

	/// <summary>
	/// These settings routes have no slash, put the verb last as in companychorussettingsget, and
	/// have no controller constant of their own.
	/// </summary>
	public const string CompanyChorusSettings_Get = "companychorussettingsget";
	public const string CompanyChorusSettings_Edit = "companychorussettingsedit";
	public const string CompanyFacturXSettings_Get = "companyfacturxsettingsget";
	public const string CompanyFacturXSettings_Edit = "companyfacturxsettingsedit";
	public const string CompanyFacturationSettings_Get = "companyfacturationsettingsget";
	public const string CompanyFacturationSettings_Edit = "companyfacturationsettingsedit";
	public const string CompanyAppFile_Search = "companyappfile/search";

	public const string CompanyAppFile_GetForEdit = "companyappfile/getforedit";

	public const string CompanyAppFile_Edit = "companyappfile/edit";

	public const string CompanyAppFile_Delete = "companyappfile/delete";

	/// <summary>
	/// From here most groups drop the slash and join entity and action, as in facturesearch or
	/// reglementedit.
	/// </summary>
	public const string FactureController = "facturecontroller";
	public const string Facture_Search = "facturesearch";
	public const string Facture_GetForEdit = "facturegetforedit";
	public const string Facture_GetForArchive = "facturegetforarchive";
	public const string Facture_Edit = "factureedit";
	public const string Facture_Delete = "facturedelete";
	public const string Facture_LinkFile = "facturelinkfile";
	public const string Facture_UnlinkFile = "factureunlinkfile";
	public const string Facture_Generate = "facturegenerate";
	public const string Facture_PrintPreview = "factureprintpreview";
	public const string Facture_SubmitChorus = "facturesubmitchorus";
	public const string Facture_UpdateChorusStatus = "factureupdatechorusstatus";
	/// <summary>
	/// Unlike its neighbours, this value keeps an underscore, facture_getoriginalpdf;
	/// Devis_GetOriginalPdf has the same form.
	/// </summary>
	public const string Facture_GetOriginalPdf = "facture_getoriginalpdf";

	public const string ReglementController = "reglementcontroller";
	public const string Reglement_Search = "reglementsearch";
	public const string Reglement_GetForEdit = "reglementgetforedit";
	public const string Reglement_Edit = "reglementedit";
	public const string Reglement_Delete = "reglementdelete";

	/// <summary>
	/// Relance routes are searched per facture with relancesearchbyfacture. The parameter routes
	/// use a relanceparametres prefix with getall, edit and delete, but no getforedit.
	/// </summary>
	public const string RelanceController = "relancecontroller";
	public const string Relance_SearchByFacture = "relancesearchbyfacture";
	public const string Relance_GetForEdit = "relancegetforedit";
	public const string Relance_Edit = "relanceedit";
	public const string Relance_GeneratePdf = "relancegeneratepdf";
	public const string RelanceParametres_GetAll = "relanceparametresgetall";
	public const string RelanceParametres_Edit = "relanceparametresedit";
	public const string RelanceParametres_Delete = "relanceparametresdelete";

	/// <summary>
	/// Each export compta value keeps the exportcompta prefix: search, exportfactures, delete and
	/// getdocuments.
	/// </summary>
	public const string ExportComptaController = "exportcomptacontroller";
	public const string ExportCompta_Search = "exportcomptasearch";
	public const string ExportCompta_ExportFactures = "exportcomptaexportfactures";
	public const string ExportCompta_Delete = "exportcomptadelete";
	public const string ExportCompta_GetDocuments = "exportcomptagetdocuments";

	/// <summary>
	/// Devis routes share with the facture routes the suffixes search, getforedit, getforarchive,
	/// edit, delete, linkfile, unlinkfile, generate and printpreview. They add setstatut,
	/// getinterventionsids and deviscommandssearch, and have no chorus routes.
	/// </summary>
	public const string DevisController = "deviscontroller";
	public const string Devis_Search = "devissearch";
	public const string Devis_GetForEdit = "devisgetforedit";
	public const string Devis_GetForArchive = "devisgetforarchive";
	public const string Devis_Edit = "devisedit";
	public const string Devis_Delete = "devisdelete";
	public const string Devis_LinkFile = "devislinkfile";
	public const string Devis_UnlinkFile = "devisunlinkfile";
	public const string Devis_Generate = "devisgenerate";
	public const string Devis_PrintPreview = "devisprintpreview";
	public const string Devis_SetStatut = "devissetstatut";
	public const string Devis_GetInterventionsIds = "devisgetinterventionsids";
	public const string DevisCommands_Search = "deviscommandssearch";
	public const string Devis_GetOriginalPdf = "devis_getoriginalpdf";

	public const string ArticleController = "articlecontroller";
	public const string Article_Search = "articlesearch";
	public const string Article_GetForEdit = "articlegetforedit";
	public const string Article_Edit = "articleedit";
	public const string Article_Delete = "articledelete";
	/// <summary>
	/// Compte produit routes have only edit and delete, while the article family routes use
	/// articlefamily with search, getforedit, edit and delete.
	/// </summary>
	public const string ArticleCompteProduit_Edit = "articlecompteproduitedit";
	public const string ArticleCompteProduit_Delete = "articlecompteproduitdelete";
	public const string ArticleFamily_Search = "articlefamilysearch";
	public const string ArticleFamily_GetForEdit = "articlefamilygetforedit";
	public const string ArticleFamily_Edit = "articlefamilyedit";
	public const string ArticleFamily_Delete = "articlefamilydelete";
	/// <summary>
	/// These two values put an underscore between entity and action, as in articlesappfile_search
	/// and articles_exportcsv, and use a plural articles prefix, unlike the article group above.
	/// </summary>
	public const string ArticlesAppFile_Search = "articlesappfile_search";

	public const string Articles_ExportCsv = "articles_exportcsv";

	public const string VatController = "vatcontroller";
	public const string Vat_Search = "vatsearch";
	public const string Vat_GetForEdit = "vatgetforedit";
	public const string Vat_Edit = "vatedit";
	public const string Vat_Delete = "vatdelete";

	/// <summary>
	/// CompanyRib routes follow the vat group without a controller constant; the search value is
	/// plural, companyribssearch, while the others use companyrib.
	/// </summary>
	public const string CompanyRib_Search = "companyribssearch";
	public const string CompanyRib_GetForEdit = "companyribgetforedit";
	public const string CompanyRib_Edit = "companyribedit";
	public const string CompanyRib_Delete = "companyribdelete";

	public const string NotificationController = "notificationcontroller";
	/// <summary>
	/// Unlike the other groups, notification values are bare verbs with no entity name, so a path
	/// such as subscribe or send does not show which area it belongs to.
	/// </summary>
	public const string Notifications_Subscribe = "subscribe";
	public const string Notifications_Unsubscribe = "unsubscribe";
	public const string Notifications_Send = "send";
	public const string Notifications_SendDebug = "senddebug";

	/// <summary>
	/// Stock values leave out the stock word and start with location or movement, while
	/// ArticleStock_Search keeps articlestocksearch.
	/// </summary>
	public const string StockController = "stockcontroller";
	public const string StockLocation_GetList = "locationgetlist";
	public const string StockLocation_GetForEdit = "locationgetforedit";
	public const string StockLocation_Edit = "locationedit";
	public const string StockLocation_Delete = "locationdelete";
	public const string StockMovement_Search = "movementsearch";
	public const string StockMovement_GetForEdit = "movementgetforedit";
	public const string StockMovement_Edit = "movementedit";
	public const string StockMovement_Receive = "movementreceive";
	public const string StockMovement_Cancel = "movementcancel";
	public const string ArticleStock_Search = "articlestocksearch";

	/// <summary>
	/// Planning observation routes go back to the slash form, with a plural search and singular
	/// getforedit, edit and delete.
	/// </summary>
	public const string PlanningController = "planningcontroller";
	public const string PlanningObservations_Search = "planningobservations/search";
	public const string PlanningObservation_GetForEdit = "planningobservation/getforedit";
	public const string PlanningObservation_Edit = "planningobservation/edit";
	public const string PlanningObservation_Delete = "planningobservation/delete";

	/// <summary>
	/// Stats values hold no verb, only stats plus a subject: sites, interventionscompany,
	/// interventionsuser and facturation.
	/// </summary>
	public const string StatsController = "statscontroller";
	public const string StatsSites = "statssites";
	public const string StatsInterventionsCompany = "statsinterventionscompany";
	public const string StatsInterventionsUser = "statsinterventionsuser";
	public const string StatsFacturation = "statsfacturation";
}
