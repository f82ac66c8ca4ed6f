/*
 * Names one item to delete by integer id; the parameterless constructor leaves the id 0 until it
 * is set.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public class DeleteRequest
    {
        #region Constructor

        public DeleteRequest() { }
        public DeleteRequest(int itemIdToDelete)
        {
            ItemIdToDelete = itemIdToDelete;
        }

        #endregion

        #region Properties

        public int ItemIdToDelete { get; set; }

        #endregion
    }
}
