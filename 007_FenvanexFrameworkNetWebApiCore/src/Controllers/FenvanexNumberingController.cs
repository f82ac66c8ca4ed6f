/*
 * Exposes numbering operations as HTTP endpoints under the "numberingcontroller" prefix, for
 * example "numberingcontroller/numberingsearch". Each action hands its input unchanged to the
 * method of the same name on _dataRepository, inherited from the authorized base controller, and
 * wraps the result in 200 OK. Any exception from the repository goes to
 * HandleExceptionInController, and its result becomes the response. The class is abstract and
 * generic over the user and settings types, so a concrete subclass fixes them and inherits the
 * routes. Every action is virtual so a subclass can replace it.
 */
using Microsoft.AspNetCore.Mvc;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using Microsoft.Extensions.Options;
using Fenvanex.Framework.Net.Data.Core;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.WebApi.Core.Authentication;

namespace Fenvanex.Framework.Net.WebApi.Core.Controllers
{
    /// <summary>
    /// Route prefix shared by every action below; each action's own template is appended to it.
    /// </summary>
    [Route("numberingcontroller")]
    public abstract class FenvanexNumberingController<TAuthenticatedUser, TSettings> :
        FenvanexBaseControllerAuthorized<TAuthenticatedUser, TSettings>
        where TAuthenticatedUser : AuthenticatedUserBase where TSettings : WebApiSettingsBase, new()
    {
        protected FenvanexNumberingController(
            IAppLogger logger,
            IOptionsSnapshot<TSettings> settings,
            IDbAppRepositoryBase<TAuthenticatedUser> dataRepository,
            ITokenManager<TSettings, TAuthenticatedUser> tokenManager)
                : base(logger, settings, dataRepository, tokenManager)
        {
        }

        [HttpPost("numberingsearch")]
        public virtual async Task<ActionResult<NumberingSearchResponse>> Numbering_SearchAsync(NumberingSearchRequest request)
        {
            try
            {
                NumberingSearchResponse response = await _dataRepository.Numbering_SearchAsync(request);
                return Ok(response);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        /// <summary>
        /// The only GET action here; numberingId is a simple type, so it binds from the query
        /// string or route values rather than the body.
        /// </summary>
        [HttpGet("numberinggetforedit")]
        public virtual async Task<ActionResult<AppNumberingToEdit?>> Numbering_GetForEdit(int numberingId)
        {
            try
            {
                // A null result is still sent through Ok, and ASP.NET Core's default formatters
                // answer a null object result with 204 No Content.
                AppNumberingToEdit? appnumbertoedit = await _dataRepository.Numbering_GetForEditAsync(numberingId);
                return Ok(appnumbertoedit);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        [HttpPost("numberingedit")]
        public virtual async Task<ActionResult<int?>> Numbering_Edit(AppNumberingToEdit numbering)
        {
            try
            {
                // The repository's id, possibly null, is returned as is, with no check that an
                // edit actually happened.
                int? newNumberingId = await _dataRepository.Numbering_EditAsync(numbering);
                return Ok(newNumberingId);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        [HttpPost("numberinggetdocumentnumber")]
        public virtual async Task<ActionResult<NumberingGetDocumentNumberResponse>> Numbering_GetDocumentNumberAsync(NumberingGetDocumentNumberRequest request)
        {
            try
            {
                // The document number is produced entirely by the repository; the controller adds
                // no locking or retry around it.
                NumberingGetDocumentNumberResponse response = await _dataRepository.Numbering_GetDocumentNumberAsync(request);
                return Ok(response);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }

        [HttpPost("numberingsetcounter")]
        public virtual async Task<ActionResult<NumberingSetCounterResponse>> Numbering_SetCounterAsync(NumberingSetCounterRequest request)
        {
            try
            {
                // The counter update is likewise delegated wholly to the repository, so any check
                // on the requested value lives there.
                NumberingSetCounterResponse response = await _dataRepository.Numbering_SetCounterAsync(request);
                return Ok(response);
            }
            catch (Exception ex)
            {
                return HandleExceptionInController(ex);
            }
        }
    }
}
