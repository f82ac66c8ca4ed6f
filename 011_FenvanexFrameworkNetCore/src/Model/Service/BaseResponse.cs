/*
 * Base for responses that gather errors; success is simply the absence of any entry in Errors.
 */
using static Fenvanex.Framework.Net.Core.Model.Enums;

namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public abstract class BaseResponse
    {
        /// <summary>
        /// Both flags are computed from Errors on each read.
        /// </summary>
        public bool HasErrors => Errors.Any();
        public bool IsSuccess => !HasErrors;

        public void AddError(ErrorCode code, string message) => Errors.Add(new ServiceError(code, message));
        public List<ServiceError> Errors { get; set; } = [];

    }
}
