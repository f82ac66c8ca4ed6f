/*
 * Sends delete requests for several kinds of ERP records to an HTTP API and hands the API's answer
 * back to the caller. Each public method wraps one integer id in a DeleteRequest, posts it with
 * PostAsync to a two-segment route built by Routes.Combine, and returns the ApiResult unchanged.
 * The company, contrat, intervention, paratonnerre, planning observation and relance methods also
 * write a warning to _logger when IsSuccess is false. The devis, export, facture and reglement
 * methods return without logging.
 */
using Fenvanex.Framework.Net.Core.Logging;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.Services;
using DRADETO.ERP.Shared;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Shared.Model;
using global::Mapster;
using MapsterMapper;
using Microsoft.Extensions.Logging;
using System.IO.Compression;

namespace DRADETO.ERP.UI.Shared.Services
{
    public partial class ERPService : ApiService<BAuthenticatedUser>, IERPService
    {
        /// <summary>
        /// The HTTP client factory, account store and logger are passed unchanged to the ApiService
        /// base constructor, and nothing else is set up here.
        /// </summary>
        public ERPService(IHttpClientFactory factory, AccountStoreBase<BAuthenticatedUser> accountStore, IAppLogger<ERPService> logger)
            : base(factory, accountStore, logger) { }

        #region CompanyOperation
        /// <summary>Supprime une company.</summary>
        public async Task<ApiResult<DeleteResult?>> Company_DeleteAsync(int companyId)
        {
            // The id travels in the request body as a DeleteRequest, not in the URL. The result
            // type is a nullable DeleteResult, so a call can carry a null payload.
            var result = await PostAsync<DeleteResult?>(
                Fenvanex.Framework.Net.Core.Routes.Combine("company", "companydelete"),
                new DeleteRequest(companyId));

            // A failure is logged as a warning but not thrown or altered, so callers must still
            // check IsSuccess themselves. This message has no id, unlike the contrat,
            // intervention, paratonnerre and planning ones.
            if (!result.IsSuccess) _logger.Warn($"Échec métier delete Company: {result.ErrorMessage}");
            return result;
        }
        #endregion CompanyOperation

        #region ContratOperation
        /// <summary>Supprime un contrat.</summary>
        public async Task<ApiResult<DeleteResult?>> Contrat_DeleteAsync(int contratId)
        {
            // The second route segment, "contrat/delete", itself contains a slash, unlike the
            // single-word action segments used for company, devis or facture.
            var result = await PostAsync<DeleteResult?>(
                Fenvanex.Framework.Net.Core.Routes.Combine("contratcontroller", "contrat/delete"),
                new DeleteRequest(contratId));

            // The id is embedded in the warning so that a failed deletion can be traced back to
            // its record in the logs.
            if (!result.IsSuccess) _logger.Warn($"Échec métier Contrat_DeleteAsync (id={contratId}) : {result.ErrorMessage}");
            return result;
        }
        #endregion ContratOperation

        #region DevisOperation
        /// <summary>Supprime un devis.</summary>
        public async Task<ApiResult<DeleteResult>> Devis_DeleteAsync(int devisId)
        {
            // The awaited ApiResult is returned directly with no logging, and DeleteResult is not
            // nullable here, so a failure shows only through the returned result.
            return await PostAsync<DeleteResult>(
                Fenvanex.Framework.Net.Core.Routes.Combine("deviscontroller", "devisdelete"),
                new DeleteRequest(devisId));
        }
        #endregion DevisOperation

        #region ExportComptaOperation
        /// <summary>Supprime un export comptable.</summary>
        public async Task<ApiResult<DeleteResult>> ExportCompta_DeleteAsync(int exportId)
        {
            // This follows the devis pattern: the export id is posted under
            // "exportcomptacontroller"/"exportcomptadelete" and no warning is written on failure.
            return await PostAsync<DeleteResult>(
                Fenvanex.Framework.Net.Core.Routes.Combine("exportcomptacontroller", "exportcomptadelete"),
                new DeleteRequest(exportId));
        }
        #endregion ExportComptaOperation

        #region FactureOperation
        /// <summary>Supprime une facture.</summary>
        public async Task<ApiResult<DeleteResult>> Facture_DeleteAsync(int factureId)
        {
            // Facture deletion also returns the raw result without logging, so the caller alone
            // decides how to report a failure.
            return await PostAsync<DeleteResult>(
                Fenvanex.Framework.Net.Core.Routes.Combine("facturecontroller", "facturedelete"),
                new DeleteRequest(factureId));
        }
        #endregion FactureOperation

        #region InterventionOperation
        /// <summary>Supprime une intervention.</summary>
        public async Task<ApiResult<DeleteResult?>> Intervention_DeleteAsync(int interventionId)
        {
            // Like the contrat method, this uses a slashed action segment and logs the id when the
            // call fails.
            var result = await PostAsync<DeleteResult?>(
                Fenvanex.Framework.Net.Core.Routes.Combine("interventioncontroller", "intervention/delete"),
                new DeleteRequest(interventionId));

            if (!result.IsSuccess) _logger.Warn($"Échec métier Intervention_DeleteAsync (id={interventionId}) : {result.ErrorMessage}");
            return result;
        }
        #endregion InterventionOperation

        #region ParatonnerreOperation
        /// <summary>Supprime un paratonnerre.</summary>
        public async Task<ApiResult<DeleteResult?>> Paratonnerre_DeleteAsync(int paratonnerreId)
        {
            // Paratonnerre deletion is routed under "sitecontroller", so a change to that
            // controller's routes also affects this call.
            var result = await PostAsync<DeleteResult?>(
                Fenvanex.Framework.Net.Core.Routes.Combine("sitecontroller", "paratonnerre/delete"),
                new DeleteRequest(paratonnerreId));

            if (!result.IsSuccess) _logger.Warn($"Échec métier Paratonnerre_DeleteAsync (id={paratonnerreId}) : {result.ErrorMessage}");
            return result;
        }
        #endregion ParatonnerreOperation

        #region PlanningOperation
        /// <summary>Supprime une observation de planning.</summary>
        public async Task<ApiResult<DeleteResult?>> PlanningObservation_DeleteAsync(int planningObservationId)
        {
            // The planning observation id is posted under "planningcontroller" with the action
            // "planningobservation/delete".
            var result = await PostAsync<DeleteResult?>(
                Fenvanex.Framework.Net.Core.Routes.Combine("planningcontroller", "planningobservation/delete"),
                new DeleteRequest(planningObservationId));

            if (!result.IsSuccess) _logger.Warn($"Échec métier PlanningObservation_DeleteAsync (id={planningObservationId}) : {result.ErrorMessage}");
            return result;
        }
        #endregion PlanningOperation

        #region ReglementOperation
        /// <summary>Supprime un règlement.</summary>
        public async Task<ApiResult<DeleteResult>> Reglement_DeleteAsync(int reglementId)
        {
            // Reglement deletion returns the non-nullable result directly, with no warning on
            // failure.
            return await PostAsync<DeleteResult>(
                Fenvanex.Framework.Net.Core.Routes.Combine("reglementcontroller", "reglementdelete"),
                new DeleteRequest(reglementId));
        }
        #endregion ReglementOperation

        #region RelanceOperation
        /// <summary>Supprime des paramètres de relance.</summary>
        public async Task<ApiResult<DeleteResult?>> RelanceParametres_DeleteAsync(int relanceParametresId)
        {
            var result = await PostAsync<DeleteResult?>(
                Fenvanex.Framework.Net.Core.Routes.Combine("relancecontroller", "relanceparametresdelete"),
                new DeleteRequest(relanceParametresId));

            // This warning has neither the id nor the word "métier" that the other warnings use,
            // so a log search on that word will miss it.
            if (!result.IsSuccess) _logger.Warn($"Échec RelanceParametres_DeleteAsync : {result.ErrorMessage}");
            return result;
        }
        #endregion RelanceOperation
    }
}
