/*
 * Returns a GUID and hash identifying an uploaded file.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public class FileUploadResponse
    {
        #region Properties

        public string? FileGUID { get; set; }
        public string? FileHash { get; set; }

        #endregion
    }
}
