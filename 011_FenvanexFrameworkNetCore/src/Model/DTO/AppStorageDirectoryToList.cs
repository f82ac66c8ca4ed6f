namespace Fenvanex.Framework.Net.Core.Model.DTO
{
    /// <summary>
    /// A folder where uploaded files are stored; one is the default.
    /// </summary>
    public class AppStorageDirectoryToList
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public bool IsDefault { get; set; }
        public bool IsActive { get; set; }
    }
}
