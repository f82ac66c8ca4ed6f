using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Fenvanex.Framework.Net.UI.Core.Model;
using Mapster;
using R = DRADETO.ERP.Shared.ERPRoutes;

namespace DRADETO.ERP.UI.Shared.Services
{
    public partial class ERPService
    {
        // ---- Client ----

        public Task<ApiResult<ClientSearchResponse?>> Clients_SearchAsync(ClientSearchRequest searchRequest, CancellationToken cancelToken)
            => Post<ClientSearchResponse?>(R.ClientController, R.Clients_Search, searchRequest, cancelToken);

        public Task<ApiResult<ClientSearchByIdResponse?>> Clients_SearchByIdsAsync(ClientSearchByIdRequest searchRequest, CancellationToken cancelToken)
            => Post<ClientSearchByIdResponse?>(R.ClientController, R.Clients_SearchByIds, searchRequest, cancelToken);

        public Task<ApiResult<BClientToEdit?>> Client_GetForEditAsync(int clientId)
            => GetForEdit<ClientToEdit, BClientToEdit>(R.ClientController, R.Client_GetForEdit, new() { [nameof(clientId)] = clientId });

        public Task<ApiResult<int?>> Client_EditAsync(BClientToEdit client)
            => Post<int?>(R.ClientController, R.Client_Edit, client.Adapt<ClientToEdit>());

        public Task<ApiResult<bool?>> Client_CheckSiretExists(int? clientId, string siret)
            => Get<bool?>(R.ClientController, R.Client_CheckSiretExists, new() { [nameof(clientId)] = clientId, [nameof(siret)] = siret });

        public Task<ApiResult<bool?>> Client_CheckCodeClientExists(int? clientId, string codeClient)
            => Get<bool?>(R.ClientController, R.Client_CheckCodeClientExists, new() { [nameof(clientId)] = clientId, [nameof(codeClient)] = codeClient });

        public Task<ApiResult<bool?>> Client_CheckCodeComptaExists(int? clientId, string codeCompta)
            => Get<bool?>(R.ClientController, R.Client_CheckCodeComptaExists, new() { [nameof(clientId)] = clientId, [nameof(codeCompta)] = codeCompta });

        // ---- Types de client, listes de référence ----

        public Task<ApiResult<List<ClientTypeToList>?>> ClientTypes_GetList()
            => Get<List<ClientTypeToList>?>(R.ClientController, R.ClientTypes_GetList);

        /// <summary>Liste vide si l'appel échoue (l'échec est journalisé).</summary>
        public async Task<List<BClientTypeToEdit>> ClientTypes_GetAllForEdit()
            => (await Get<List<ClientTypeToEdit>>(R.ClientController, R.ClientTypes_GetAllForEdit)).Data?.Adapt<List<BClientTypeToEdit>>() ?? [];

        public Task<ApiResult<int?>> ClientTypes_EditAll(List<BClientTypeToEdit> clientTypes)
            => Post<int?>(R.ClientController, R.ClientTypes_EditAll, clientTypes.Adapt<List<ClientTypeToEdit>>());

        public Task<ApiResult<List<string>?>> Civilites_GetList()
            => Get<List<string>?>(R.ClientController, R.Civilites_GetList);

        public Task<ApiResult<List<string>?>> FormesJuridiques_GetList()
            => Get<List<string>?>(R.ClientController, R.FormesJuridiques_GetList);

        public Task<ApiResult<List<string>?>> Fonctions_GetList()
            => Get<List<string>?>(R.ClientController, R.Fonctions_GetList);

        // ---- Contacts (seuls, d'un client, d'un site) ----

        public Task<ApiResult<ContactSearchResponse?>> Contacts_Search(ContactSearchRequest searchRequest, CancellationToken cancelToken)
            => Post<ContactSearchResponse?>(R.ContactController, R.Contacts_Search, searchRequest, cancelToken);

        public Task<ApiResult<BContactToEdit?>> Contact_GetForEditAsync(int contactId)
            => GetForEdit<ContactToEdit, BContactToEdit>(R.ContactController, R.Contact_GetForEdit, new() { [nameof(contactId)] = contactId });

        public Task<ApiResult<int?>> Contact_EditAsync(BContactToEdit contact)
            => Post<int?>(R.ContactController, R.Contact_Edit, contact.Adapt<ContactToEdit>());

        public Task<ApiResult<ClientContactSearchResponse?>> ClientContacts_Search(ClientContactSearchRequest searchRequest, CancellationToken cancelToken)
            => Post<ClientContactSearchResponse?>(R.ContactController, R.ClientContacts_Search, searchRequest, cancelToken);

        public Task<ApiResult<BClientContactToEdit?>> ClientContact_GetForEditAsync(int clientId, int contactId)
            => GetForEdit<ClientContactToEdit, BClientContactToEdit>(R.ContactController, R.ClientContact_GetForEdit, new() { [nameof(clientId)] = clientId, [nameof(contactId)] = contactId });

        public Task<ApiResult<int?>> ClientContact_EditAsync(BClientContactToEdit clientContact)
            => Post<int?>(R.ContactController, R.ClientContact_Edit, clientContact.Adapt<ClientContactToEdit>());

        public Task<ApiResult<bool>> ClientContact_SetParDefautAsync(int clientId, int contactId)
            => PostQuery<bool>(R.ContactController, R.ClientContact_SetParDefaut, new() { [nameof(clientId)] = clientId, [nameof(contactId)] = contactId });

        public Task<ApiResult<SiteContactSearchResponse?>> SiteContacts_Search(SiteContactSearchRequest searchRequest, CancellationToken cancelToken)
            => Post<SiteContactSearchResponse?>(R.ContactController, R.SiteContacts_Search, searchRequest, cancelToken);

        public Task<ApiResult<BSiteContactToEdit?>> SiteContact_GetForEditAsync(int siteId, int contactId)
            => GetForEdit<SiteContactToEdit, BSiteContactToEdit>(R.ContactController, R.SiteContact_GetForEdit, new() { [nameof(siteId)] = siteId, [nameof(contactId)] = contactId });

        public Task<ApiResult<int?>> SiteContact_EditAsync(BSiteContactToEdit SiteContact)
            => Post<int?>(R.ContactController, R.SiteContact_Edit, SiteContact.Adapt<SiteContactToEdit>());

        public Task<ApiResult<bool>> SiteContact_SetParDefautAsync(int siteId, int contactId)
            => PostQuery<bool>(R.ContactController, R.SiteContact_SetParDefaut, new() { [nameof(siteId)] = siteId, [nameof(contactId)] = contactId });

        // ---- Adresses, configuration des départements ----

        public Task<ApiResult<int?>> Adresse_EditAsync(BAdresseToEdit adresse)
            => Post<int?>(R.AdresseController, R.Adresse_Edit, adresse.Adapt<AdresseToEdit>());

        public Task<ApiResult<GeocodingResult?>> Adresse_GeocodeAsync(string query, string index)
            => Get<GeocodingResult?>(R.AdresseController, R.Adresse_Geocode, new() { [nameof(query)] = query, [nameof(index)] = index });

        public Task<ApiResult<List<DepartementConfigurationToList>?>> DepartementConfigurations_GetAll(int companyId, CancellationToken cancelToken)
            => Get<List<DepartementConfigurationToList>?>(R.AdresseController, R.DepartementConfigurations_GetAll, new() { [nameof(companyId)] = companyId }, cancelToken);

        public async Task<ApiResult<List<BDepartementConfigurationToEdit>?>> DepartementConfigurations_GetAllToEdit(int companyId, CancellationToken cancelToken)
            => Select(await Get<List<DepartementConfigurationToEdit>>(R.AdresseController, R.DepartementConfigurations_GetAllToEdit, new() { [nameof(companyId)] = companyId }, cancelToken),
                d => d.Adapt<List<BDepartementConfigurationToEdit>>());

        public Task<ApiResult<BDepartementConfigurationToEdit?>> DepartementConfiguration_GetForEditAsync(int departementConfigurationId)
            => GetForEdit<DepartementConfigurationToEdit, BDepartementConfigurationToEdit>(R.AdresseController, R.DepartementConfiguration_GetForEdit,
                new() { [nameof(departementConfigurationId)] = departementConfigurationId });

        public Task<ApiResult<int?>> DepartementConfiguration_EditAsync(BDepartementConfigurationToEdit departementConfiguration)
            => Post<int?>(R.AdresseController, R.DepartementConfiguration_Edit, departementConfiguration.Adapt<DepartementConfigurationToEdit>());
    }
}
