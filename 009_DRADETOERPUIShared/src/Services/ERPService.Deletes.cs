/*
 * Sends delete requests to the backend API for company bank details, industrial sites, stock
 * locations, user groups, users, VAT entries and contract types. Each method wraps its id in a
 * DeleteRequest and posts it through the inherited PostAsync to a route built with Routes.Combine.
 * It logs a warning through _logger when the result is not successful, then returns the ApiResult
 * unchanged. None of the methods retries or translates a failure, so callers must inspect
 * IsSuccess themselves.
 */
using DRADETO.ERP.UI.Shared.Model;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.Services;
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Logging;
using Mapster;
using Fenvanex.Framework.Net.Core.Extensions;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Core.Model.DTO;
using System.Security.Cryptography;
using Fenvanex.Framework.Net.Core.Model.LDAP;
using System.Net.Http.Headers;
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.UI.Shared.Services;

public partial class ERPService : ApiService<BAuthenticatedUser>, IERPService
{
	#region Companies

	#region Company

    /// <summary>
    /// Supprime une RIB (coordonnées bancaires) d'une société.
    /// </summary>
    public async Task<ApiResult<DeleteResult?>> Rib_DeleteAsync(int id)
    {
        // Deletion is sent as a POST with the id in a DeleteRequest body, not as an HTTP DELETE;
        // the pattern repeats in every method below.
        var result = await PostAsync<DeleteResult?>(Routes.Combine("company", "companyribdelete"), new DeleteRequest(id));

        // Only failures are logged; the result is returned as is either way, so the caller still
        // sees ErrorMessage.
        if (!result.IsSuccess)
        {
            _logger.Warn($"Échec Rib_DeleteAsync (id={id}) : {result.ErrorMessage}");
        }

        return result;
    }

	#endregion

	#region Site


	/// <summary>
	/// Supprime un site industriel.
	/// </summary>
	public async Task<ApiResult<DeleteResult?>> Site_DeleteAsync(int siteId)
	{
		var deleteRequest = new DeleteRequest(siteId);
		// Here the second route segment contains a slash, as the contract-type route does, while
		// the other delete routes use a single word.
		var result = await PostAsync<DeleteResult?>(Routes.Combine("sitecontroller", "site/delete"), deleteRequest);

		if (!result.IsSuccess)
		{
			_logger.Warn($"Échec métier Site_DeleteAsync (id={siteId}) : {result.ErrorMessage}");
		}
		return result;
	}
	#endregion

	#endregion

	#region Stock

	/// <summary>
	/// Supprime un emplacement de stock.
	/// </summary>
	public async Task<ApiResult<DeleteResult?>> StockLocation_DeleteAsync(int id)
	{
		var deleteRequest = new DeleteRequest(id);
		var result = await PostAsync<DeleteResult?>(Routes.Combine("stockcontroller", "locationdelete"), deleteRequest);

		if (!result.IsSuccess)
		{
			_logger.Warn($"Échec métier StockLocation_DeleteAsync (id={id}) : {result.ErrorMessage}");
		}
		return result;
	}



	#endregion

	#region UserGroup

	public async Task<ApiResult<DeleteResult?>> UserGroup_Delete(int userGroupId)

	{
		var deleteRequest = new DeleteRequest(userGroupId);
		var result = await PostAsync<DeleteResult?>(Routes.Combine("usergroup", "usergroupdelete"), deleteRequest);

		if (!result.IsSuccess)
		{
			// This warning names the operation but not the group id, as in User_Delete, so these
			// two logs carry less context than the rest.
			_logger.Warn($"Échec métier delete UserGroup: {result.ErrorMessage}");
		}
		return result;
	}

	#endregion

	#region User

	public async Task<ApiResult<DeleteResult?>> User_Delete(int userId)
	{
		var deleteRequest = new DeleteRequest(userId);
		var result = await PostAsync<DeleteResult?>(Routes.Combine("usercontroller", "userdelete"), deleteRequest);
		if (!result.IsSuccess)
		{
			_logger.Warn($"Échec métier delete User: {result.ErrorMessage}");
		}
		return result;
	}

	#endregion

	#region VAT

	public async Task<ApiResult<DeleteResult?>> Vat_DeleteAsync(int vatId)
	{
		var deleteRequest = new DeleteRequest(vatId);
		var result = await PostAsync<DeleteResult?>(Routes.Combine("vatcontroller", "vatdelete"), deleteRequest);

		if (!result.IsSuccess)
		{
			_logger.Warn($"Échec métier Vat_DeleteAsync (id={vatId}) : {result.ErrorMessage}");
		}
		return result;
	}

	#endregion

	#region Contrats

	/// <summary>
	/// Supprime un type de contrat.
	/// </summary>
	public async Task<ApiResult<DeleteResult?>> TypeContrat_DeleteAsync(int typeContratId)
	{
		var deleteRequest = new DeleteRequest(typeContratId);
		var result = await PostAsync<DeleteResult?>(Routes.Combine("contratcontroller", "typecontrat/delete"), deleteRequest);

		if (!result.IsSuccess)
		{
			_logger.Warn($"Échec métier TypeContrat_DeleteAsync (id={typeContratId}) : {result.ErrorMessage}");
		}
		return result;
	}

	#endregion
}
