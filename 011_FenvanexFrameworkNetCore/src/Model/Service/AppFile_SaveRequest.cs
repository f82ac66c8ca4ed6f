/*
 * Refers to a temporary file by GUID and supplies its hash, original name and comment for saving.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public class AppFile_SaveRequest
    {
        #region Properties

        public string? TempFileGUID { get; set; }
        public string? FileHash { get; set; }
        public string? OriginalFileName { get; set; }
        public string? Comment { get; set; }

        #endregion
    }
}
