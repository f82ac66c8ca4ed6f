using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using Mapster;
using R = DRADETO.ERP.Shared.ERPRoutes;

namespace DRADETO.ERP.UI.Shared.Services
{
    public partial class ERPService
    {
        // ---- Utilisateurs ERP ----

        public Task<ApiResult<UserSearchResponse?>> ErpUsers_Search(ErpUsersSearchRequest searchRequest, CancellationToken cancelToken)
            => Post<UserSearchResponse?>(R.UserController, R.ERPUser_Search, searchRequest, cancelToken);

        public Task<ApiResult<BERPUserToEdit?>> User_GetForEdit(int userId)
            => GetForEdit<ERPUserToEdit, BERPUserToEdit>(R.UserController, R.ERPUser_GetForEdit, new() { [nameof(userId)] = userId });

        public Task<ApiResult<int?>> User_Edit(BERPUserToEdit user)
            => Post<int?>(R.UserController, R.ERPUser_Edit, user.Adapt<ERPUserToEdit>());

        /// <summary>Liste vide si l'appel échoue (l'échec est journalisé).</summary>
        public async Task<List<BUserLdap>> User_LdapSearchAsync(LdapUsersSearchRequest searchRequest, CancellationToken cancelToken)
            => (await Post<LdapUsersSearchResponse>(R.UserController, R.User_LdapUsersSearch, searchRequest, cancelToken)).Data?.Items?.Adapt<List<BUserLdap>>() ?? [];

        public Task<ApiResult<UserCodesPostauxInterventionsResponse?>> User_GetCodesPostauxInterventions(UserCodesPostauxInterventionsRequest request, CancellationToken cancelToken = default)
            => Post<UserCodesPostauxInterventionsResponse?>(R.UserController, R.User_GetCodesPostauxInterventions, request, cancelToken);

        // ---- Notifications push ----

        public Task SubscribePushAsync(WebPushSubscriptionDto subscription)
            => Post<bool?>(R.NotificationController, R.Notifications_Subscribe, subscription);

        public Task UnsubscribePushAsync(string endpoint)
            => PostQuery<bool?>(R.NotificationController, R.Notifications_Unsubscribe, new() { [nameof(endpoint)] = endpoint });
    }
}
