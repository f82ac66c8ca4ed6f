/*
 * Typed client calls, one per ERP API route. Each call names an ERPRoutes controller and action
 * and passes a label built from nameof, often followed by the id. Bodies go through
 * PostRouteAsync, while query arguments go through GetRouteAsync or PostQueryRouteAsync as a
 * dictionary keyed by each parameter's nameof. Editable B* models are adapted to shared DTOs
 * before sending, and DTO replies are turned back into B* models by MapResult, so the pairs in
 * ERPMappingProfile apply in both directions. A few calls unwrap the reply into a plain list or
 * pick one member of it. The Fichiers region downloads bytes over _http, writes them to the temp
 * folder and opens them with the system shell.
 */
using System.Diagnostics;
using System.Net.Http.Json;
using DRADETO.ERP.Shared;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using Mapster;
using static DRADETO.ERP.Shared.Enums;
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Shared.Services
{
    /// <summary>
    /// Appels des routes de l'API de l'ERP (ERPRoutes de 002) : la requête part sur la route, un
    /// échec est journalisé, l'ApiResult est rendu ; les modèles éditables B* passent par Mapster.
    /// </summary>
    public partial class ERPService
    {
        /// <summary>
        /// BAdresseToEdit adds no members to AdresseToEdit, but it is still adapted to the base
        /// type so that the posted object is exactly the shared DTO.
        /// </summary>
        public async Task<ApiResult<int?>> Adresse_EditAsync(BAdresseToEdit adresse)
            => await PostRouteAsync<int?>(ERPRoutes.AdresseController, ERPRoutes.Adresse_Edit, adresse.Adapt<AdresseToEdit>(), nameof(Adresse_EditAsync));

        /// <summary>
        /// Goes to the article controller. No explicit pair exists for this type in
        /// ERPMappingProfile, so Adapt copies members by name.
        /// </summary>
        public async Task<ApiResult<int?>> ArticleCompteProduit_EditAsync(BArticleCompteProduitToEdit item)
            => await PostRouteAsync<int?>(ERPRoutes.ArticleController, ERPRoutes.ArticleCompteProduit_Edit, item.Adapt<ArticleCompteProduitToEdit>(), nameof(ArticleCompteProduit_EditAsync));

        /// <summary>
        /// Adapt copies the editable family into ArticleFamilyToEdit by name convention before the
        /// POST body is serialised.
        /// </summary>
        public async Task<ApiResult<int?>> ArticleFamily_EditAsync(BArticleFamilyToEdit family)
            => await PostRouteAsync<int?>(ERPRoutes.ArticleController, ERPRoutes.ArticleFamily_Edit, family.Adapt<ArticleFamilyToEdit>(), nameof(ArticleFamily_EditAsync));

        /// <summary>
        /// The query key is nameof(id), so it is literally "id", and renaming the parameter would
        /// change the key sent. With id 7, the label is "ArticleFamily_GetForEditAsync (id=7)".
        /// </summary>
        public async Task<ApiResult<BArticleFamilyToEdit?>> ArticleFamily_GetForEditAsync(int id)
            => MapResult<ArticleFamilyToEdit, BArticleFamilyToEdit?>(await GetRouteAsync<ArticleFamilyToEdit>(ERPRoutes.ArticleController, ERPRoutes.ArticleFamily_GetForEdit, new Dictionary<string, object> { [nameof(id)] = id }, $"{nameof(ArticleFamily_GetForEditAsync)} (id={id})"));

        /// <summary>
        /// companyId may be null and is still placed in the dictionary as a null value. The
        /// interpolated label then reads "(id=)", because a null int? formats as an empty string.
        /// </summary>
        public async Task<ApiResult<IEnumerable<ArticleFamilyToList>?>> ArticleFamily_SearchAsync(int? companyId)
            => await GetRouteAsync<IEnumerable<ArticleFamilyToList>?>(ERPRoutes.ArticleController, ERPRoutes.ArticleFamily_Search, new Dictionary<string, object> { [nameof(companyId)] = companyId }, $"{nameof(ArticleFamily_SearchAsync)} (id={companyId})");

        /// <summary>
        /// Takes no cancellation token, so a caller cannot abandon this stock search once it has
        /// started.
        /// </summary>
        public async Task<ApiResult<ArticleStockSearchResponse?>> ArticleStock_SearchAsync(ArticleStockSearchRequest request)
            => await PostRouteAsync<ArticleStockSearchResponse?>(ERPRoutes.StockController, ERPRoutes.ArticleStock_Search, request, nameof(ArticleStock_SearchAsync));

        /// <summary>
        /// The article is adapted to the shared DTO, which becomes the request body; the reply is
        /// typed as int?.
        /// </summary>
        public async Task<ApiResult<int?>> Article_EditAsync(BArticleToEdit article)
            => await PostRouteAsync<int?>(ERPRoutes.ArticleController, ERPRoutes.Article_Edit, article.Adapt<ArticleToEdit>(), nameof(Article_EditAsync));

        /// <summary>
        /// The key is "articleId", taken from the parameter name. The DTO reply passes through
        /// MapResult to become a BArticleToEdit.
        /// </summary>
        public async Task<ApiResult<BArticleToEdit?>> Article_GetForEditAsync(int articleId)
            => MapResult<ArticleToEdit, BArticleToEdit?>(await GetRouteAsync<ArticleToEdit>(ERPRoutes.ArticleController, ERPRoutes.Article_GetForEdit, new Dictionary<string, object> { [nameof(articleId)] = articleId }, $"{nameof(Article_GetForEditAsync)} (id={articleId})"));

        /// <summary>
        /// The token defaults to none, so callers may omit it; when one is supplied, it is passed
        /// through to the POST.
        /// </summary>
        public async Task<ApiResult<ArticleSearchResponse?>> Article_SearchAsync(ArticleSearchRequest request, CancellationToken cancelToken = default)
            => await PostRouteAsync<ArticleSearchResponse?>(ERPRoutes.ArticleController, ERPRoutes.Article_Search, request, nameof(Article_SearchAsync), cancelToken);

        /// <summary>
        /// The search request object is posted unchanged; no mapping is applied in either
        /// direction.
        /// </summary>
        public async Task<ApiResult<ArticlesFileSearchResponse?>> ArticlesAppFile_SearchAsync(ArticlesFileSearchRequest searchRequest, CancellationToken cancelToken = default)
            => await PostRouteAsync<ArticlesFileSearchResponse?>(ERPRoutes.ArticleController, ERPRoutes.ArticlesAppFile_Search, searchRequest, nameof(ArticlesAppFile_SearchAsync), cancelToken);

        /// <summary>
        /// Unlike Article_SearchAsync, the token here has no default and must always be supplied.
        /// </summary>
        public async Task<ApiResult<ArticlesExportCsvResponse?>> Articles_ExportCsvAsync(ArticlesExportCsvRequest request, CancellationToken cancelToken)
            => await PostRouteAsync<ArticlesExportCsvResponse?>(ERPRoutes.ArticleController, ERPRoutes.Articles_ExportCsv, request, nameof(Articles_ExportCsvAsync), cancelToken);

        /// <summary>
        /// Cadrans are edited through the site controller; the B* form is adapted by name
        /// convention.
        /// </summary>
        public async Task<ApiResult<int?>> Cadran_EditAsync(BCadranToEdit cadran)
            => await PostRouteAsync<int?>(ERPRoutes.SiteController, ERPRoutes.Cadran_Edit, cadran.Adapt<CadranToEdit>(), nameof(Cadran_EditAsync));

        /// <summary>
        /// Reads a CadranToEdit under the key "cadranId" and maps it to the editable form.
        /// </summary>
        public async Task<ApiResult<BCadranToEdit?>> Cadran_GetForEditAsync(int cadranId)
            => MapResult<CadranToEdit, BCadranToEdit?>(await GetRouteAsync<CadranToEdit>(ERPRoutes.SiteController, ERPRoutes.Cadran_GetForEdit, new Dictionary<string, object> { [nameof(cadranId)] = cadranId }, $"{nameof(Cadran_GetForEditAsync)} (id={cadranId})"));

        /// <summary>
        /// No Async suffix, so the label passed is just "Cadrans_Search".
        /// </summary>
        public async Task<ApiResult<CadranSearchResponse?>> Cadrans_Search(CadranSearchRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<CadranSearchResponse?>(ERPRoutes.SiteController, ERPRoutes.Cadrans_Search, searchRequest, nameof(Cadrans_Search), cancelToken);

        /// <summary>
        /// Passing null for the dictionary sends no query arguments; the reply is a plain list of
        /// strings from the client controller.
        /// </summary>
        public async Task<ApiResult<List<string>?>> Civilites_GetList()
            => await GetRouteAsync<List<string>?>(ERPRoutes.ClientController, ERPRoutes.Civilites_GetList, null, nameof(Civilites_GetList));

        /// <summary>
        /// ERPMappingProfile ignores Id only on the ClientContactToEdit to BClientContactToEdit
        /// pair. This opposite direction has no declared pair, so it copies members by name.
        /// </summary>
        public async Task<ApiResult<int?>> ClientContact_EditAsync(BClientContactToEdit clientContact)
            => await PostRouteAsync<int?>(ERPRoutes.ContactController, ERPRoutes.ClientContact_Edit, clientContact.Adapt<ClientContactToEdit>(), nameof(ClientContact_EditAsync));

        /// <summary>
        /// Two keys, clientId and contactId, are sent, and the label is the bare method name
        /// without an id. Because the declared pair ignores Id, the returned B* keeps its own
        /// default Id.
        /// </summary>
        public async Task<ApiResult<BClientContactToEdit?>> ClientContact_GetForEditAsync(int clientId, int contactId)
            => MapResult<ClientContactToEdit, BClientContactToEdit?>(await GetRouteAsync<ClientContactToEdit>(ERPRoutes.ContactController, ERPRoutes.ClientContact_GetForEdit, new Dictionary<string, object> { [nameof(clientId)] = clientId, [nameof(contactId)] = contactId }, nameof(ClientContact_GetForEditAsync)));

        /// <summary>
        /// The request is posted to the contact controller, not the client controller.
        /// </summary>
        public async Task<ApiResult<ClientContactSearchResponse?>> ClientContacts_Search(ClientContactSearchRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<ClientContactSearchResponse?>(ERPRoutes.ContactController, ERPRoutes.ClientContacts_Search, searchRequest, nameof(ClientContacts_Search), cancelToken);

        /// <summary>
        /// List items stay as ClientTypeToList; there is no B* conversion, unlike
        /// ClientTypes_GetAllForEdit.
        /// </summary>
        public async Task<ApiResult<List<ClientTypeToList>?>> ClientTypes_GetList()
            => await GetRouteAsync<List<ClientTypeToList>?>(ERPRoutes.ClientController, ERPRoutes.ClientTypes_GetList, null, nameof(ClientTypes_GetList));

        /// <summary>
        /// clientId is nullable and is sent as a null value when absent. The code to check is
        /// passed under the key "codeClient", and the reply is a nullable bool.
        /// </summary>
        public async Task<ApiResult<bool?>> Client_CheckCodeClientExists(int? clientId, string codeClient)
            => await GetRouteAsync<bool?>(ERPRoutes.ClientController, ERPRoutes.Client_CheckCodeClientExists, new Dictionary<string, object> { [nameof(clientId)] = clientId, [nameof(codeClient)] = codeClient }, nameof(Client_CheckCodeClientExists));

        /// <summary>
        /// Same shape as the client-code check, but the value is sent under the key "codeCompta".
        /// </summary>
        public async Task<ApiResult<bool?>> Client_CheckCodeComptaExists(int? clientId, string codeCompta)
            => await GetRouteAsync<bool?>(ERPRoutes.ClientController, ERPRoutes.Client_CheckCodeComptaExists, new Dictionary<string, object> { [nameof(clientId)] = clientId, [nameof(codeCompta)] = codeCompta }, nameof(Client_CheckCodeComptaExists));

        /// <summary>
        /// The SIRET value goes under the key "siret"; clientId travels beside it, null included.
        /// </summary>
        public async Task<ApiResult<bool?>> Client_CheckSiretExists(int? clientId, string siret)
            => await GetRouteAsync<bool?>(ERPRoutes.ClientController, ERPRoutes.Client_CheckSiretExists, new Dictionary<string, object> { [nameof(clientId)] = clientId, [nameof(siret)] = siret }, nameof(Client_CheckSiretExists));

        /// <summary>
        /// IsPro and IsParticulier are ignored only when reading into BClientToEdit. This direction
        /// uses name convention.
        /// </summary>
        public async Task<ApiResult<int?>> Client_EditAsync(BClientToEdit client)
            => await PostRouteAsync<int?>(ERPRoutes.ClientController, ERPRoutes.Client_Edit, client.Adapt<ClientToEdit>(), nameof(Client_EditAsync));

        /// <summary>
        /// IsPro and IsParticulier are skipped by the declared pair, so they are not filled from
        /// server data and keep whatever the B* type gives them.
        /// </summary>
        public async Task<ApiResult<BClientToEdit?>> Client_GetForEditAsync(int clientId)
            => MapResult<ClientToEdit, BClientToEdit?>(await GetRouteAsync<ClientToEdit>(ERPRoutes.ClientController, ERPRoutes.Client_GetForEdit, new Dictionary<string, object> { [nameof(clientId)] = clientId }, $"{nameof(Client_GetForEditAsync)} (id={clientId})"));

        /// <summary>
        /// The search request goes to Clients_Search as the body, and the token is forwarded to the
        /// POST.
        /// </summary>
        public async Task<ApiResult<ClientSearchResponse?>> Clients_SearchAsync(ClientSearchRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<ClientSearchResponse?>(ERPRoutes.ClientController, ERPRoutes.Clients_Search, searchRequest, nameof(Clients_SearchAsync), cancelToken);

        /// <summary>
        /// Searches by a set of ids carried in the request body, not in the query string.
        /// </summary>
        public async Task<ApiResult<ClientSearchByIdResponse?>> Clients_SearchByIdsAsync(ClientSearchByIdRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<ClientSearchByIdResponse?>(ERPRoutes.ClientController, ERPRoutes.Clients_SearchByIds, searchRequest, nameof(Clients_SearchByIdsAsync), cancelToken);

        /// <summary>
        /// Bells (cloches) are edited through the site controller; the editable form is adapted to
        /// ClocheToEdit first.
        /// </summary>
        public async Task<ApiResult<int?>> Cloche_EditAsync(BClocheToEdit cloche)
            => await PostRouteAsync<int?>(ERPRoutes.SiteController, ERPRoutes.Cloche_Edit, cloche.Adapt<ClocheToEdit>(), nameof(Cloche_EditAsync));

        /// <summary>
        /// The key is "clocheId"; the DTO reply is mapped to BClocheToEdit by convention.
        /// </summary>
        public async Task<ApiResult<BClocheToEdit?>> Cloche_GetForEditAsync(int clocheId)
            => MapResult<ClocheToEdit, BClocheToEdit?>(await GetRouteAsync<ClocheToEdit>(ERPRoutes.SiteController, ERPRoutes.Cloche_GetForEdit, new Dictionary<string, object> { [nameof(clocheId)] = clocheId }, $"{nameof(Cloche_GetForEditAsync)} (id={clocheId})"));

        /// <summary>
        /// The bell search posts its request object as is and returns the response without mapping.
        /// </summary>
        public async Task<ApiResult<ClocheSearchResponse?>> Cloches_Search(ClocheSearchRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<ClocheSearchResponse?>(ERPRoutes.SiteController, ERPRoutes.Cloches_Search, searchRequest, nameof(Cloches_Search), cancelToken);

        /// <summary>
        /// Reads through the company controller with keys companyId and appFileId, while
        /// CompanyAppFile_AddAsync posts to the file controller.
        /// </summary>
        public async Task<ApiResult<BCompanyAppFileToEdit?>> CompanyAppFile_GetForEditAsync(int companyId, int appFileId)
            => MapResult<CompanyAppFileToEdit, BCompanyAppFileToEdit?>(await GetRouteAsync<CompanyAppFileToEdit>(ERPRoutes.CompanyController, ERPRoutes.CompanyAppFile_GetForEdit, new Dictionary<string, object> { [nameof(companyId)] = companyId, [nameof(appFileId)] = appFileId }, nameof(CompanyAppFile_GetForEditAsync)));

        /// <summary>
        /// The token defaults to none here, unlike most of the site and contact searches.
        /// </summary>
        public async Task<ApiResult<CompanyFileSearchResponse?>> CompanyAppFile_SearchAsync(CompanyFileSearchRequest searchRequest, CancellationToken cancelToken = default)
            => await PostRouteAsync<CompanyFileSearchResponse?>(ERPRoutes.CompanyController, ERPRoutes.CompanyAppFile_Search, searchRequest, nameof(CompanyAppFile_SearchAsync), cancelToken);

        /// <summary>
        /// The DTO is posted as given, with no B* model involved, and the reply is a non-nullable
        /// bool.
        /// </summary>
        public async Task<ApiResult<bool>> CompanyChorusSettings_EditAsync(CompanyChorusSettingsToEdit settings)
            => await PostRouteAsync<bool>(ERPRoutes.CompanyController, ERPRoutes.CompanyChorusSettings_Edit, settings, nameof(CompanyChorusSettings_EditAsync));

        /// <summary>
        /// Returns the shared DTO itself; no MapResult step is applied.
        /// </summary>
        public async Task<ApiResult<CompanyChorusSettingsToEdit?>> CompanyChorusSettings_GetAsync(int companyId)
            => await GetRouteAsync<CompanyChorusSettingsToEdit?>(ERPRoutes.CompanyController, ERPRoutes.CompanyChorusSettings_Get, new Dictionary<string, object> { [nameof(companyId)] = companyId }, $"{nameof(CompanyChorusSettings_GetAsync)} (id={companyId})");

        /// <summary>
        /// Like the Chorus settings, the FacturX settings are sent without any Mapster conversion.
        /// </summary>
        public async Task<ApiResult<bool>> CompanyFacturXSettings_EditAsync(CompanyFacturXSettingsToEdit settings)
            => await PostRouteAsync<bool>(ERPRoutes.CompanyController, ERPRoutes.CompanyFacturXSettings_Edit, settings, nameof(CompanyFacturXSettings_EditAsync));

        /// <summary>
        /// Reads the FacturX settings for companyId; the label includes that id.
        /// </summary>
        public async Task<ApiResult<CompanyFacturXSettingsToEdit?>> CompanyFacturXSettings_GetAsync(int companyId)
            => await GetRouteAsync<CompanyFacturXSettingsToEdit?>(ERPRoutes.CompanyController, ERPRoutes.CompanyFacturXSettings_Get, new Dictionary<string, object> { [nameof(companyId)] = companyId }, $"{nameof(CompanyFacturXSettings_GetAsync)} (id={companyId})");

        /// <summary>
        /// Unlike the Chorus and FacturX settings, this one takes an editable B* model and adapts
        /// it before posting.
        /// </summary>
        public async Task<ApiResult<bool>> CompanyFacturationSettings_EditAsync(BCompanyFacturationSettingsToEdit settings)
            => await PostRouteAsync<bool>(ERPRoutes.CompanyController, ERPRoutes.CompanyFacturationSettings_Edit, settings.Adapt<CompanyFacturationSettingsToEdit>(), nameof(CompanyFacturationSettings_EditAsync));

        /// <summary>
        /// The settings DTO is converted to BCompanyFacturationSettingsToEdit through MapResult.
        /// </summary>
        public async Task<ApiResult<BCompanyFacturationSettingsToEdit?>> CompanyFacturationSettings_GetAsync(int companyId)
            => MapResult<CompanyFacturationSettingsToEdit, BCompanyFacturationSettingsToEdit?>(await GetRouteAsync<CompanyFacturationSettingsToEdit>(ERPRoutes.CompanyController, ERPRoutes.CompanyFacturationSettings_Get, new Dictionary<string, object> { [nameof(companyId)] = companyId }, $"{nameof(CompanyFacturationSettings_GetAsync)} (id={companyId})"));

        /// <summary>
        /// IsAutre is ignored only when reading a contact into its B* form; here every matching
        /// member is copied by name.
        /// </summary>
        public async Task<ApiResult<int?>> Contact_EditAsync(BContactToEdit contact)
            => await PostRouteAsync<int?>(ERPRoutes.ContactController, ERPRoutes.Contact_Edit, contact.Adapt<ContactToEdit>(), nameof(Contact_EditAsync));

        /// <summary>
        /// After mapping, IsAutre has not been set from the reply, because the declared pair
        /// ignores it.
        /// </summary>
        public async Task<ApiResult<BContactToEdit?>> Contact_GetForEditAsync(int contactId)
            => MapResult<ContactToEdit, BContactToEdit?>(await GetRouteAsync<ContactToEdit>(ERPRoutes.ContactController, ERPRoutes.Contact_GetForEdit, new Dictionary<string, object> { [nameof(contactId)] = contactId }, $"{nameof(Contact_GetForEditAsync)} (id={contactId})"));

        /// <summary>
        /// Posts to the contact controller's Contacts_Search route.
        /// </summary>
        public async Task<ApiResult<ContactSearchResponse?>> Contacts_Search(ContactSearchRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<ContactSearchResponse?>(ERPRoutes.ContactController, ERPRoutes.Contacts_Search, searchRequest, nameof(Contacts_Search), cancelToken);

        /// <summary>
        /// The contract is adapted to ContratToEdit and sent to the contract controller.
        /// </summary>
        public async Task<ApiResult<int?>> Contrat_EditAsync(BContratToEdit contrat)
            => await PostRouteAsync<int?>(ERPRoutes.ContratController, ERPRoutes.Contrat_Edit, contrat.Adapt<ContratToEdit>(), nameof(Contrat_EditAsync));

        /// <summary>
        /// The key "contratId" comes from nameof, so it follows the parameter's name.
        /// </summary>
        public async Task<ApiResult<BContratToEdit?>> Contrat_GetForEditAsync(int contratId)
            => MapResult<ContratToEdit, BContratToEdit?>(await GetRouteAsync<ContratToEdit>(ERPRoutes.ContratController, ERPRoutes.Contrat_GetForEdit, new Dictionary<string, object> { [nameof(contratId)] = contratId }, $"{nameof(Contrat_GetForEditAsync)} (id={contratId})"));

        /// <summary>
        /// The request and token are forwarded; the response type is returned unmapped.
        /// </summary>
        public async Task<ApiResult<ContratSearchResponse?>> Contrats_Search(ContratSearchRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<ContratSearchResponse?>(ERPRoutes.ContratController, ERPRoutes.Contrats_Search, searchRequest, nameof(Contrats_Search), cancelToken);

        /// <summary>
        /// Department configurations go through the address controller. HexColorModified is ignored
        /// only when reading, not here.
        /// </summary>
        public async Task<ApiResult<int?>> DepartementConfiguration_EditAsync(BDepartementConfigurationToEdit departementConfiguration)
            => await PostRouteAsync<int?>(ERPRoutes.AdresseController, ERPRoutes.DepartementConfiguration_Edit, departementConfiguration.Adapt<DepartementConfigurationToEdit>(), nameof(DepartementConfiguration_EditAsync));

        /// <summary>
        /// The declared pair skips HexColorModified, so it is not filled from the reply.
        /// </summary>
        public async Task<ApiResult<BDepartementConfigurationToEdit?>> DepartementConfiguration_GetForEditAsync(int departementConfigurationId)
            => MapResult<DepartementConfigurationToEdit, BDepartementConfigurationToEdit?>(await GetRouteAsync<DepartementConfigurationToEdit>(ERPRoutes.AdresseController, ERPRoutes.DepartementConfiguration_GetForEdit, new Dictionary<string, object> { [nameof(departementConfigurationId)] = departementConfigurationId }, $"{nameof(DepartementConfiguration_GetForEditAsync)} (id={departementConfigurationId})"));

        /// <summary>
        /// Returns list-form rows for one company, with no conversion to B* models.
        /// </summary>
        public async Task<ApiResult<List<DepartementConfigurationToList>?>> DepartementConfigurations_GetAll(int companyId, CancellationToken cancelToken)
            => await GetRouteAsync<List<DepartementConfigurationToList>?>(ERPRoutes.AdresseController, ERPRoutes.DepartementConfigurations_GetAll, new Dictionary<string, object> { [nameof(companyId)] = companyId }, $"{nameof(DepartementConfigurations_GetAll)} (id={companyId})", cancelToken);

        /// <summary>
        /// MapResult maps the whole list, and Mapster applies the DepartementConfiguration pair to
        /// each element, so every row skips HexColorModified.
        /// </summary>
        public async Task<ApiResult<List<BDepartementConfigurationToEdit>?>> DepartementConfigurations_GetAllToEdit(int companyId, CancellationToken cancelToken)
            => MapResult<List<DepartementConfigurationToEdit>, List<BDepartementConfigurationToEdit>?>(await GetRouteAsync<List<DepartementConfigurationToEdit>>(ERPRoutes.AdresseController, ERPRoutes.DepartementConfigurations_GetAllToEdit, new Dictionary<string, object> { [nameof(companyId)] = companyId }, $"{nameof(DepartementConfigurations_GetAllToEdit)} (id={companyId})", cancelToken));

        /// <summary>
        /// Searches quote commands through the devis controller, passing the token along.
        /// </summary>
        public async Task<ApiResult<DevisCommandsSearchResponse?>> DevisCommands_SearchAsync(DevisCommandsSearchRequest request, CancellationToken cancelToken)
            => await PostRouteAsync<DevisCommandsSearchResponse?>(ERPRoutes.DevisController, ERPRoutes.DevisCommands_Search, request, nameof(DevisCommands_SearchAsync), cancelToken);

        /// <summary>
        /// The quote is adapted by name convention. The ignores declared for the opposite pair do
        /// not affect what is posted.
        /// </summary>
        public async Task<ApiResult<int?>> Devis_EditAsync(BDevisToEdit devis)
            => await PostRouteAsync<int?>(ERPRoutes.DevisController, ERPRoutes.Devis_Edit, devis.Adapt<DevisToEdit>(), nameof(Devis_EditAsync));

        /// <summary>
        /// The declared pair skips the three Selected* members and the six option and non-option
        /// totals, so these are not filled from the reply.
        /// </summary>
        public async Task<ApiResult<BDevisToEdit?>> Devis_GetForEditAsync(int devisId)
            => MapResult<DevisToEdit, BDevisToEdit?>(await GetRouteAsync<DevisToEdit>(ERPRoutes.DevisController, ERPRoutes.Devis_GetForEdit, new Dictionary<string, object> { [nameof(devisId)] = devisId }, $"{nameof(Devis_GetForEditAsync)} (id={devisId})"));

        /// <summary>
        /// The request carries the quotes to look up. It is posted as the body, not as query keys.
        /// </summary>
        public async Task<ApiResult<DevisGetInterventionsIdsResponse?>> Devis_GetInterventionsIds(DevisGetInterventionsIdsRequest request, CancellationToken cancelToken)
            => await PostRouteAsync<DevisGetInterventionsIdsResponse?>(ERPRoutes.DevisController, ERPRoutes.Devis_GetInterventionsIds, request, nameof(Devis_GetInterventionsIds), cancelToken);

        /// <summary>
        /// The action called is Devis_GetOriginalPdf, with devisId and numeroDoc as keys. The reply
        /// is a file list item, not the file's bytes.
        /// </summary>
        public async Task<ApiResult<ERPAppFileToList?>> Devis_GetMainPdfAsync(int devisId, string numeroDoc)
            => await GetRouteAsync<ERPAppFileToList?>(ERPRoutes.DevisController, ERPRoutes.Devis_GetOriginalPdf, new Dictionary<string, object> { [nameof(devisId)] = devisId, [nameof(numeroDoc)] = numeroDoc }, nameof(Devis_GetMainPdfAsync));

        /// <summary>
        /// The quote search request goes to Devis_Search; the token is forwarded.
        /// </summary>
        public async Task<ApiResult<DevisSearchResponse?>> Devis_SearchAsync(DevisSearchRequest request, CancellationToken cancelToken)
            => await PostRouteAsync<DevisSearchResponse?>(ERPRoutes.DevisController, ERPRoutes.Devis_Search, request, nameof(Devis_SearchAsync), cancelToken);

        /// <summary>
        /// Reads through the file controller's ERPFile_GetForEdit action; the key is "appFileId".
        /// </summary>
        public async Task<ApiResult<BERPAppFileToEdit?>> ERPAppFile_GetForEdit(int appFileId)
            => MapResult<ERPAppFileToEdit, BERPAppFileToEdit?>(await GetRouteAsync<ERPAppFileToEdit>(ERPRoutes.FileController, ERPRoutes.ERPFile_GetForEdit, new Dictionary<string, object> { [nameof(appFileId)] = appFileId }, $"{nameof(ERPAppFile_GetForEdit)} (id={appFileId})"));

        /// <summary>
        /// Posts a FileSearchRequest to ERPFile_Search; the response comes back unmapped.
        /// </summary>
        public async Task<ApiResult<FileSearchResponse?>> ERPAppFile_Search(FileSearchRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<FileSearchResponse?>(ERPRoutes.FileController, ERPRoutes.ERPFile_Search, searchRequest, nameof(ERPAppFile_Search), cancelToken);

        /// <summary>
        /// The response type is written with the framework's full namespace so that this
        /// UserSearchResponse is the one used. The route is the settings controller's
        /// ERPUser_Search.
        /// </summary>
        public async Task<ApiResult<Fenvanex.Framework.Net.Core.Model.Service.UserSearchResponse?>> ErpUsers_Search(ErpUsersSearchRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<Fenvanex.Framework.Net.Core.Model.Service.UserSearchResponse?>(ERPRoutes.SettingsController, ERPRoutes.ERPUser_Search, searchRequest, nameof(ErpUsers_Search), cancelToken);

        /// <summary>
        /// Posts the export request without a token, and reads the reply as int?.
        /// </summary>
        public async Task<ApiResult<int?>> ExportCompta_ExportFacturesAsync(ExportComptaExportFacturesRequest request)
            => await PostRouteAsync<int?>(ERPRoutes.ExportComptaController, ERPRoutes.ExportCompta_ExportFactures, request, nameof(ExportCompta_ExportFacturesAsync));

        /// <summary>
        /// The key is "exportId", and the label includes it.
        /// </summary>
        public async Task<ApiResult<List<ExportComptaDocumentToList>?>> ExportCompta_GetDocumentsAsync(int exportId)
            => await GetRouteAsync<List<ExportComptaDocumentToList>?>(ERPRoutes.ExportComptaController, ERPRoutes.ExportCompta_GetDocuments, new Dictionary<string, object> { [nameof(exportId)] = exportId }, $"{nameof(ExportCompta_GetDocumentsAsync)} (id={exportId})");

        /// <summary>
        /// Searches accounting exports; both the request and the token are passed through.
        /// </summary>
        public async Task<ApiResult<ExportComptaSearchResponse?>> ExportCompta_SearchAsync(ExportComptaSearchRequest request, CancellationToken cancelToken)
            => await PostRouteAsync<ExportComptaSearchResponse?>(ERPRoutes.ExportComptaController, ERPRoutes.ExportCompta_Search, request, nameof(ExportCompta_SearchAsync), cancelToken);

        /// <summary>
        /// The declared BFactureToEdit to FactureToEdit pair ignores EbpId, DealId and
        /// ChorusDateIntegration, so the posted DTO carries those members at their defaults.
        /// </summary>
        public async Task<ApiResult<int?>> Facture_EditAsync(BFactureToEdit facture)
            => await PostRouteAsync<int?>(ERPRoutes.FactureController, ERPRoutes.Facture_Edit, facture.Adapt<FactureToEdit>(), nameof(Facture_EditAsync));

        /// <summary>
        /// SelectedClient, SelectedContract and SelectedSite are skipped by the reading pair, so
        /// they are not filled from the reply.
        /// </summary>
        public async Task<ApiResult<BFactureToEdit?>> Facture_GetForEditAsync(int factureId)
            => MapResult<FactureToEdit, BFactureToEdit?>(await GetRouteAsync<FactureToEdit>(ERPRoutes.FactureController, ERPRoutes.Facture_GetForEdit, new Dictionary<string, object> { [nameof(factureId)] = factureId }, $"{nameof(Facture_GetForEditAsync)} (id={factureId})"));

        /// <summary>
        /// Calls Facture_GetOriginalPdf with factureId and numeroDoc, and returns file metadata
        /// rather than bytes.
        /// </summary>
        public async Task<ApiResult<ERPAppFileToList?>> Facture_GetMainPdfAsync(int factureId, string numeroDoc)
            => await GetRouteAsync<ERPAppFileToList?>(ERPRoutes.FactureController, ERPRoutes.Facture_GetOriginalPdf, new Dictionary<string, object> { [nameof(factureId)] = factureId, [nameof(numeroDoc)] = numeroDoc }, nameof(Facture_GetMainPdfAsync));

        /// <summary>
        /// The invoice search posts its request as given, with the token forwarded.
        /// </summary>
        public async Task<ApiResult<FactureSearchResponse?>> Facture_SearchAsync(FactureSearchRequest request, CancellationToken cancelToken)
            => await PostRouteAsync<FactureSearchResponse?>(ERPRoutes.FactureController, ERPRoutes.Facture_Search, request, nameof(Facture_SearchAsync), cancelToken);

        /// <summary>
        /// Job titles are read from the client controller; null means no query arguments.
        /// </summary>
        public async Task<ApiResult<List<string>?>> Fonctions_GetList()
            => await GetRouteAsync<List<string>?>(ERPRoutes.ClientController, ERPRoutes.Fonctions_GetList, null, nameof(Fonctions_GetList));

        /// <summary>
        /// Legal forms also come from the client controller, as a list of strings.
        /// </summary>
        public async Task<ApiResult<List<string>?>> FormesJuridiques_GetList()
            => await GetRouteAsync<List<string>?>(ERPRoutes.ClientController, ERPRoutes.FormesJuridiques_GetList, null, nameof(FormesJuridiques_GetList));

        /// <summary>
        /// BInterventionClocheToEdit only derives from the shared type, and is adapted back to that
        /// base type for the body.
        /// </summary>
        public async Task<ApiResult<int?>> InterventionCloche_EditAsync(BInterventionClocheToEdit interventionCloche)
            => await PostRouteAsync<int?>(ERPRoutes.InterventionController, ERPRoutes.InterventionCloche_Edit, interventionCloche.Adapt<InterventionClocheToEdit>(), nameof(InterventionCloche_EditAsync));

        /// <summary>
        /// The editable lightning-rod intervention is adapted by name and posted to the
        /// intervention controller.
        /// </summary>
        public async Task<ApiResult<int?>> InterventionParatonnerre_EditAsync(BInterventionParatonnerreToEdit interventionParatonnerre)
            => await PostRouteAsync<int?>(ERPRoutes.InterventionController, ERPRoutes.InterventionParatonnerre_Edit, interventionParatonnerre.Adapt<InterventionParatonnerreToEdit>(), nameof(InterventionParatonnerre_EditAsync));

        /// <summary>
        /// interventionId may be null and is still sent under its key. The label omits both ids.
        /// </summary>
        public async Task<ApiResult<BInterventionParatonnerreToEdit?>> InterventionParatonnerre_GetForEditAsync(int? interventionId, int paratonnerreId)
            => MapResult<InterventionParatonnerreToEdit, BInterventionParatonnerreToEdit?>(await GetRouteAsync<InterventionParatonnerreToEdit>(ERPRoutes.InterventionController, ERPRoutes.InterventionParatonnerre_GetForEdit, new Dictionary<string, object> { [nameof(interventionId)] = interventionId, [nameof(paratonnerreId)] = paratonnerreId }, nameof(InterventionParatonnerre_GetForEditAsync)));

        /// <summary>
        /// The declared pair ignores Intervention_Terminee and the two hex colours only when
        /// reading, so they are not excluded in this direction.
        /// </summary>
        public async Task<ApiResult<int?>> InterventionToPlan_EditAsync(BInterventionToPlan intervention)
            => await PostRouteAsync<int?>(ERPRoutes.InterventionController, ERPRoutes.InterventionToPlan_Edit, intervention.Adapt<InterventionToPlan>(), nameof(InterventionToPlan_EditAsync));

        /// <summary>
        /// Intervention_Terminee, HexColorSite and HexColorClient are skipped on mapping, so they
        /// are not filled from the reply.
        /// </summary>
        public async Task<ApiResult<BInterventionToPlan?>> InterventionToPlan_GetForEditAsync(int interventionId)
            => MapResult<InterventionToPlan, BInterventionToPlan?>(await GetRouteAsync<InterventionToPlan>(ERPRoutes.InterventionController, ERPRoutes.InterventionToPlan_GetForEdit, new Dictionary<string, object> { [nameof(interventionId)] = interventionId }, $"{nameof(InterventionToPlan_GetForEditAsync)} (id={interventionId})"));

        /// <summary>
        /// The editable intervention is adapted to InterventionToEdit and becomes the POST body.
        /// </summary>
        public async Task<ApiResult<int?>> Intervention_EditAsync(BInterventionToEdit intervention)
            => await PostRouteAsync<int?>(ERPRoutes.InterventionController, ERPRoutes.Intervention_Edit, intervention.Adapt<InterventionToEdit>(), nameof(Intervention_EditAsync));

        /// <summary>
        /// Intervention_Terminee is ignored by the reading pair, so it is not set from the server
        /// data.
        /// </summary>
        public async Task<ApiResult<BInterventionToEdit?>> Intervention_GetForEditAsync(int interventionId)
            => MapResult<InterventionToEdit, BInterventionToEdit?>(await GetRouteAsync<InterventionToEdit>(ERPRoutes.InterventionController, ERPRoutes.Intervention_GetForEdit, new Dictionary<string, object> { [nameof(interventionId)] = interventionId }, $"{nameof(Intervention_GetForEditAsync)} (id={interventionId})"));

        /// <summary>
        /// Reads observations for one site under the key "siteId", with no B* conversion.
        /// </summary>
        public async Task<ApiResult<List<InterventionObservationToList>?>> InterventionsObservations_GetBySiteIdAsync(int siteId)
            => await GetRouteAsync<List<InterventionObservationToList>?>(ERPRoutes.InterventionController, ERPRoutes.InterventionsObservations_GetBySiteId, new Dictionary<string, object> { [nameof(siteId)] = siteId }, $"{nameof(InterventionsObservations_GetBySiteIdAsync)} (id={siteId})");

        /// <summary>
        /// The search response is mapped to the B* response type, whose rows are
        /// BInterventionToPlan. Rows mapped that way follow the InterventionToPlan pair's three
        /// ignores.
        /// </summary>
        public async Task<ApiResult<BInterventionToPlanSearchResponse?>> InterventionsToPlan_Search(InterventionToPlanSearchRequest searchRequest, CancellationToken cancelToken)
            => MapResult<InterventionToPlanSearchResponse, BInterventionToPlanSearchResponse?>(await PostRouteAsync<InterventionToPlanSearchResponse>(ERPRoutes.InterventionController, ERPRoutes.InterventionsToPlan_Search, searchRequest, nameof(InterventionsToPlan_Search), cancelToken));

        /// <summary>
        /// Unlike the to-plan search, this response is returned without mapping.
        /// </summary>
        public async Task<ApiResult<InterventionSearchResponse?>> Interventions_Search(InterventionSearchRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<InterventionSearchResponse?>(ERPRoutes.InterventionController, ERPRoutes.Interventions_Search, searchRequest, nameof(Interventions_Search), cancelToken);

        /// <summary>
        /// Lightning rods (paratonnerres) are edited through the site controller.
        /// </summary>
        public async Task<ApiResult<int?>> Paratonnerre_EditAsync(BParatonnerreToEdit paratonnerre)
            => await PostRouteAsync<int?>(ERPRoutes.SiteController, ERPRoutes.Paratonnerre_Edit, paratonnerre.Adapt<ParatonnerreToEdit>(), nameof(Paratonnerre_EditAsync));

        /// <summary>
        /// The key is "paratonnerreId", and the DTO reply is turned into the editable form.
        /// </summary>
        public async Task<ApiResult<BParatonnerreToEdit?>> Paratonnerre_GetForEditAsync(int paratonnerreId)
            => MapResult<ParatonnerreToEdit, BParatonnerreToEdit?>(await GetRouteAsync<ParatonnerreToEdit>(ERPRoutes.SiteController, ERPRoutes.Paratonnerre_GetForEdit, new Dictionary<string, object> { [nameof(paratonnerreId)] = paratonnerreId }, $"{nameof(Paratonnerre_GetForEditAsync)} (id={paratonnerreId})"));

        /// <summary>
        /// The search request is posted as the body, and the token is forwarded.
        /// </summary>
        public async Task<ApiResult<ParatonnerreSearchResponse?>> Paratonnerres_Search(ParatonnerreSearchRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<ParatonnerreSearchResponse?>(ERPRoutes.SiteController, ERPRoutes.Paratonnerres_Search, searchRequest, nameof(Paratonnerres_Search), cancelToken);

        /// <summary>
        /// Planning observations go to the planning controller after Adapt.
        /// </summary>
        public async Task<ApiResult<int?>> PlanningObservation_EditAsync(BPlanningObservationToEdit planningObservation)
            => await PostRouteAsync<int?>(ERPRoutes.PlanningController, ERPRoutes.PlanningObservation_Edit, planningObservation.Adapt<PlanningObservationToEdit>(), nameof(PlanningObservation_EditAsync));

        /// <summary>
        /// Reads by planningObservationId and maps the reply through MapResult.
        /// </summary>
        public async Task<ApiResult<BPlanningObservationToEdit?>> PlanningObservation_GetForEditAsync(int planningObservationId)
            => MapResult<PlanningObservationToEdit, BPlanningObservationToEdit?>(await GetRouteAsync<PlanningObservationToEdit>(ERPRoutes.PlanningController, ERPRoutes.PlanningObservation_GetForEdit, new Dictionary<string, object> { [nameof(planningObservationId)] = planningObservationId }, $"{nameof(PlanningObservation_GetForEditAsync)} (id={planningObservationId})"));

        /// <summary>
        /// The planning observation search returns its response type unmapped.
        /// </summary>
        public async Task<ApiResult<PlanningObservationSearchResponse?>> PlanningObservations_Search(PlanningObservationSearchRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<PlanningObservationSearchResponse?>(ERPRoutes.PlanningController, ERPRoutes.PlanningObservations_Search, searchRequest, nameof(PlanningObservations_Search), cancelToken);

        /// <summary>
        /// The payment (reglement) is adapted by convention and posted.
        /// </summary>
        public async Task<ApiResult<int?>> Reglement_EditAsync(BReglementToEdit reglement)
            => await PostRouteAsync<int?>(ERPRoutes.ReglementController, ERPRoutes.Reglement_Edit, reglement.Adapt<ReglementToEdit>(), nameof(Reglement_EditAsync));

        /// <summary>
        /// Unlike the other GetForEdit calls, the result type is declared non-nullable. MapResult
        /// is still given the same kind of result.
        /// </summary>
        public async Task<ApiResult<BReglementToEdit>> Reglement_GetForEditAsync(int reglementId)
            => MapResult<ReglementToEdit, BReglementToEdit>(await GetRouteAsync<ReglementToEdit>(ERPRoutes.ReglementController, ERPRoutes.Reglement_GetForEdit, new Dictionary<string, object> { [nameof(reglementId)] = reglementId }, $"{nameof(Reglement_GetForEditAsync)} (id={reglementId})"));

        /// <summary>
        /// Also declares a non-nullable response type, unlike the other searches.
        /// </summary>
        public async Task<ApiResult<ReglementSearchResponse>> Reglement_SearchAsync(ReglementSearchRequest request, CancellationToken cancelToken)
            => await PostRouteAsync<ReglementSearchResponse>(ERPRoutes.ReglementController, ERPRoutes.Reglement_Search, request, nameof(Reglement_SearchAsync), cancelToken);

        /// <summary>
        /// Reminder settings are adapted and posted to the reminder (relance) controller.
        /// </summary>
        public async Task<ApiResult<int?>> RelanceParametres_EditAsync(BRelanceParametresToEdit parametres)
            => await PostRouteAsync<int?>(ERPRoutes.RelanceController, ERPRoutes.RelanceParametres_Edit, parametres.Adapt<RelanceParametresToEdit>(), nameof(RelanceParametres_EditAsync));

        /// <summary>
        /// No query arguments are sent, so the call has no company or other filter. The whole list
        /// is mapped element by element.
        /// </summary>
        public async Task<ApiResult<List<BRelanceParametresToEdit>?>> RelanceParametres_GetAllAsync()
            => MapResult<List<RelanceParametresToEdit>, List<BRelanceParametresToEdit>?>(await GetRouteAsync<List<RelanceParametresToEdit>>(ERPRoutes.RelanceController, ERPRoutes.RelanceParametres_GetAll, null, nameof(RelanceParametres_GetAllAsync)));

        /// <summary>
        /// The reminder is adapted to RelanceToEdit before posting.
        /// </summary>
        public async Task<ApiResult<int?>> Relance_EditAsync(BRelanceToEdit relance)
            => await PostRouteAsync<int?>(ERPRoutes.RelanceController, ERPRoutes.Relance_Edit, relance.Adapt<RelanceToEdit>(), nameof(Relance_EditAsync));

        /// <summary>
        /// The request is posted as given; the reply type describes the generation result.
        /// </summary>
        public async Task<ApiResult<RelanceGenerateResponse?>> Relance_GeneratePdfAsync(RelanceGenerateRequest request)
            => await PostRouteAsync<RelanceGenerateResponse?>(ERPRoutes.RelanceController, ERPRoutes.Relance_GeneratePdf, request, nameof(Relance_GeneratePdfAsync));

        /// <summary>
        /// Two keys, factureId and relanceParametresId, are sent, and the label carries no id.
        /// </summary>
        public async Task<ApiResult<BRelanceToEdit?>> Relance_GetForEditAsync(int factureId, int relanceParametresId)
            => MapResult<RelanceToEdit, BRelanceToEdit?>(await GetRouteAsync<RelanceToEdit>(ERPRoutes.RelanceController, ERPRoutes.Relance_GetForEdit, new Dictionary<string, object> { [nameof(factureId)] = factureId, [nameof(relanceParametresId)] = relanceParametresId }, nameof(Relance_GetForEditAsync)));

        /// <summary>
        /// Lists every reminder for one invoice and maps each one to BRelanceToEdit.
        /// </summary>
        public async Task<ApiResult<List<BRelanceToEdit>?>> Relance_SearchByFactureAsync(int factureId)
            => MapResult<List<RelanceToEdit>, List<BRelanceToEdit>?>(await GetRouteAsync<List<RelanceToEdit>>(ERPRoutes.RelanceController, ERPRoutes.Relance_SearchByFacture, new Dictionary<string, object> { [nameof(factureId)] = factureId }, $"{nameof(Relance_SearchByFactureAsync)} (id={factureId})"));

        /// <summary>
        /// The parameter's capitalised name has no effect here, because nameof is used only for the
        /// label. Id is ignored only when reading.
        /// </summary>
        public async Task<ApiResult<int?>> SiteContact_EditAsync(BSiteContactToEdit SiteContact)
            => await PostRouteAsync<int?>(ERPRoutes.ContactController, ERPRoutes.SiteContact_Edit, SiteContact.Adapt<SiteContactToEdit>(), nameof(SiteContact_EditAsync));

        /// <summary>
        /// Sends siteId and contactId. The declared pair skips Id, so the B* Id is not filled from
        /// the reply.
        /// </summary>
        public async Task<ApiResult<BSiteContactToEdit?>> SiteContact_GetForEditAsync(int siteId, int contactId)
            => MapResult<SiteContactToEdit, BSiteContactToEdit?>(await GetRouteAsync<SiteContactToEdit>(ERPRoutes.ContactController, ERPRoutes.SiteContact_GetForEdit, new Dictionary<string, object> { [nameof(siteId)] = siteId, [nameof(contactId)] = contactId }, nameof(SiteContact_GetForEditAsync)));

        /// <summary>
        /// Site contacts are searched through the contact controller.
        /// </summary>
        public async Task<ApiResult<SiteContactSearchResponse?>> SiteContacts_Search(SiteContactSearchRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<SiteContactSearchResponse?>(ERPRoutes.ContactController, ERPRoutes.SiteContacts_Search, searchRequest, nameof(SiteContacts_Search), cancelToken);

        /// <summary>
        /// The observation is adapted to SiteObservationToEdit and posted to the site controller.
        /// </summary>
        public async Task<ApiResult<int?>> SiteObservation_EditAsync(BSiteObservationToEdit observation)
            => await PostRouteAsync<int?>(ERPRoutes.SiteController, ERPRoutes.SiteObservation_Edit, observation.Adapt<SiteObservationToEdit>(), nameof(SiteObservation_EditAsync));

        /// <summary>
        /// The key is "id"; the label reads, for example, "SiteObservation_GetForEditAsync (id=3)".
        /// </summary>
        public async Task<ApiResult<BSiteObservationToEdit?>> SiteObservation_GetForEditAsync(int id)
            => MapResult<SiteObservationToEdit, BSiteObservationToEdit?>(await GetRouteAsync<SiteObservationToEdit>(ERPRoutes.SiteController, ERPRoutes.SiteObservation_GetForEdit, new Dictionary<string, object> { [nameof(id)] = id }, $"{nameof(SiteObservation_GetForEditAsync)} (id={id})"));

        /// <summary>
        /// Returns the list form for a site, without mapping.
        /// </summary>
        public async Task<ApiResult<List<SiteObservationToList>?>> SiteObservations_GetBySiteIdAsync(int siteId)
            => await GetRouteAsync<List<SiteObservationToList>?>(ERPRoutes.SiteController, ERPRoutes.SiteObservations_GetBySiteId, new Dictionary<string, object> { [nameof(siteId)] = siteId }, $"{nameof(SiteObservations_GetBySiteIdAsync)} (id={siteId})");

        /// <summary>
        /// SiteOrClientLatitude and SiteOrClientLongitude are ignored only when reading; this
        /// direction copies by name.
        /// </summary>
        public async Task<ApiResult<int?>> Site_EditAsync(BSiteToEdit site)
            => await PostRouteAsync<int?>(ERPRoutes.SiteController, ERPRoutes.Site_Edit, site.Adapt<SiteToEdit>(), nameof(Site_EditAsync));

        /// <summary>
        /// The declared pair skips the two SiteOrClient coordinates, so they are not set from the
        /// reply.
        /// </summary>
        public async Task<ApiResult<BSiteToEdit?>> Site_GetForEditAsync(int siteId)
            => MapResult<SiteToEdit, BSiteToEdit?>(await GetRouteAsync<SiteToEdit>(ERPRoutes.SiteController, ERPRoutes.Site_GetForEdit, new Dictionary<string, object> { [nameof(siteId)] = siteId }, $"{nameof(Site_GetForEditAsync)} (id={siteId})"));

        /// <summary>
        /// Posts the export request together with the caller's token.
        /// </summary>
        public async Task<ApiResult<SitesExportCsvResponse?>> Sites_ExportCsvAsync(SitesExportCsvRequest request, CancellationToken cancelToken)
            => await PostRouteAsync<SitesExportCsvResponse?>(ERPRoutes.SiteController, ERPRoutes.Sites_ExportCsv, request, nameof(Sites_ExportCsvAsync), cancelToken);

        /// <summary>
        /// The coordinates travel inside the request body; the response is returned unmapped.
        /// </summary>
        public async Task<ApiResult<SiteGetNearbyFromCoordinatesResponse?>> Sites_GetNearbyFromCoordinatesAsync(SiteGetNearbyFromCoordinatesRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<SiteGetNearbyFromCoordinatesResponse?>(ERPRoutes.SiteController, ERPRoutes.Sites_GetNearbyFromCoordinates, searchRequest, nameof(Sites_GetNearbyFromCoordinatesAsync), cancelToken);

        /// <summary>
        /// Same route family as the coordinates search, but driven by a site given in the request.
        /// </summary>
        public async Task<ApiResult<SiteGetNearbyFromSiteResponse?>> Sites_GetNearbyFromSiteAsync(SiteGetNearbyFromSiteRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<SiteGetNearbyFromSiteResponse?>(ERPRoutes.SiteController, ERPRoutes.Sites_GetNearbyFromSite, searchRequest, nameof(Sites_GetNearbyFromSiteAsync), cancelToken);

        /// <summary>
        /// The main site search posts its request and forwards the token.
        /// </summary>
        public async Task<ApiResult<SiteSearchResponse?>> Sites_SearchAsync(SiteSearchRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<SiteSearchResponse?>(ERPRoutes.SiteController, ERPRoutes.Sites_Search, searchRequest, nameof(Sites_SearchAsync), cancelToken);

        /// <summary>
        /// Filters sites by client through the request body, not by query keys.
        /// </summary>
        public async Task<ApiResult<SiteSearchByClientIdResponse?>> Sites_SearchByClientIdAsync(SiteSearchByClientIdRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<SiteSearchByClientIdResponse?>(ERPRoutes.SiteController, ERPRoutes.Sites_SearchByClientId, searchRequest, nameof(Sites_SearchByClientIdAsync), cancelToken);

        /// <summary>
        /// Looks sites up by ids listed in the request.
        /// </summary>
        public async Task<ApiResult<SiteSearchByIdResponse?>> Sites_SearchByIdsAsync(SiteSearchByIdRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<SiteSearchByIdResponse?>(ERPRoutes.SiteController, ERPRoutes.Sites_SearchByIds, searchRequest, nameof(Sites_SearchByIdsAsync), cancelToken);

        /// <summary>
        /// The stock location is adapted and posted to the stock controller.
        /// </summary>
        public async Task<ApiResult<int?>> StockLocation_EditAsync(BStockLocationToEdit location)
            => await PostRouteAsync<int?>(ERPRoutes.StockController, ERPRoutes.StockLocation_Edit, location.Adapt<StockLocationToEdit>(), nameof(StockLocation_EditAsync));

        /// <summary>
        /// The key "id" is sent, and the location DTO is mapped to its editable form.
        /// </summary>
        public async Task<ApiResult<BStockLocationToEdit?>> StockLocation_GetForEditAsync(int id)
            => MapResult<StockLocationToEdit, BStockLocationToEdit?>(await GetRouteAsync<StockLocationToEdit>(ERPRoutes.StockController, ERPRoutes.StockLocation_GetForEdit, new Dictionary<string, object> { [nameof(id)] = id }, $"{nameof(StockLocation_GetForEditAsync)} (id={id})"));

        /// <summary>
        /// Lists the locations of one company in list form, with no conversion.
        /// </summary>
        public async Task<ApiResult<IEnumerable<StockLocationToList>?>> StockLocation_GetListAsync(int companyId)
            => await GetRouteAsync<IEnumerable<StockLocationToList>?>(ERPRoutes.StockController, ERPRoutes.StockLocation_GetList, new Dictionary<string, object> { [nameof(companyId)] = companyId }, $"{nameof(StockLocation_GetListAsync)} (id={companyId})");

        /// <summary>
        /// The movement is adapted by convention; the AfterMapping step of ERPMappingProfile
        /// belongs only to the reading pair.
        /// </summary>
        public async Task<ApiResult<int?>> StockMovement_EditAsync(BStockMovementToEdit movement)
            => await PostRouteAsync<int?>(ERPRoutes.StockController, ERPRoutes.StockMovement_Edit, movement.Adapt<StockMovementToEdit>(), nameof(StockMovement_EditAsync));

        /// <summary>
        /// The declared pair ends with ForceStatus(src.Status), so the server's status is set after
        /// the lines have been mapped and overrides any status recomputed from them.
        /// </summary>
        public async Task<ApiResult<BStockMovementToEdit?>> StockMovement_GetForEditAsync(int id)
            => MapResult<StockMovementToEdit, BStockMovementToEdit?>(await GetRouteAsync<StockMovementToEdit>(ERPRoutes.StockController, ERPRoutes.StockMovement_GetForEdit, new Dictionary<string, object> { [nameof(id)] = id }, $"{nameof(StockMovement_GetForEditAsync)} (id={id})"));

        /// <summary>
        /// The receipt request is posted as given, and the reply is a non-nullable bool.
        /// </summary>
        public async Task<ApiResult<bool>> StockMovement_ReceiveAsync(StockMovementReceiptRequest request)
            => await PostRouteAsync<bool>(ERPRoutes.StockController, ERPRoutes.StockMovement_Receive, request, nameof(StockMovement_ReceiveAsync));

        /// <summary>
        /// Takes no cancellation token, unlike most searches in this class.
        /// </summary>
        public async Task<ApiResult<StockMovementSearchResponse?>> StockMovement_SearchAsync(StockMovementSearchRequest request)
            => await PostRouteAsync<StockMovementSearchResponse?>(ERPRoutes.StockController, ERPRoutes.StockMovement_Search, request, nameof(StockMovement_SearchAsync));

        /// <summary>
        /// The contract type is adapted to TypeContratToEdit and posted.
        /// </summary>
        public async Task<ApiResult<int?>> TypeContrat_EditAsync(BTypeContratToEdit typeContrat)
            => await PostRouteAsync<int?>(ERPRoutes.ContratController, ERPRoutes.TypeContrat_Edit, typeContrat.Adapt<TypeContratToEdit>(), nameof(TypeContrat_EditAsync));

        /// <summary>
        /// Reads by typeContratId and maps the reply to BTypeContratToEdit.
        /// </summary>
        public async Task<ApiResult<BTypeContratToEdit?>> TypeContrat_GetForEditAsync(int typeContratId)
            => MapResult<TypeContratToEdit, BTypeContratToEdit?>(await GetRouteAsync<TypeContratToEdit>(ERPRoutes.ContratController, ERPRoutes.TypeContrat_GetForEdit, new Dictionary<string, object> { [nameof(typeContratId)] = typeContratId }, $"{nameof(TypeContrat_GetForEditAsync)} (id={typeContratId})"));

        /// <summary>
        /// Posts the contract-type search to the contract controller.
        /// </summary>
        public async Task<ApiResult<TypeContratSearchResponse?>> TypesContrats_Search(TypeContratSearchRequest searchRequest, CancellationToken cancelToken)
            => await PostRouteAsync<TypeContratSearchResponse?>(ERPRoutes.ContratController, ERPRoutes.TypesContrats_Search, searchRequest, nameof(TypesContrats_Search), cancelToken);

        /// <summary>
        /// Users are edited through the settings controller's ERPUser_Edit action after Adapt.
        /// </summary>
        public async Task<ApiResult<int?>> User_Edit(BERPUserToEdit user)
            => await PostRouteAsync<int?>(ERPRoutes.SettingsController, ERPRoutes.ERPUser_Edit, user.Adapt<ERPUserToEdit>(), nameof(User_Edit));

        /// <summary>
        /// The token defaults to none; the request is posted to the settings controller.
        /// </summary>
        public async Task<ApiResult<UserCodesPostauxInterventionsResponse?>> User_GetCodesPostauxInterventions(UserCodesPostauxInterventionsRequest request, CancellationToken cancelToken = default)
            => await PostRouteAsync<UserCodesPostauxInterventionsResponse?>(ERPRoutes.SettingsController, ERPRoutes.User_GetCodesPostauxInterventions, request, nameof(User_GetCodesPostauxInterventions), cancelToken);

        /// <summary>
        /// The key is "userId"; the ERP user DTO is mapped to BERPUserToEdit.
        /// </summary>
        public async Task<ApiResult<BERPUserToEdit?>> User_GetForEdit(int userId)
            => MapResult<ERPUserToEdit, BERPUserToEdit?>(await GetRouteAsync<ERPUserToEdit>(ERPRoutes.SettingsController, ERPRoutes.ERPUser_GetForEdit, new Dictionary<string, object> { [nameof(userId)] = userId }, $"{nameof(User_GetForEdit)} (id={userId})"));

        /// <summary>
        /// The VAT rate is adapted and posted to the VAT controller.
        /// </summary>
        public async Task<ApiResult<int?>> Vat_EditAsync(BVatToEdit vat)
            => await PostRouteAsync<int?>(ERPRoutes.VatController, ERPRoutes.Vat_Edit, vat.Adapt<VatToEdit>(), nameof(Vat_EditAsync));

        /// <summary>
        /// Reads by vatId and maps the reply to the editable form.
        /// </summary>
        public async Task<ApiResult<BVatToEdit?>> Vat_GetForEditAsync(int vatId)
            => MapResult<VatToEdit, BVatToEdit?>(await GetRouteAsync<VatToEdit>(ERPRoutes.VatController, ERPRoutes.Vat_GetForEdit, new Dictionary<string, object> { [nameof(vatId)] = vatId }, $"{nameof(Vat_GetForEditAsync)} (id={vatId})"));

        /// <summary>
        /// The token is optional here; the request is forwarded unchanged.
        /// </summary>
        public async Task<ApiResult<VatSearchResponse?>> Vat_SearchAsync(VatSearchRequest request, CancellationToken cancelToken = default)
            => await PostRouteAsync<VatSearchResponse?>(ERPRoutes.VatController, ERPRoutes.Vat_Search, request, nameof(Vat_SearchAsync), cancelToken);

        /// <summary>
        /// Both query and index are sent as query keys named after the parameters; the label
        /// carries neither.
        /// </summary>
        public async Task<ApiResult<GeocodingResult?>> Adresse_GeocodeAsync(string query, string index)
            => await GetRouteAsync<GeocodingResult?>(ERPRoutes.AdresseController, ERPRoutes.Adresse_Geocode, new Dictionary<string, object> { [nameof(query)] = query, [nameof(index)] = index }, nameof(Adresse_GeocodeAsync));

        /// <summary>
        /// PostQueryRouteAsync sends no body object, only the dictionary, which holds the id and
        /// the MoveDirection enum value.
        /// </summary>
        public async Task<ApiResult<bool?>> Cadran_MoveAsync(int cadranId, MoveDirection moveDirection)
            => await PostQueryRouteAsync<bool?>(ERPRoutes.SiteController, ERPRoutes.Cadran_Move, new Dictionary<string, object> { [nameof(cadranId)] = cadranId, [nameof(moveDirection)] = moveDirection }, $"{nameof(Cadran_MoveAsync)} (id={cadranId})");

        /// <summary>
        /// Same query-only POST as Cadran_MoveAsync, keyed by clocheId and moveDirection.
        /// </summary>
        public async Task<ApiResult<bool?>> Cloche_MoveAsync(int clocheId, MoveDirection moveDirection)
            => await PostQueryRouteAsync<bool?>(ERPRoutes.SiteController, ERPRoutes.Cloche_Move, new Dictionary<string, object> { [nameof(clocheId)] = clocheId, [nameof(moveDirection)] = moveDirection }, $"{nameof(Cloche_MoveAsync)} (id={clocheId})");

        /// <summary>
        /// Moves a lightning rod with the same two-key query POST; the reply is a nullable bool.
        /// </summary>
        public async Task<ApiResult<bool?>> Paratonnerre_MoveAsync(int paratonnerreId, MoveDirection moveDirection)
            => await PostQueryRouteAsync<bool?>(ERPRoutes.SiteController, ERPRoutes.Paratonnerre_Move, new Dictionary<string, object> { [nameof(paratonnerreId)] = paratonnerreId, [nameof(moveDirection)] = moveDirection }, $"{nameof(Paratonnerre_MoveAsync)} (id={paratonnerreId})");

        /// <summary>
        /// Sends clientId and contactId as query keys. The reply is a non-nullable bool, unlike the
        /// move calls.
        /// </summary>
        public async Task<ApiResult<bool>> ClientContact_SetParDefautAsync(int clientId, int contactId)
            => await PostQueryRouteAsync<bool>(ERPRoutes.ContactController, ERPRoutes.ClientContact_SetParDefaut, new Dictionary<string, object> { [nameof(clientId)] = clientId, [nameof(contactId)] = contactId }, nameof(ClientContact_SetParDefautAsync));

        /// <summary>
        /// Same as the client version, but keyed by siteId.
        /// </summary>
        public async Task<ApiResult<bool>> SiteContact_SetParDefautAsync(int siteId, int contactId)
            => await PostQueryRouteAsync<bool>(ERPRoutes.ContactController, ERPRoutes.SiteContact_SetParDefaut, new Dictionary<string, object> { [nameof(siteId)] = siteId, [nameof(contactId)] = contactId }, nameof(SiteContact_SetParDefautAsync));

        /// <summary>
        /// The whole list is adapted element by element into ClientTypeToEdit and posted in one
        /// request.
        /// </summary>
        public async Task<ApiResult<int?>> ClientTypes_EditAll(List<BClientTypeToEdit> clientTypes)
            => await PostRouteAsync<int?>(ERPRoutes.ClientController, ERPRoutes.ClientTypes_EditAll, clientTypes.Adapt<List<ClientTypeToEdit>>(), nameof(ClientTypes_EditAll));

        /// <summary>
        /// Returns a bare list, not an ApiResult. Whenever Data is null, whatever the status, the
        /// caller gets an empty list instead.
        /// </summary>
        public async Task<List<BClientTypeToEdit>> ClientTypes_GetAllForEdit()
            => (await GetRouteAsync<List<ClientTypeToEdit>>(ERPRoutes.ClientController, ERPRoutes.ClientTypes_GetAllForEdit, null, nameof(ClientTypes_GetAllForEdit))).Data?.Adapt<List<BClientTypeToEdit>>() ?? [];

        /// <summary>
        /// The request wraps the adapted bell as ItemToPrint, together with companyId.
        /// </summary>
        public async Task<ApiResult<ClochePrintResponse?>> Cloche_PrintAsync(BClocheToEdit cloche, int companyId)
            => await PostRouteAsync<ClochePrintResponse?>(ERPRoutes.SiteController, ERPRoutes.Cloche_Print, new ClochePrintRequest { ItemToPrint = cloche.Adapt<ClocheToEdit>(), CompanyId = companyId }, nameof(Cloche_PrintAsync));

        /// <summary>
        /// Posts to the file controller. MapResult with the selector r =&gt; r.AppFileId keeps only
        /// the id from the response.
        /// </summary>
        public async Task<ApiResult<int?>> CompanyAppFile_AddAsync(BCompanyAppFileToEdit file, string tempFileGUID)
            => MapResult(await PostRouteAsync<CompanyAppFile_AddResponse>(ERPRoutes.FileController, ERPRoutes.CompanyAppFile_Add, new CompanyAppFile_AddRequest { CompanyAppFile = file.Adapt<CompanyAppFileToEdit>(), TempFileGUID = tempFileGUID }, nameof(CompanyAppFile_AddAsync)), r => r.AppFileId);

        /// <summary>
        /// Unlike the add call, this goes to the company controller; only AppFileId is kept from
        /// the response.
        /// </summary>
        public async Task<ApiResult<int?>> CompanyAppFile_EditAsync(BCompanyAppFileToEdit companyAppFile)
            => MapResult(await PostRouteAsync<CompanyAppFile_EditResponse>(ERPRoutes.CompanyController, ERPRoutes.CompanyAppFile_Edit, new CompanyAppFile_EditRequest { CompanyAppFile = companyAppFile.Adapt<CompanyAppFileToEdit>() }, nameof(CompanyAppFile_EditAsync)), r => r.AppFileId);

        /// <summary>
        /// The request bundles the adapted file, the temp GUID and the optional link type and table
        /// id; only AppFileId is returned.
        /// </summary>
        public async Task<ApiResult<int?>> ERPAppFile_AddAsync(BERPAppFileToEdit file, string tempFileGUID, FileLinkType? fileLinkType, int? linkTableId)
            => MapResult(await PostRouteAsync<ERPAppFile_AddResponse>(ERPRoutes.FileController, ERPRoutes.ERPFile_Add, new ERPAppFile_AddRequest { ErpAppFile = file.Adapt<ERPAppFileToEdit>(), TempFileGUID = tempFileGUID, FileLinkType = fileLinkType, LinkTableId = linkTableId }, nameof(ERPAppFile_AddAsync)), r => r.AppFileId);

        /// <summary>
        /// Same as ERPAppFile_AddAsync without a temp GUID; the reply is reduced to AppFileId.
        /// </summary>
        public async Task<ApiResult<int?>> ERPAppFile_UpdateAsync(BERPAppFileToEdit file, FileLinkType? fileLinkType, int? linkTableId)
            => MapResult(await PostRouteAsync<ERPAppFile_UpdateResponse>(ERPRoutes.FileController, ERPRoutes.ERPFile_Update, new ERPAppFile_UpdateRequest { ErpAppFile = file.Adapt<ERPAppFileToEdit>(), FileLinkType = fileLinkType, LinkTableId = linkTableId }, nameof(ERPAppFile_UpdateAsync)), r => r.AppFileId);

        /// <summary>
        /// The adapted quote is sent as ItemToSave inside a DevisGenerateRequest.
        /// </summary>
        public async Task<ApiResult<DevisGenerateResponse?>> Devis_GenerateAsync(BDevisToEdit devis)
            => await PostRouteAsync<DevisGenerateResponse?>(ERPRoutes.DevisController, ERPRoutes.Devis_Generate, new DevisGenerateRequest { ItemToSave = devis.Adapt<DevisToEdit>() }, nameof(Devis_GenerateAsync));

        /// <summary>
        /// Both flags default to false; the adapted quote goes in ItemToPrint.
        /// </summary>
        public async Task<ApiResult<DevisPrintPreviewResponse?>> Devis_PrintPreviewAsync(BDevisToEdit devis, bool isDuplicata = false, bool sansPrix = false)
            => await PostRouteAsync<DevisPrintPreviewResponse?>(ERPRoutes.DevisController, ERPRoutes.Devis_PrintPreview, new DevisPrintPreviewRequest { ItemToPrint = devis.Adapt<DevisToEdit>(), IsDuplicata = isDuplicata, SansPrix = sansPrix }, nameof(Devis_PrintPreviewAsync));

        /// <summary>
        /// DevisSetStatutRequest is built positionally from devisId, the status and its date, and
        /// is posted as the body.
        /// </summary>
        public async Task<ApiResult<bool>> Devis_SetStatutAsync(int devisId, StatutDevis statut, DateTime statutDate)
            => await PostRouteAsync<bool>(ERPRoutes.DevisController, ERPRoutes.Devis_SetStatut, new DevisSetStatutRequest(devisId, statut, statutDate), $"{nameof(Devis_SetStatutAsync)} (id={devisId})");

        /// <summary>
        /// The adapted invoice is wrapped as ItemToSave, so the ignores on the BFactureToEdit pair
        /// apply here too.
        /// </summary>
        public async Task<ApiResult<FactureGenerateResponse?>> Facture_GenerateAsync(BFactureToEdit facture)
            => await PostRouteAsync<FactureGenerateResponse?>(ERPRoutes.FactureController, ERPRoutes.Facture_Generate, new FactureGenerateRequest { ItemToSave = facture.Adapt<FactureToEdit>() }, nameof(Facture_GenerateAsync));

        /// <summary>
        /// The preview uses the same adapted invoice, placed in ItemToPrint.
        /// </summary>
        public async Task<ApiResult<FacturePrintPreviewResponse?>> Facture_PrintPreviewAsync(BFactureToEdit facture)
            => await PostRouteAsync<FacturePrintPreviewResponse?>(ERPRoutes.FactureController, ERPRoutes.Facture_PrintPreview, new FacturePrintPreviewRequest { ItemToPrint = facture.Adapt<FactureToEdit>() }, nameof(Facture_PrintPreviewAsync));

        /// <summary>
        /// Links a file to an invoice with a query-only POST of factureId and appFileId.
        /// </summary>
        public async Task<ApiResult<bool>> Facture_LinkFileAsync(int factureId, int appFileId)
            => await PostQueryRouteAsync<bool>(ERPRoutes.FactureController, ERPRoutes.Facture_LinkFile, new Dictionary<string, object> { [nameof(factureId)] = factureId, [nameof(appFileId)] = appFileId }, $"{nameof(Facture_LinkFileAsync)} (id={factureId})");

        /// <summary>
        /// Same keys as Facture_LinkFileAsync, sent to the unlink action.
        /// </summary>
        public async Task<ApiResult<bool>> Facture_UnlinkFileAsync(int factureId, int appFileId)
            => await PostQueryRouteAsync<bool>(ERPRoutes.FactureController, ERPRoutes.Facture_UnlinkFile, new Dictionary<string, object> { [nameof(factureId)] = factureId, [nameof(appFileId)] = appFileId }, $"{nameof(Facture_UnlinkFileAsync)} (id={factureId})");

        /// <summary>
        /// Sends only factureId as a query key; the reply is a bool.
        /// </summary>
        public async Task<ApiResult<bool>> Facture_SubmitChorusAsync(int factureId)
            => await PostQueryRouteAsync<bool>(ERPRoutes.FactureController, ERPRoutes.Facture_SubmitChorus, new Dictionary<string, object> { [nameof(factureId)] = factureId }, $"{nameof(Facture_SubmitChorusAsync)} (id={factureId})");

        /// <summary>
        /// The reply is a nullable string instead of a bool.
        /// </summary>
        public async Task<ApiResult<string?>> Facture_UpdateChorusStatusAsync(int factureId)
            => await PostQueryRouteAsync<string?>(ERPRoutes.FactureController, ERPRoutes.Facture_UpdateChorusStatus, new Dictionary<string, object> { [nameof(factureId)] = factureId }, $"{nameof(Facture_UpdateChorusStatusAsync)} (id={factureId})");

        /// <summary>
        /// Returns a bare list: any missing Data or Items gives an empty list. The elements are
        /// themselves nullable.
        /// </summary>
        public async Task<List<BInterventionClocheToEdit?>> InterventionCloche_GetAllForEditAsync(int siteId, int? interventionId, CancellationToken cancelToken)
            => (await PostRouteAsync<InterventionCloche_GetAllForEditResponse>(ERPRoutes.InterventionController, ERPRoutes.InterventionCloche_GetAllForEdit, new InterventionCloche_GetAllForEditRequest { SiteId = siteId, InterventionId = interventionId }, nameof(InterventionCloche_GetAllForEditAsync), cancelToken))
                .Data?.Items?.Adapt<List<BInterventionClocheToEdit?>>() ?? [];

        /// <summary>
        /// The request carries the adapted intervention plus the date, the user id and the company
        /// id, the first two of which may be null.
        /// </summary>
        public async Task<ApiResult<InterventionParatonnerrePrintResponse?>> InterventionParatonnerre_PrintAsync(BInterventionParatonnerreToEdit interventionParatonnerre, DateOnly? dateIntervention, int? utilisateurId, int companyId)
            => await PostRouteAsync<InterventionParatonnerrePrintResponse?>(ERPRoutes.InterventionController, ERPRoutes.InterventionParatonnerre_Print, new InterventionParatonnerrePrintRequest
            {
                ItemToPrint = interventionParatonnerre.Adapt<InterventionParatonnerreToEdit>(),
                DateIntervention = dateIntervention,
                UtilisateurId = utilisateurId,
                CompanyId = companyId
            }, nameof(InterventionParatonnerre_PrintAsync));

        /// <summary>
        /// companyId defaults to null and the token defaults to none; both ids travel in the
        /// request body.
        /// </summary>
        public async Task<ApiResult<int?>> Intervention_CreateFactureAsync(int interventionId, int? companyId = null, CancellationToken cancelToken = default)
            => await PostRouteAsync<int?>(ERPRoutes.InterventionController, ERPRoutes.Intervention_CreateFacture, new InterventionCreateFactureRequest { InterventionId = interventionId, CompanyId = companyId }, $"{nameof(Intervention_CreateFactureAsync)} (id={interventionId})", cancelToken);

        /// <summary>
        /// The adapted intervention is sent as ItemToSave along with companyId.
        /// </summary>
        public async Task<ApiResult<InterventionGenerateResponse?>> Intervention_GenerateAsync(BInterventionToEdit intervention, int companyId)
            => await PostRouteAsync<InterventionGenerateResponse?>(ERPRoutes.InterventionController, ERPRoutes.Intervention_Generate, new InterventionGenerateRequest { ItemToSave = intervention.Adapt<InterventionToEdit>(), CompanyId = companyId }, nameof(Intervention_GenerateAsync));

        /// <summary>
        /// The same adapted intervention goes in ItemToPrint, together with companyId.
        /// </summary>
        public async Task<ApiResult<InterventionPrintResponse?>> Intervention_PrintAsync(BInterventionToEdit intervention, int companyId)
            => await PostRouteAsync<InterventionPrintResponse?>(ERPRoutes.InterventionController, ERPRoutes.Intervention_Print, new InterventionPrintRequest { ItemToPrint = intervention.Adapt<InterventionToEdit>(), CompanyId = companyId }, nameof(Intervention_PrintAsync));

        /// <summary>
        /// Uses a DeleteRequest body built from the id rather than query keys.
        /// </summary>
        public async Task<ApiResult<bool?>> SiteObservation_DeleteAsync(int id)
            => await PostRouteAsync<bool?>(ERPRoutes.SiteController, ERPRoutes.SiteObservation_Delete, new DeleteRequest(id), $"{nameof(SiteObservation_DeleteAsync)} (id={id})");

        /// <summary>
        /// Cancels a movement with a query-only POST keyed by movementId.
        /// </summary>
        public async Task<ApiResult<bool>> StockMovement_CancelAsync(int movementId)
            => await PostQueryRouteAsync<bool>(ERPRoutes.StockController, ERPRoutes.StockMovement_Cancel, new Dictionary<string, object> { [nameof(movementId)] = movementId }, $"{nameof(StockMovement_CancelAsync)} (id={movementId})");

        /// <summary>
        /// Returns a plain Task; the reply is typed object and is not returned to the caller.
        /// </summary>
        public async Task SubscribePushAsync(WebPushSubscriptionDto subscription)
            => await PostRouteAsync<object>(ERPRoutes.NotificationController, ERPRoutes.Notifications_Subscribe, subscription, nameof(SubscribePushAsync));

        /// <summary>
        /// The endpoint string is sent as a query key named "endpoint"; the result is not returned.
        /// </summary>
        public async Task UnsubscribePushAsync(string endpoint)
            => await PostQueryRouteAsync<object>(ERPRoutes.NotificationController, ERPRoutes.Notifications_Unsubscribe, new Dictionary<string, object> { [nameof(endpoint)] = endpoint }, nameof(UnsubscribePushAsync));

        /// <summary>
        /// A null list gives an empty list. Each row goes through TryMap with this method's name as
        /// the label, and the result may hold null entries.
        /// </summary>
        public List<BTypeContratToEdit?> TryMapTypesContratsList(List<TypeContratToList> ribs)
            => ribs?.Select(typeContrat => TryMap<TypeContratToList, BTypeContratToEdit>(typeContrat, nameof(TryMapTypesContratsList))).ToList() ?? [];

        /// <summary>
        /// Returns a bare list of BUserLdap; whenever Data or Items is missing, the caller gets an
        /// empty list.
        /// </summary>
        public async Task<List<BUserLdap>> User_LdapSearchAsync(LdapUsersSearchRequest searchRequest, CancellationToken cancelToken)
            => (await PostRouteAsync<LdapUsersSearchResponse>(ERPRoutes.SettingsController, ERPRoutes.User_LdapUsersSearch, searchRequest, nameof(User_LdapSearchAsync), cancelToken))
                .Data?.Items?.Adapt<List<BUserLdap>>() ?? [];

        /// <summary>
        /// The selector keeps only StatsSites from the response, so the ApiResult carries that
        /// single member.
        /// </summary>
        public async Task<ApiResult<StatSiteToList>> StatsSitesAsync(StatsSitesRequest searchRequest, CancellationToken cancelToken)
            => MapResult(await PostRouteAsync<StatsSitesResponse>(ERPRoutes.StatsController, ERPRoutes.StatsSites, searchRequest, nameof(StatsSitesAsync), cancelToken), r => r.StatsSites);

        /// <summary>
        /// Reduces the response to its StatsInterventionsCompany member.
        /// </summary>
        public async Task<ApiResult<StatInterventionCompanyToList>> StatsInterventionsCompanyAsync(StatsInterventionsCompanyRequest searchRequest, CancellationToken cancelToken)
            => MapResult(await PostRouteAsync<StatsInterventionsCompanyResponse>(ERPRoutes.StatsController, ERPRoutes.StatsInterventionsCompany, searchRequest, nameof(StatsInterventionsCompanyAsync), cancelToken), r => r.StatsInterventionsCompany);

        /// <summary>
        /// Keeps only StatsInterventionsUser from the reply.
        /// </summary>
        public async Task<ApiResult<StatInterventionUserToList>> StatsInterventionsUserAsync(StatsInterventionsUserRequest searchRequest, CancellationToken cancelToken)
            => MapResult(await PostRouteAsync<StatsInterventionsUserResponse>(ERPRoutes.StatsController, ERPRoutes.StatsInterventionsUser, searchRequest, nameof(StatsInterventionsUserAsync), cancelToken), r => r.StatsInterventionsUser);

        /// <summary>
        /// Keeps only StatsFacturation from the response.
        /// </summary>
        public async Task<ApiResult<StatFacturationToList>> StatsFacturationAsync(StatsFacturationRequest searchRequest, CancellationToken cancelToken)
            => MapResult(await PostRouteAsync<StatsFacturationResponse>(ERPRoutes.StatsController, ERPRoutes.StatsFacturation, searchRequest, nameof(StatsFacturationAsync), cancelToken), r => r.StatsFacturation);

        #region Fichiers
        /// <summary>
        /// Télécharge le contenu d'un fichier (en clair) par la route de téléchargement du framework.
        /// </summary>
        public async Task<ApiResult<byte[]?>> AppFile_DownloadByIdAsync(int appFileId)
        {
            // Only HttpRequestException is caught; other exceptions, such as a cancelled or
            // timed-out request, propagate to the caller.
            try
            {
                // Goes straight through _http to the framework's Routes, not ERPRoutes, so that
                // the body can be read as raw bytes. `using` disposes the response once the method
                // returns.
                using var response = await _http.PostAsJsonAsync(Routes.Combine(Routes.FileController, Routes.AppFile_Download), new AppFile_DownloadRequest { AppFileId = appFileId });
                // The HTTP status is copied as it stands, so a 404 from the server comes back as
                // StatusCode 404 with IsSuccess false.
                var result = new ApiResult<byte[]?> { StatusCode = (int)response.StatusCode, IsSuccess = response.IsSuccessStatusCode };
                // On success the body is the file content; otherwise the body text becomes
                // ErrorMessage.
                if (result.IsSuccess) result.Data = await response.Content.ReadAsByteArrayAsync();
                else result.ErrorMessage = await response.Content.ReadAsStringAsync();
                // Both outcomes go through LogOnFailure with a label that includes the id, and its
                // return value is what the caller receives.
                return LogOnFailure(result, $"{nameof(AppFile_DownloadByIdAsync)} (id={appFileId})");
            }
            catch (HttpRequestException ex)
            {
                // A transport failure means no response exists, so there is no status to copy.
                _logger.Error(ex, "Serveur API injoignable.");
                // A failure carrying status 503 is returned in place of a server status.
                return ApiResult<byte[]?>.Failure("Le serveur est indisponible.", 503);
            }
        }

        /// <summary>
        /// Télécharge le fichier puis l'ouvre avec l'application associée à son extension.
        /// </summary>
        public async Task<ApiResult<bool>> DownloadAndOpenFileAsync(int appFileId, string fileName = "", string extension = ".pdf")
        {
            // Reuses the download call, so its logging and 503 handling apply here too.
            var download = await AppFile_DownloadByIdAsync(appFileId);
            // A success carrying null Data is also treated as failure; the download's status and
            // message are passed on.
            if (!download.IsSuccess || download.Data == null)
                return new ApiResult<bool> { IsSuccess = false, StatusCode = download.StatusCode, ErrorMessage = download.ErrorMessage };

            // A blank name falls back to the id, so id 42 gives "42.pdf". ChangeExtension replaces
            // the last extension, so "Devis D.17" becomes "Devis D.pdf".
            OpenFile(Path.ChangeExtension(string.IsNullOrWhiteSpace(fileName) ? appFileId.ToString() : fileName, extension), download.Data);
            // Returns true once the file has been handed to the shell.
            return ApiResult<bool>.Ok(true);
        }

        /// <summary>
        /// Forces a .pdf extension on the given name, then writes and opens the file like
        /// DownloadAndOpenFileAsync.
        /// </summary>
        public void OpenByteArrayAsPdf(string fileName, byte[] data)
            => OpenFile(Path.ChangeExtension(fileName, ".pdf"), data);

        /// <summary>
        /// Écrit le contenu dans le dossier temporaire et l'ouvre avec le programme du système.
        /// </summary>
        private static void OpenFile(string fileName, byte[] data)
        {
            // GetFileName strips any directory part of the name, so the file lands directly in the
            // temp folder.
            var path = Path.Combine(Path.GetTempPath(), Path.GetFileName(fileName));
            // WriteAllBytes replaces any existing temp file with the same name.
            File.WriteAllBytes(path, data);
            // UseShellExecute = true lets the system open the file with the program associated
            // with its extension; without it, Process.Start would try to run the path as an
            // executable.
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
        #endregion
    }
}
