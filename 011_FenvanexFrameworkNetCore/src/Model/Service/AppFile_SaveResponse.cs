/*
 * Returns the saved file's id as a nullable int.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public class AppFile_SaveResponse
    {
        #region Properties

        public int? AppFileId { get; set; }

        #endregion
    }
}
