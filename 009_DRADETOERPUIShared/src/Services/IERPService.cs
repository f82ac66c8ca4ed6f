/*
 * Declares the asynchronous calls the UI layer makes for its business records: addresses,
 * articles, clients, contacts, sites, interventions, invoices, quotes, payments, stock, users, VAT
 * and related settings and files. Most record kinds follow one pattern: a search taking a request
 * object and usually a CancellationToken, a GetForEdit by id returning a ToEdit model, an Edit
 * taking that same ToEdit type and returning a nullable int, and a Delete returning a
 * DeleteResult. Because GetForEdit and Edit share the ToEdit type, an edit screen can load, change
 * and save one object. Nearly every payload is wrapped in ApiResult and is nullable. A few members
 * return plain Task, bool, lists or long? instead, and three members are synchronous.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;

namespace DRADETO.ERP.UI.Shared.Services
{
	/// <summary>
	/// Only Fenvanex.Framework.Net.UI.Core.Model is imported from the framework, so members that
	/// use the framework's DeleteResult enum or its Service search types spell out the full
	/// namespace.
	/// </summary>
	public interface IERPService
	{
		#region BAdresse   
		/// <summary>
		/// The saved record comes back as a nullable int in ApiResult, the same shape as every
		/// other Edit member below.
		/// </summary>
		Task<ApiResult<int?>> Adresse_EditAsync(BAdresseToEdit adresse);
		/// <summary>
		/// Géocode une adresse (API Adresse Gouv)
		/// </summary>
		Task<ApiResult<GeocodingResult?>> Adresse_GeocodeAsync(string query, string index);
		#endregion

		#region DepartementConfiguration   
		/// <summary>
		/// Takes the company id and a token and returns the lighter ToList rows; the next member
		/// takes the same arguments and returns the editable models instead.
		/// </summary>
		Task<ApiResult<List<DepartementConfigurationToList>?>> DepartementConfigurations_GetAll(int companyId, CancellationToken cancelToken);
		Task<ApiResult<List<BDepartementConfigurationToEdit>?>> DepartementConfigurations_GetAllToEdit(int companyId, CancellationToken cancelToken);
		/// <summary>
		/// Only the configuration id is passed; no company id is needed to fetch one record, and
		/// there is no token, unlike the two list calls above.
		/// </summary>
		Task<ApiResult<BDepartementConfigurationToEdit?>> DepartementConfiguration_GetForEditAsync(int departementConfigurationId);
		Task<ApiResult<int?>> DepartementConfiguration_EditAsync(BDepartementConfigurationToEdit departementConfiguration);
		#endregion


		#region PPArticle
		/// <summary>
		/// The token defaults, so a caller can search without supplying cancellation.
		/// </summary>
		Task<ApiResult<ArticleSearchResponse?>> Article_SearchAsync(ArticleSearchRequest request, CancellationToken cancelToken = default);
		/// <summary>
		/// Returns the BArticleToEdit that Article_EditAsync accepts back.
		/// </summary>
		Task<ApiResult<BArticleToEdit?>> Article_GetForEditAsync(int articleId);
		Task<ApiResult<int?>> Article_EditAsync(BArticleToEdit article);
		/// <summary>
		/// The delete outcome is a nullable DeleteResult inside ApiResult, unlike Facture, Devis,
		/// Reglement and ExportCompta, whose DeleteResult is not nullable.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> Article_DeleteAsync(int articleId);
		#endregion
		#region PPArticleCompteProduit
		// Edit must return the result of type int? to the UI SideBar to show the error message if the error is not a validation error/message
		Task<ApiResult<int?>> ArticleCompteProduit_EditAsync(BArticleCompteProduitToEdit item); // int? (saved Id) : can return NotFound, Ok
																								// Delete
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> ArticleCompteProduit_DeleteAsync(int id);
		#endregion
		#region PPArticleExport
		// Export CSV Articles
Task<ApiResult<ArticlesExportCsvResponse?>> Articles_ExportCsvAsync(ArticlesExportCsvRequest request, CancellationToken cancelToken);
		#endregion
		#region PPArticleFamily
		// Search
		Task<ApiResult<IEnumerable<ArticleFamilyToList>?>> ArticleFamily_SearchAsync(int? companyId); // IEnumerable<> : can return NotFound. List<> : cannot returns NotFound
																									 // Edit (Get for edit/Edit single record)
		Task<ApiResult<BArticleFamilyToEdit?>> ArticleFamily_GetForEditAsync(int id);
		// Edit must return the result of type int? to the UI SideBar to show the error message if the error is not a validation error/message
		Task<ApiResult<int?>> ArticleFamily_EditAsync(BArticleFamilyToEdit family); // int? (saved Id) : can return NotFound, Ok
																					// Delete
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> ArticleFamily_DeleteAsync(int id);
		#endregion
		#region PPArticlesAppFile
		/// <summary>
		/// Searches the files attached to articles through a request object; the token is optional
		/// here.
		/// </summary>
		Task<ApiResult<ArticlesFileSearchResponse?>> ArticlesAppFile_SearchAsync(ArticlesFileSearchRequest searchRequest, CancellationToken cancelToken = default);
		#endregion

		#region Client
		/// <summary>
		/// Criteria travel in ClientSearchRequest and the token is required, unlike the article
		/// search.
		/// </summary>
		Task<ApiResult<ClientSearchResponse?>> Clients_SearchAsync(ClientSearchRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Fetches clients for a set of ids carried in the request rather than by search criteria.
		/// </summary>
		Task<ApiResult<ClientSearchByIdResponse?>> Clients_SearchByIdsAsync(ClientSearchByIdRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Returns the BClientToEdit model that Client_EditAsync takes back.
		/// </summary>
		Task<ApiResult<BClientToEdit?>> Client_GetForEditAsync(int clientId);
		Task<ApiResult<int?>> Client_EditAsync(BClientToEdit client);
		/// <summary>
		/// clientId is nullable, so the SIRET check can be asked with no client id at all; the
		/// answer is a nullable bool inside ApiResult.
		/// </summary>
		Task<ApiResult<bool?>> Client_CheckSiretExists(int? clientId, string siret);
		/// <summary>
		/// Same shape as the SIRET check: a nullable client id plus the client code, answered with
		/// bool?.
		/// </summary>
		Task<ApiResult<bool?>> Client_CheckCodeClientExists(int? clientId, string codeClient);
		/// <summary>
		/// Same shape again, for the accounting code.
		/// </summary>
		Task<ApiResult<bool?>> Client_CheckCodeComptaExists(int? clientId, string codeCompta);
		/// <summary>
		/// Removes a client by id and reports the outcome as a nullable DeleteResult.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> Client_DeleteAsync(int clientId);
		#endregion

		#region ClientType
		/// <summary>
		/// Takes no arguments and returns the client types as ToList rows in ApiResult.
		/// </summary>
		Task<ApiResult<List<ClientTypeToList>?>> ClientTypes_GetList();
		/// <summary>
		/// Returns the editable types as a bare list, not wrapped in ApiResult, so no ApiResult
		/// status reaches the caller from this call.
		/// </summary>
		Task<List<BClientTypeToEdit>> ClientTypes_GetAllForEdit();
		/// <summary>
		/// Saves the whole list in one call and answers with a single nullable int, not one id per
		/// type.
		/// </summary>
		Task<ApiResult<int?>> ClientTypes_EditAll(List<BClientTypeToEdit> clientTypes);
		#endregion

		#region Civilite
		/// <summary>
		/// Parameterless call returning plain strings, like FormesJuridiques_GetList and
		/// Fonctions_GetList.
		/// </summary>
		Task<ApiResult<List<string>?>> Civilites_GetList();
		#endregion

		#region FormeJuridique
		/// <summary>
		/// Parameterless string list, same shape as Civilites_GetList.
		/// </summary>
		Task<ApiResult<List<string>?>> FormesJuridiques_GetList();
		#endregion

		#region Company
		/// <summary>
		/// Request and response are the framework's own company types, fully qualified; the token
		/// is optional.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Service.CompanySearchResponse?>> Companies_SearchAsync(Fenvanex.Framework.Net.Core.Model.Service.CompanySearchRequest searchRequest, CancellationToken cancelToken = default);
		/// <summary>
		/// Get the companies of the current user
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Service.CompanySearchResponse?>> CurrentUser_CompaniesSearchAsync(CancellationToken cancelToken = default);
		/// <summary>
		/// Returns the BAppCompanyToEdit model that Company_EditAsync accepts.
		/// </summary>
		Task<ApiResult<BAppCompanyToEdit?>> Company_GetForEditAsync(int companyId);
		/// <summary>
		/// Saves a company and returns a nullable int like the other Edit members.
		/// </summary>
		Task<ApiResult<int?>> Company_EditAsync(BAppCompanyToEdit company);
		/// <summary>
		/// Removes a company by id with a nullable DeleteResult outcome.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> Company_DeleteAsync(int companyId);
		#endregion

		#region Company Chorus Settings
		/// <summary>
		/// Settings are fetched by company id, not by a settings id.
		/// </summary>
		Task<ApiResult<CompanyChorusSettingsToEdit?>> CompanyChorusSettings_GetAsync(int companyId);
		/// <summary>
		/// Saving settings answers with a non-nullable bool rather than a saved id.
		/// </summary>
		Task<ApiResult<bool>> CompanyChorusSettings_EditAsync(CompanyChorusSettingsToEdit settings);
		#endregion

		#region Company Facture X Settings
		/// <summary>
		/// Same get-by-company shape as the Chorus settings.
		/// </summary>
		Task<ApiResult<CompanyFacturXSettingsToEdit?>> CompanyFacturXSettings_GetAsync(int companyId);
		/// <summary>
		/// Returns ApiResult&lt;bool&gt;, like the other settings saves.
		/// </summary>
		Task<ApiResult<bool>> CompanyFacturXSettings_EditAsync(CompanyFacturXSettingsToEdit settings);
		#endregion

		#region Company Facturation Settings
		/// <summary>
		/// Fetched by company id, like the other two settings groups above.
		/// </summary>
		Task<ApiResult<BCompanyFacturationSettingsToEdit?>> CompanyFacturationSettings_GetAsync(int companyId);
		/// <summary>
		/// Also answers with a bool rather than an id.
		/// </summary>
		Task<ApiResult<bool>> CompanyFacturationSettings_EditAsync(BCompanyFacturationSettingsToEdit settings);
		#endregion

		#region CompanyFile
		/// <summary>
		/// Search over company files; the token is optional.
		/// </summary>
		Task<ApiResult<CompanyFileSearchResponse?>> CompanyAppFile_SearchAsync(CompanyFileSearchRequest searchRequest, CancellationToken cancelToken = default);
		/// <summary>
		/// A company file is identified by the pair of company id and file id, not by the file id
		/// alone.
		/// </summary>
		Task<ApiResult<BCompanyAppFileToEdit?>> CompanyAppFile_GetForEditAsync(int companyId, int appFileId);
		/// <summary>
		/// Saves an edited company file; new company files go through CompanyAppFile_AddAsync,
		/// which also takes a temporary file GUID.
		/// </summary>
		Task<ApiResult<int?>> CompanyAppFile_EditAsync(BCompanyAppFileToEdit companyAppFile);
		/// <summary>
		/// Deletion also needs both the company id and the file id.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> CompanyAppFile_DeleteAsync(int companyId, int appFileId);
		#endregion

		#region Contact
		/// <summary>
		/// Unlike most searches, the name has no Async suffix, but it still returns a Task and
		/// takes a required token.
		/// </summary>
		Task<ApiResult<ContactSearchResponse?>> Contacts_Search(ContactSearchRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Returns the BContactToEdit that Contact_EditAsync takes back.
		/// </summary>
		Task<ApiResult<BContactToEdit?>> Contact_GetForEditAsync(int contactId);
		/// <summary>
		/// Saves a contact and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> Contact_EditAsync(BContactToEdit contact);
		#endregion

		#region ClientContact
		/// <summary>
		/// Searches the links between clients and contacts.
		/// </summary>
		Task<ApiResult<ClientContactSearchResponse?>> ClientContacts_Search(ClientContactSearchRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// A client contact is fetched by the client id and contact id together.
		/// </summary>
		Task<ApiResult<BClientContactToEdit?>> ClientContact_GetForEditAsync(int clientId, int contactId);
		/// <summary>
		/// Saves a client contact and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> ClientContact_EditAsync(BClientContactToEdit clientContact);
		/// <summary>
		/// Marks one contact of a client as the default, identified by the same id pair, and
		/// answers with a non-nullable bool.
		/// </summary>
		Task<ApiResult<bool>> ClientContact_SetParDefautAsync(int clientId, int contactId);
		#endregion

		#region SiteContact
		/// <summary>
		/// Site counterpart of the client contact search.
		/// </summary>
		Task<ApiResult<SiteContactSearchResponse?>> SiteContacts_Search(SiteContactSearchRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Keyed by site id and contact id together.
		/// </summary>
		Task<ApiResult<BSiteContactToEdit?>> SiteContact_GetForEditAsync(int siteId, int contactId);
		/// <summary>
		/// Saves a site contact and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> SiteContact_EditAsync(BSiteContactToEdit SiteContact);
		/// <summary>
		/// Marks the default contact of a site, answering with a bool.
		/// </summary>
		Task<ApiResult<bool>> SiteContact_SetParDefautAsync(int siteId, int contactId);
		#endregion

		#region Fonction

		/// <summary>
		/// Parameterless string list, same shape as Civilites_GetList.
		/// </summary>
		Task<ApiResult<List<string>?>> Fonctions_GetList();
		#endregion

		#region Contrat
		/// <summary>
		/// Searches contracts with a required token.
		/// </summary>
		Task<ApiResult<ContratSearchResponse?>> Contrats_Search(ContratSearchRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Returns the BContratToEdit that Contrat_EditAsync accepts.
		/// </summary>
		Task<ApiResult<BContratToEdit?>> Contrat_GetForEditAsync(int contratId);
		/// <summary>
		/// Saves a contract and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> Contrat_EditAsync(BContratToEdit contrat);
		/// <summary>
		/// Removes a contract with a nullable DeleteResult outcome.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> Contrat_DeleteAsync(int contratId);
		#endregion

		#region TypeContrat
		/// <summary>
		/// Searches contract types with a request object and a required token.
		/// </summary>
		Task<ApiResult<TypeContratSearchResponse?>> TypesContrats_Search(TypeContratSearchRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Returns the BTypeContratToEdit that TypeContrat_EditAsync accepts.
		/// </summary>
		Task<ApiResult<BTypeContratToEdit?>> TypeContrat_GetForEditAsync(int typeContratId);
		/// <summary>
		/// Saves a contract type and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> TypeContrat_EditAsync(BTypeContratToEdit typeContrat);
		/// <summary>
		/// Removes a contract type with a nullable DeleteResult outcome.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> TypeContrat_DeleteAsync(int typeContratId);
		/// <summary>
		/// Synchronous: converts list rows into editable models with no service call in the
		/// signature, and each element of the result may be null.
		/// </summary>
		List<BTypeContratToEdit?> TryMapTypesContratsList(List<TypeContratToList> ribs);
		#endregion

		#region File download/open
		/// <summary>
		/// Synchronous and void; it takes bytes already in memory, so the caller must fetch the
		/// content first, for example with AppFile_DownloadByIdAsync.
		/// </summary>
		void OpenByteArrayAsPdf(string fileName, byte[] data);

		/// <summary>
		/// Works from a file id instead of bytes; the extension defaults to ".pdf" and the outcome
		/// is an ApiResult&lt;bool&gt;.
		/// </summary>
		Task<ApiResult<bool>> DownloadAndOpenFileAsync(int appFileId, string fileName = "", string extension = ".pdf");
		#endregion

		#region Facture
		/// <summary>
		/// Searches invoices with a request object and a required token.
		/// </summary>
		Task<ApiResult<FactureSearchResponse?>> Facture_SearchAsync(FactureSearchRequest request, CancellationToken cancelToken);
		/// <summary>
		/// Returns the BFactureToEdit that Facture_EditAsync, Facture_GenerateAsync and
		/// Facture_PrintPreviewAsync accept.
		/// </summary>
		Task<ApiResult<BFactureToEdit?>> Facture_GetForEditAsync(int factureId);
		/// <summary>
		/// Saves an invoice and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> Facture_EditAsync(BFactureToEdit facture);
		/// <summary>
		/// The DeleteResult here is not nullable, unlike most Delete members.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult>> Facture_DeleteAsync(int factureId);
		/// <summary>
		/// Attaches an existing file to an invoice; Facture_UnlinkFileAsync takes the same id pair
		/// to detach it.
		/// </summary>
		Task<ApiResult<bool>> Facture_LinkFileAsync(int factureId, int appFileId);
		/// <summary>
		/// Detaches the file named by the same invoice id and file id pair used to link it.
		/// </summary>
		Task<ApiResult<bool>> Facture_UnlinkFileAsync(int factureId, int appFileId);
		/// <summary>
		/// Generation takes the whole edit model, not an id, so the model in memory is what is
		/// sent.
		/// </summary>
		Task<ApiResult<FactureGenerateResponse?>> Facture_GenerateAsync(BFactureToEdit facture);
		/// <summary>
		/// Submits by invoice id only and answers with a bool.
		/// </summary>
		Task<ApiResult<bool>> Facture_SubmitChorusAsync(int factureId);
		/// <summary>
		/// Returns the status as a nullable string rather than an enum.
		/// </summary>
		Task<ApiResult<string?>> Facture_UpdateChorusStatusAsync(int factureId);
		/// <summary>
		/// Like generation, the preview works from the edit model passed in.
		/// </summary>
		Task<ApiResult<FacturePrintPreviewResponse?>> Facture_PrintPreviewAsync(BFactureToEdit facture);
		/// <summary>
		/// Needs both the invoice id and its document number to locate the main PDF, returned as a
		/// file row.
		/// </summary>
		Task<ApiResult<ERPAppFileToList?>> Facture_GetMainPdfAsync(int factureId, string numeroDoc);
		#endregion

		#region Devis
		/// <summary>
		/// Searches quotes with a request object and a required token.
		/// </summary>
		Task<ApiResult<DevisSearchResponse?>> Devis_SearchAsync(DevisSearchRequest request, CancellationToken cancelToken);
		/// <summary>
		/// Returns the BDevisToEdit that the Edit, Generate and PrintPreview members accept.
		/// </summary>
		Task<ApiResult<BDevisToEdit?>> Devis_GetForEditAsync(int devisId);
		/// <summary>
		/// Saves a quote and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> Devis_EditAsync(BDevisToEdit devis);
		/// <summary>
		/// Non-nullable DeleteResult, as for invoices.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult>> Devis_DeleteAsync(int devisId);
		/// <summary>
		/// Sets the status from the StatutDevis enum together with the date it applies from.
		/// </summary>
		Task<ApiResult<bool>> Devis_SetStatutAsync(int devisId, DRADETO.ERP.Shared.Enums.StatutDevis statut, DateTime statutDate);
		/// <summary>
		/// Returns the ids of interventions tied to quotes, with the criteria in the request.
		/// </summary>
		Task<ApiResult<DevisGetInterventionsIdsResponse?>> Devis_GetInterventionsIds(DevisGetInterventionsIdsRequest request, CancellationToken cancelToken);
		// Devis generation
		Task<ApiResult<DevisGenerateResponse?>> Devis_GenerateAsync(BDevisToEdit devis);
		/// <summary>
		/// Both flags default to false, so a plain call asks for a normal preview with prices.
		/// </summary>
		Task<ApiResult<DevisPrintPreviewResponse?>> Devis_PrintPreviewAsync(BDevisToEdit devis, bool isDuplicata = false, bool sansPrix = false);
		/// <summary>
		/// Same id and document number pair as the invoice version.
		/// </summary>
		Task<ApiResult<ERPAppFileToList?>> Devis_GetMainPdfAsync(int devisId, string numeroDoc);
		#endregion

		#region CommandeFournisseur
		// Search
		Task<ApiResult<DevisCommandsSearchResponse?>> DevisCommands_SearchAsync(DevisCommandsSearchRequest request, CancellationToken cancelToken);
		#endregion

		#region Reglement
		/// <summary>
		/// Unlike most searches, the response type is not nullable.
		/// </summary>
		Task<ApiResult<ReglementSearchResponse>> Reglement_SearchAsync(ReglementSearchRequest request, CancellationToken cancelToken);
		/// <summary>
		/// The ToEdit payload here is not marked nullable either.
		/// </summary>
		Task<ApiResult<BReglementToEdit>> Reglement_GetForEditAsync(int reglementId);
		/// <summary>
		/// Saves a payment and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> Reglement_EditAsync(BReglementToEdit reglement);
		/// <summary>
		/// Non-nullable DeleteResult, as for invoices and quotes.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult>> Reglement_DeleteAsync(int reglementId);
		#endregion

		#region ExportCompta
		/// <summary>
		/// Searches accounting exports with a required token.
		/// </summary>
		Task<ApiResult<ExportComptaSearchResponse?>> ExportCompta_SearchAsync(ExportComptaSearchRequest request, CancellationToken cancelToken);
		/// <summary>
		/// Running an export returns a nullable int, the same shape as an Edit.
		/// </summary>
		Task<ApiResult<int?>> ExportCompta_ExportFacturesAsync(ExportComptaExportFacturesRequest request);
		/// <summary>
		/// An export is removed by its id, with a non-nullable DeleteResult.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult>> ExportCompta_DeleteAsync(int exportId);
		/// <summary>
		/// Lists the documents of one export by its id.
		/// </summary>
		Task<ApiResult<List<ExportComptaDocumentToList>?>> ExportCompta_GetDocumentsAsync(int exportId);
		#endregion

		#region CompanyRIB
		/// <summary>
		/// Searches by company id only, with no request object or token.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Service.CompanyRIBSearchResponse?>> Rib_SearchAsync(int companyId);
		/// <summary>
		/// Returns the BAppCompanyRIBToEdit that Rib_EditAsync accepts.
		/// </summary>
		Task<ApiResult<BAppCompanyRIBToEdit?>> Rib_GetForEditAsync(int id);
		/// <summary>
		/// Saves a RIB and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> Rib_EditAsync(BAppCompanyRIBToEdit rib);
		/// <summary>
		/// Removes a RIB with a nullable DeleteResult outcome.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> Rib_DeleteAsync(int id);
		/// <summary>
		/// Synchronous mapping from the framework's RIB rows to edit models; elements of the result
		/// may be null.
		/// </summary>
		List<BAppCompanyRIBToEdit?> TryMapRibsList(List<Fenvanex.Framework.Net.Core.Model.DTO.AppCompanyRIBToList> ribs);
		#endregion

		#region ERPFile

		/// <summary>
		/// Searches ERP files with a request object and a required token.
		/// </summary>
		Task<ApiResult<FileSearchResponse?>> ERPAppFile_Search(FileSearchRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Returns the BERPAppFileToEdit that the Add and Update members take.
		/// </summary>
		Task<ApiResult<BERPAppFileToEdit?>> ERPAppFile_GetForEdit(int appFileId);
		/// <summary>
		/// Adding needs the GUID of an uploaded temporary file; the link type and linked table id
		/// are both nullable, so a file can be added without a link.
		/// </summary>
		Task<ApiResult<int?>> ERPAppFile_AddAsync(BERPAppFileToEdit file, string tempFileGUID, DRADETO.ERP.Shared.Model.Enums.Enums.FileLinkType? fileLinkType, int? linkTableId);
		/// <summary>
		/// Update takes the same optional link pair but no temporary GUID.
		/// </summary>
		Task<ApiResult<int?>> ERPAppFile_UpdateAsync(BERPAppFileToEdit file, DRADETO.ERP.Shared.Model.Enums.Enums.FileLinkType? fileLinkType, int? linkTableId);
		#endregion

		#region AppFile (base)
		/// <summary>
		/// Returns the raw content as a nullable byte array inside ApiResult.
		/// </summary>
		Task<ApiResult<byte[]?>> AppFile_DownloadByIdAsync(int appFileId);
		/// <summary>
		/// Deletes a file by id with a nullable DeleteResult outcome.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> AppFile_DeleteAsync(int appFileId);
		#endregion

		#region CompanyFile
		/// <summary>
		/// Adding a company file also needs the temporary file GUID.
		/// </summary>
		Task<ApiResult<int?>> CompanyAppFile_AddAsync(BCompanyAppFileToEdit file, string tempFileGUID);
		#endregion

		#region Intervention
		/// <summary>
		/// Searches interventions with a required token.
		/// </summary>
		Task<ApiResult<InterventionSearchResponse?>> Interventions_Search(InterventionSearchRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Returns the BInterventionToEdit that the Edit, Print and Generate members accept.
		/// </summary>
		Task<ApiResult<BInterventionToEdit?>> Intervention_GetForEditAsync(int interventionId);
		/// <summary>
		/// Saves an intervention and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> Intervention_EditAsync(BInterventionToEdit intervention);
		/// <summary>
		/// Removes an intervention with a nullable DeleteResult outcome.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> Intervention_DeleteAsync(int interventionId);
		/// <summary>
		/// Printing takes the edit model and an explicit company id.
		/// </summary>
		Task<ApiResult<InterventionPrintResponse?>> Intervention_PrintAsync(BInterventionToEdit intervention, int companyId);
		/// <summary>
		/// Generation has the same inputs as printing.
		/// </summary>
		Task<ApiResult<InterventionGenerateResponse?>> Intervention_GenerateAsync(BInterventionToEdit intervention, int companyId);
		/// <summary>
		/// companyId and the token both default, so the intervention id alone is enough; the result
		/// is a nullable int.
		/// </summary>
		Task<ApiResult<int?>> Intervention_CreateFactureAsync(int interventionId, int? companyId = null, CancellationToken cancelToken = default);
		#endregion

		#region InterventionToPlan
		/// <summary>
		/// The response type carries the B prefix used elsewhere for editable models.
		/// </summary>
		Task<ApiResult<BInterventionToPlanSearchResponse?>> InterventionsToPlan_Search(InterventionToPlanSearchRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// The same BInterventionToPlan type is fetched here and sent back to
		/// InterventionToPlan_EditAsync.
		/// </summary>
		Task<ApiResult<BInterventionToPlan?>> InterventionToPlan_GetForEditAsync(int interventionId);
		/// <summary>
		/// Saves a planning entry and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> InterventionToPlan_EditAsync(BInterventionToPlan intervention);
		#endregion

		#region InterventionCloche
		/// <summary>
		/// siteId is required and interventionId may be null; the list is returned bare, not in
		/// ApiResult, and its items may be null.
		/// </summary>
		Task<List<BInterventionClocheToEdit?>> InterventionCloche_GetAllForEditAsync(int siteId, int? interventionId, CancellationToken cancelToken);
		/// <summary>
		/// Saves one bell entry at a time, although the load above returns them all.
		/// </summary>
		Task<ApiResult<int?>> InterventionCloche_EditAsync(BInterventionClocheToEdit interventionCloche);
		#endregion

		#region InterventionParatonnerre
		/// <summary>
		/// interventionId is nullable while paratonnerreId is required.
		/// </summary>
		Task<ApiResult<BInterventionParatonnerreToEdit?>> InterventionParatonnerre_GetForEditAsync(int? interventionId, int paratonnerreId);
		/// <summary>
		/// Saves one lightning rod entry and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> InterventionParatonnerre_EditAsync(BInterventionParatonnerreToEdit interventionParatonnerre);
		/// <summary>
		/// Printing adds an optional date and user id plus a required company id to the edit model.
		/// </summary>
		Task<ApiResult<InterventionParatonnerrePrintResponse?>> InterventionParatonnerre_PrintAsync(BInterventionParatonnerreToEdit interventionParatonnerre, DateOnly? dateIntervention, int? utilisateurId, int companyId);
		#endregion

		#region InterventionObservation
		/// <summary>
		/// Reads observations for a site by its id.
		/// </summary>
		Task<ApiResult<List<InterventionObservationToList>?>> InterventionsObservations_GetBySiteIdAsync(int siteId);
		#endregion

		#region PushNotification
		/// <summary>
		/// Returns a plain Task with no result; subscribing takes the whole subscription object.
		/// </summary>
		Task SubscribePushAsync(WebPushSubscriptionDto subscription);
		/// <summary>
		/// Unsubscribing needs only the endpoint string.
		/// </summary>
		Task UnsubscribePushAsync(string endpoint);
		#endregion

		#region Numbering (Compteur - Professional plan)
		/// <summary>
		/// Uses the framework's numbering search types, fully qualified.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Service.NumberingSearchResponse?>> Numbering_Search(Fenvanex.Framework.Net.Core.Model.Service.NumberingSearchRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Returns the BAppNumberingToEdit that Numbering_Edit accepts.
		/// </summary>
		Task<ApiResult<BAppNumberingToEdit?>> Numbering_GetForEdit(int numberingId);
		/// <summary>
		/// Saves a counter and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> Numbering_Edit(BAppNumberingToEdit numbering);
		#endregion

		#region PlanningObservation
		/// <summary>
		/// Searches planning observations with a required token.
		/// </summary>
		Task<ApiResult<PlanningObservationSearchResponse?>> PlanningObservations_Search(PlanningObservationSearchRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Returns the BPlanningObservationToEdit that the Edit member accepts.
		/// </summary>
		Task<ApiResult<BPlanningObservationToEdit?>> PlanningObservation_GetForEditAsync(int planningObservationId);
		/// <summary>
		/// Saves a planning observation and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> PlanningObservation_EditAsync(BPlanningObservationToEdit planningObservation);
		/// <summary>
		/// Removes a planning observation with a nullable DeleteResult outcome.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> PlanningObservation_DeleteAsync(int planningObservationId);
		#endregion

		#region Relance (Relances de factures)
		/// <summary>
		/// Returns every reminder of one invoice as edit models.
		/// </summary>
		Task<ApiResult<List<BRelanceToEdit>?>> Relance_SearchByFactureAsync(int factureId);
		/// <summary>
		/// A reminder is identified by the invoice id plus the reminder parameter set id.
		/// </summary>
		Task<ApiResult<BRelanceToEdit?>> Relance_GetForEditAsync(int factureId, int relanceParametresId);
		/// <summary>
		/// Saves one reminder and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> Relance_EditAsync(BRelanceToEdit relance);
		/// <summary>
		/// PDF generation works from a request object.
		/// </summary>
		Task<ApiResult<RelanceGenerateResponse?>> Relance_GeneratePdfAsync(RelanceGenerateRequest request);
		// RelanceParametres
		Task<ApiResult<List<BRelanceParametresToEdit>?>> RelanceParametres_GetAllAsync();
		/// <summary>
		/// Saves one parameter set and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> RelanceParametres_EditAsync(BRelanceParametresToEdit parametres);
		/// <summary>
		/// Removes a parameter set by its id with a nullable DeleteResult outcome.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> RelanceParametres_DeleteAsync(int relanceParametresId);
		#endregion

		#region CompanyReport
		/// <summary>
		/// Returns edit models directly from a search; the token is optional.
		/// </summary>
		Task<ApiResult<List<BAppCompanyReportToEdit>?>> CompanyReports_SearchAsync(Fenvanex.Framework.Net.Core.Model.Service.CompanyReportSearchRequest request, CancellationToken cancelToken = default);
		/// <summary>
		/// A report is keyed by company id and DocumentType, not by its own id.
		/// </summary>
		Task<ApiResult<BAppCompanyReportToEdit?>> CompanyReport_GetForEditAsync(int companyId, DRADETO.ERP.Shared.Enums.DocumentType reportType);
		/// <summary>
		/// Saving answers with a bool rather than an id.
		/// </summary>
		Task<ApiResult<bool>> CompanyReport_EditAsync(BAppCompanyReportToEdit report);
		/// <summary>
		/// Deletion uses the same company id and document type pair.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> CompanyReport_DeleteAsync(int companyId, DRADETO.ERP.Shared.Enums.DocumentType reportType);
		#endregion

		#region Security
		/// <summary>
		/// Get the user rights/permissions for a company
		/// </summary>
		Task<long?> Security_GetUserRightsAsync(int userId, int companyId);
		#endregion

		#region Site


		// Search
		Task<ApiResult<SiteSearchResponse?>> Sites_SearchAsync(SiteSearchRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Fetches sites for a set of ids held in the request.
		/// </summary>
		Task<ApiResult<SiteSearchByIdResponse?>> Sites_SearchByIdsAsync(SiteSearchByIdRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Fetches the sites of a client through its request object.
		/// </summary>
		Task<ApiResult<SiteSearchByClientIdResponse?>> Sites_SearchByClientIdAsync(SiteSearchByClientIdRequest searchRequest, CancellationToken cancelToken);
		// Edit (Get for edit/Edit single record)
		Task<ApiResult<BSiteToEdit?>> Site_GetForEditAsync(int siteId);
		/// <summary>
		/// Removes a site with a nullable DeleteResult outcome.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> Site_DeleteAsync(int siteId);
		/// <summary>
		/// Saves a site and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> Site_EditAsync(BSiteToEdit site);
		/// <summary>
		/// Finds sites near an existing site.
		/// </summary>
		Task<ApiResult<SiteGetNearbyFromSiteResponse?>> Sites_GetNearbyFromSiteAsync(SiteGetNearbyFromSiteRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Finds sites near given coordinates.
		/// </summary>
		Task<ApiResult<SiteGetNearbyFromCoordinatesResponse?>> Sites_GetNearbyFromCoordinatesAsync(SiteGetNearbyFromCoordinatesRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// CSV export of sites; the token is required.
		/// </summary>
		Task<ApiResult<SitesExportCsvResponse?>> Sites_ExportCsvAsync(SitesExportCsvRequest request, CancellationToken cancelToken);
		#endregion

		#region SiteObservation
		/// <summary>
		/// Lists the observations of one site.
		/// </summary>
		Task<ApiResult<List<SiteObservationToList>?>> SiteObservations_GetBySiteIdAsync(int siteId);
		/// <summary>
		/// Returns the BSiteObservationToEdit that SiteObservation_EditAsync accepts.
		/// </summary>
		Task<ApiResult<BSiteObservationToEdit?>> SiteObservation_GetForEditAsync(int id);
		/// <summary>
		/// Saves an observation and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> SiteObservation_EditAsync(BSiteObservationToEdit observation);
		/// <summary>
		/// Deletion answers with a nullable bool instead of a DeleteResult.
		/// </summary>
		Task<ApiResult<bool?>> SiteObservation_DeleteAsync(int id);

		#endregion

		#region Cadran
		/// <summary>
		/// Searches dials with a request object and a required token.
		/// </summary>
		Task<ApiResult<CadranSearchResponse?>> Cadrans_Search(CadranSearchRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Returns the BCadranToEdit that Cadran_EditAsync accepts.
		/// </summary>
		Task<ApiResult<BCadranToEdit?>> Cadran_GetForEditAsync(int cadranId);
		/// <summary>
		/// Saves a dial and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> Cadran_EditAsync(BCadranToEdit cadran);
		/// <summary>
		/// Removes a dial with a nullable DeleteResult outcome.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> Cadran_DeleteAsync(int cadranId);
		/// <summary>
		/// Moves one item in the direction given by MoveDirection, answering with bool?; bells and
		/// lightning rods use the same shape.
		/// </summary>
		Task<ApiResult<bool?>> Cadran_MoveAsync(int cadranId, DRADETO.ERP.Shared.Enums.MoveDirection moveDirection);
		#endregion

		#region Cloche
		// Search
		Task<ApiResult<ClocheSearchResponse?>> Cloches_Search(ClocheSearchRequest searchRequest, CancellationToken cancelToken);
		// Edit (Get/Edit)
		Task<ApiResult<BClocheToEdit?>> Cloche_GetForEditAsync(int clocheId);
		/// <summary>
		/// Saves a bell and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> Cloche_EditAsync(BClocheToEdit cloche);
		// Delete
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> Cloche_DeleteAsync(int clocheId);
		// Move
		Task<ApiResult<bool?>> Cloche_MoveAsync(int clocheId, DRADETO.ERP.Shared.Enums.MoveDirection moveDirection);
		// Print
		Task<ApiResult<ClochePrintResponse?>> Cloche_PrintAsync(BClocheToEdit cloche, int companyId);
		#endregion

		#region Paratonnerre
		/// <summary>
		/// Searches lightning rods with a required token.
		/// </summary>
		Task<ApiResult<ParatonnerreSearchResponse?>> Paratonnerres_Search(ParatonnerreSearchRequest searchRequest, CancellationToken cancelToken);
		// Edit (Get for edit/Edit single record)
		Task<ApiResult<BParatonnerreToEdit?>> Paratonnerre_GetForEditAsync(int paratonnerreId);
		/// <summary>
		/// Saves a lightning rod and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> Paratonnerre_EditAsync(BParatonnerreToEdit paratonnerre);
		/// <summary>
		/// Removes a lightning rod with a nullable DeleteResult outcome.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> Paratonnerre_DeleteAsync(int paratonnerreId);
		/// <summary>
		/// Same move shape as Cadran_MoveAsync and Cloche_MoveAsync.
		/// </summary>
		Task<ApiResult<bool?>> Paratonnerre_MoveAsync(int paratonnerreId, DRADETO.ERP.Shared.Enums.MoveDirection moveDirection);
		#endregion
		#region Stats
		/// <summary>
		/// Calcul les statistiques d'utilisation de l'application
		/// </summary>
		Task<ApiResult<StatSiteToList>> StatsSitesAsync(StatsSitesRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Calcul les statistiques d'utilisation de l'application
		/// </summary>
		Task<ApiResult<StatInterventionCompanyToList>> StatsInterventionsCompanyAsync(StatsInterventionsCompanyRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Calcul les statistiques d'utilisation de l'application
		/// </summary>
		Task<ApiResult<StatInterventionUserToList>> StatsInterventionsUserAsync(StatsInterventionsUserRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Report facturation statistics: count of SAV interventions by client
		/// </summary>
		Task<ApiResult<StatFacturationToList>> StatsFacturationAsync(StatsFacturationRequest searchRequest, CancellationToken cancelToken);

		#endregion

		#region StockManagement
		#region StockLocation
		/// <summary>
		/// Lists stock locations of a company as a nullable IEnumerable.
		/// </summary>
		Task<ApiResult<IEnumerable<StockLocationToList>?>> StockLocation_GetListAsync(int companyId);
		/// <summary>
		/// Returns the BStockLocationToEdit that StockLocation_EditAsync accepts.
		/// </summary>
		Task<ApiResult<BStockLocationToEdit?>> StockLocation_GetForEditAsync(int id);
		/// <summary>
		/// Saves a stock location and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> StockLocation_EditAsync(BStockLocationToEdit location);
		/// <summary>
		/// Removes a stock location with a nullable DeleteResult outcome.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> StockLocation_DeleteAsync(int id);
		#endregion
		#region StockMovement
		/// <summary>
		/// This search takes no CancellationToken.
		/// </summary>
		Task<ApiResult<StockMovementSearchResponse?>> StockMovement_SearchAsync(StockMovementSearchRequest request);
		/// <summary>
		/// Returns the BStockMovementToEdit that StockMovement_EditAsync accepts.
		/// </summary>
		Task<ApiResult<BStockMovementToEdit?>> StockMovement_GetForEditAsync(int id);
		/// <summary>
		/// Saves a movement and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> StockMovement_EditAsync(BStockMovementToEdit movement);
		/// <summary>
		/// Recording a receipt takes a request object and answers with a bool.
		/// </summary>
		Task<ApiResult<bool>> StockMovement_ReceiveAsync(StockMovementReceiptRequest request);
		/// <summary>
		/// Cancels a movement by its id, answering with a bool.
		/// </summary>
		Task<ApiResult<bool>> StockMovement_CancelAsync(int movementId);
		#endregion
		#region ArticleStock
		/// <summary>
		/// No token here either, like the stock movement search.
		/// </summary>
		Task<ApiResult<ArticleStockSearchResponse?>> ArticleStock_SearchAsync(ArticleStockSearchRequest request);
		#endregion
		#endregion
		#region Users
		/// <summary>
		/// Returns the framework's user search response from an ERP-specific request.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Service.UserSearchResponse?>> ErpUsers_Search(ErpUsersSearchRequest searchRequest, CancellationToken cancelToken);
		#region Manage user
		/// <summary>
		/// Get user for edit
		/// </summary>
		Task<ApiResult<BERPUserToEdit?>> User_GetForEdit(int userId);
		/// <summary>
		/// Edit user
		/// </summary>
		Task<ApiResult<int?>> User_Edit(BERPUserToEdit user);
		/// <summary>
		/// Delete user
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> User_Delete(int userId);
		/// <summary>
		/// Search users in LDAP
		/// </summary>
		Task<List<BUserLdap>> User_LdapSearchAsync(LdapUsersSearchRequest searchRequest, CancellationToken cancelToken);
		/// <summary>
		/// Update the password of the current user
		/// </summary>
		Task<bool> CurrentUser_UpdatePasswordAsync(string oldPassword, string newPassword, CancellationToken cancelToken);
		/// <summary>
		/// Reset the password of a user
		/// </summary>
		Task<bool> ResetPasswordForUser(int userId, string tempPassword, CancellationToken cancelToken);
		/// <summary>
		/// Get interventions des codes postaux
		/// </summary>
		Task<ApiResult<UserCodesPostauxInterventionsResponse?>> User_GetCodesPostauxInterventions(UserCodesPostauxInterventionsRequest request, CancellationToken cancelToken = default);
		#endregion
		#endregion

		#region UserGroup

		// Search
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Service.UserGroupSearchResponse?>> UserGroups_Search(Fenvanex.Framework.Net.Core.Model.Service.UserGroupSearchRequest searchRequest, CancellationToken cancelToken);
		// Edit (Get for edit/Edit single record)
		Task<ApiResult<BAppUserGroupToEdit?>> UserGroup_GetForEdit(int userGroupId);
		// Edit must return the result of type int? to the UI SideBar to show the error message if the error is not a validation error/message
		Task<ApiResult<int?>> UserGroup_Edit(BAppUserGroupToEdit userGroup);
		/// <summary>
		/// Delete AppUserGroup
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> UserGroup_Delete(int userGroupId);

		#endregion
		#region VAT
		/// <summary>
		/// The token is optional.
		/// </summary>
		Task<ApiResult<VatSearchResponse?>> Vat_SearchAsync(VatSearchRequest request, CancellationToken cancelToken = default);
		/// <summary>
		/// Returns the BVatToEdit that Vat_EditAsync accepts.
		/// </summary>
		Task<ApiResult<BVatToEdit?>> Vat_GetForEditAsync(int vatId);
		/// <summary>
		/// Saves a VAT rate and returns a nullable int.
		/// </summary>
		Task<ApiResult<int?>> Vat_EditAsync(BVatToEdit vat);
		/// <summary>
		/// Removes a VAT rate with a nullable DeleteResult outcome.
		/// </summary>
		Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult?>> Vat_DeleteAsync(int vatId);
		#endregion
	}
}
