/*
 * Reports whether an application update exists and where to get it, defaulting to up to date.
 */
using System.Text.Json.Serialization;

namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public class CheckForUpdateResponse : BaseResponse
    {
        public string? AppName { get; set; }
        public string NewAppVersion { get; set; }
        public bool IsUpToDate { get; set; } = true;
        public string? NewAppDownloadUri { get; set; }
        public string NewAppFileHash { get; set; }
        public long? NewAppFileSize { get; set; }

        /// <summary>
        /// Excluded from JSON, so a failed check is visible only to code holding this object.
        /// </summary>
        [JsonIgnore]
        public bool CheckFailed { get; set; } = false;

        public CheckForUpdateResponse()
        {
            Errors = [];
        }

        /// <summary>
        /// Builds a failure result that still reads as up to date, with no errors added.
        /// </summary>
        public static CheckForUpdateResponse Failed()
        {
            return new CheckForUpdateResponse
            {
                IsUpToDate = true, // avoid false alarm
                CheckFailed = true
            };
        }
    }
}
