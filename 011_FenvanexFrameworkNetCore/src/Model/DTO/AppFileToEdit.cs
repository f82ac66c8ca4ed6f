/*
 * Describes one stored file: its directory, size, checksum, creation date, extension, names and
 * comment, plus an encryption key size; every property is nullable.
 */
namespace Fenvanex.Framework.Net.Core.Model.DTO
{
    public class AppFileToEdit
    {
        public int? Id { get; set; }
        public int? StorageDirectoryId { get; set; }
        public long? Size { get; set; }
        public string? Checksum { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string? Extension { get; set; }
        public string? Name { get; set; }
        public string? StorageName { get; set; }
        public string? Comment { get; set; }
        public int? EncryptionKeySize { get; set; }
    }
}
