/*
 * Exposes HTTP endpoints for companies, company reports and company RIBs. Each action forwards its
 * input to one call on the inherited _dataRepository, wraps whatever comes back in Ok, and hands
 * any exception to the base helper HandleExceptionInController. The class is abstract and generic,
 * so a concrete subclass supplies the authenticated-user and settings types and inherits every
 * action, each of which it may override.
 */
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.WebApi.Core.Authentication;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using Fenvanex.Framework.Net.Data.Core;
using Microsoft.Extensions.Options;
using Fenvanex.Framework.Net.Core.Logging;
using Microsoft.AspNetCore.Mvc;

namespace Fenvanex.Framework.Net.WebApi.Core.Controllers
{
    /// <summary>
    /// Each action's template is appended to this prefix, so searching companies is reached at
    /// company/companiessearch.
    /// </summary>
    [Route("company")]
    public abstract class FenvanexCompanyController<TAuthenticatedUser, TSettings> : FenvanexBaseControllerAuthorized<TAuthenticatedUser, TSettings>
                                                                      where TAuthenticatedUser : AuthenticatedUserBase
                                                                      where TSettings : WebApiSettingsBase, new()
    {

        /// <summary>
        /// Keeps no state of its own and passes all four dependencies to the base class, which
        /// provides the _dataRepository used by every action.
        /// </summary>
        protected FenvanexCompanyController
        (
            IAppLogger logger,
            IOptionsSnapshot<TSettings> settings,
            IDbAppRepositoryBase<TAuthenticatedUser> dataRepository,
            ITokenManager<TSettings, TAuthenticatedUser> tokenManager
        ) : base(logger, settings, dataRepository, tokenManager)
        { }

        #region AppCompany
        [HttpPost("companiessearch")]
        public virtual async Task<ActionResult<CompanySearchResponse>> Companies_Search(CompanySearchRequest request)
        {
            try
            {
                // The repository already returns the full response type, so it is passed through
                // without any reshaping.
                var result = await _dataRepository.Companies_Search(request);
                return Ok(result);
            }
            catch (Exception ex)
            {
                // Any exception from the repository call becomes whatever ActionResult the base
                // helper builds, so callers never see an unhandled error from this action.
                return HandleExceptionInController(ex);
            }
        }


        /// <summary>
        /// companyId is a simple type and the template has no route parameter for it, so it binds
        /// from the query string.
        /// </summary>
        [HttpGet("companygetforedit")]
        public virtual async Task<ActionResult<AppCompanyToEdit?>> Company_GetForEdit(int companyId)
        {
            try
            {
                var result = await _dataRepository.Company_GetForEdit(companyId);
                // The result is nullable, and with the default output formatters a null value is
                // sent as 204 No Content rather than a JSON body.
                return Ok(result);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }


        [HttpPost("companyedit")]
        public virtual async Task<ActionResult<int?>> Company_Edit(AppCompanyToEdit company)
        {
            try
            {
                // The nullable int produced by the repository is returned unchanged; this
                // controller adds no meaning to it.
                var result = await _dataRepository.Company_Edit(company);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        [HttpPost("companydelete")]
        public virtual async Task<ActionResult<DeleteResult?>> Company_Delete(DeleteRequest deleteRequest)
        {
            try
            {
                // Only ItemIdToDelete is forwarded to the repository; any other member of
                // DeleteRequest is ignored here.
                var result = await _dataRepository.Company_Delete(deleteRequest.ItemIdToDelete);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }
        #endregion

        #region AppCompanyReport
        [HttpPost("companyreportssearch")]
        public virtual async Task<ActionResult<CompanyReportSearchResponse>> CompanyReports_Search(CompanyReportSearchRequest request)
        {
            try
            {
                var result = await _dataRepository.CompanyReports_Search(request);
                // Unlike the other searches, the repository returns a bare collection, so the
                // response is assembled here. TotalItemsCount is the number of items actually
                // returned (three items give 3), not a total across pages, and a null result gives
                // Items null with a count of 0.
                return Ok(new CompanyReportSearchResponse { Items = result, TotalItemsCount = result?.Count ?? 0 });
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }


        /// <summary>
        /// A report is identified by the pair of companyId and reportType, both read from the query
        /// string.
        /// </summary>
        [HttpGet("companyreportgetforedit")]
        public virtual async Task<ActionResult<AppCompanyReportToEdit?>> CompanyReport_GetForEdit(int companyId, short reportType)
        {
            try
            {
                var result = await _dataRepository.CompanyReport_GetForEdit(companyId, reportType);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }


        [HttpPost("companyreportedit")]
        public virtual async Task<ActionResult> CompanyReport_Edit(AppCompanyReportToEdit companyReport)
        {
            try
            {
                await _dataRepository.CompanyReport_Edit(companyReport);
                // The repository returns nothing, so success is a 200 with an empty body.
                return Ok();
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        /// <summary>
        /// Unlike the other deletes, this one is a GET keyed by companyId and reportType from the
        /// query string instead of a DeleteRequest body.
        /// </summary>
        [HttpGet("companyreportdelete")]
        public virtual async Task<ActionResult<DeleteResult?>> CompanyReport_Delete(int companyId, short reportType)
        {
            try
            {
                var result = await _dataRepository.CompanyReport_Delete(companyId, reportType);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }
        #endregion

        #region AppCompanyRIB
        [HttpPost("companyribssearch")]
        public virtual async Task<ActionResult<CompanyRIBSearchResponse>> CompanyRIBs_Search(CompanyRIBSearchRequest request)
        {
            try
            {
                var result = await _dataRepository.CompanyRIBs_Search(request);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }


        [HttpGet("companyribgetforedit")]
        public virtual async Task<ActionResult<AppCompanyRIBToEdit?>> CompanyRIB_GetForEdit(int companyRIBId)
        {
            try
            {
                var result = await _dataRepository.CompanyRIB_GetForEdit(companyRIBId);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }


        [HttpPost("companyribedit")]
        public virtual async Task<ActionResult<int?>> CompanyRIB_Edit(AppCompanyRIBToEdit companyRIB)
        {
            try
            {
                // As with companies, the repository's nullable int is returned as is.
                var result = await _dataRepository.CompanyRIB_Edit(companyRIB);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        [HttpPost("companyribdelete")]
        public virtual async Task<ActionResult<DeleteResult?>> CompanyRIB_Delete(DeleteRequest deleteRequest)
        {
            try
            {
                // As in Company_Delete, only ItemIdToDelete is passed on.
                var result = await _dataRepository.CompanyRIB_Delete(deleteRequest.ItemIdToDelete);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }
        #endregion
    }
}
