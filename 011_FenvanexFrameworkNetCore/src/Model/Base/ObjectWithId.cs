namespace Fenvanex.Framework.Net.Core.Model.Base
{
    /// <summary>
    /// Base of the list and edit DTOs: a nullable identifier, empty until the row is saved.
    /// </summary>
    public abstract class ObjectWithId
    {
        public int? Id { get; set; }
    }
}
