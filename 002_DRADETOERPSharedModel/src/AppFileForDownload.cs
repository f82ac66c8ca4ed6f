/*
 * Describes a stored file offered for download: its identity, size, checksum, dates, names and
 * extension, plus where it sits in storage. The full storage path is derived on each read from the
 * directory path and the stored name.
 */
using System.IO;

namespace DRADETO.ERP.Shared.Model;

/// <summary>
/// Modèle de données pour le téléchargement d'un fichier ERP
/// </summary>
public class AppFileForDownload
{
    public Int32? Id { get; set; }
    public Int32? StorageDirectoryId { get; set; }
    public Int64? Size { get; set; }
    public String? Checksum { get; set; }
    public DateTime? CreatedDate { get; set; }
    public String? Extension { get; set; }
    public String? Name { get; set; }
    public String? StorageName { get; set; }
    public Int32? EncryptionKeySize { get; set; }
    public String? StorageDirectoryPath { get; set; }
    public String? StorageFilePath
    {
        get
        {
            // Null parts become empty strings before Path.Combine, so a null directory with
            // StorageName "a.bin" gives "a.bin", and both null give an empty string.
            return Path.Combine(StorageDirectoryPath ?? "", StorageName ?? "");
        }
    }
}
