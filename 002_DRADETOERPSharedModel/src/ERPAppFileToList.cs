using Fenvanex.Framework.Net.Core.Tools;
using Fenvanex.Framework.Net.Core.Model.Base;
namespace DRADETO.ERP.Shared.Model;

/// <summary>
/// Base row for stored files, with display helpers.
/// </summary>
public class ERPAppFileToList : ObjectWithId
{

    public string SizeDisplay { get { return Size?.BytesStringFormat(); } }

    public long? Size { get; set; }

    public DateTime? CreatedDate { get; set; }

    public string Extension { get; set; }

    public string Name { get; set; }
    /// <summary>
    /// Drops a leading dot so "doc" and ".pdf" give "doc.pdf". A null extension gives "doc.".
    /// </summary>
    public string FullNameDisplay { get { return Name + "." + Extension?.TrimStart('.'); } }

    public string Comment { get; set; }

    public Enums.Enums.FileType? FileType { get; set; }
    public string FileTypeDisplay { get { return Enums.Enums.FileType_GetDescription(FileType); } }

    /// <summary>
    /// Always true, since deleted files no longer exist in the table.
    /// </summary>
    public bool IsActive { get { return true;   } }// IsActive a été retiré de la bdd car le fichier est supprimé directement en bdd, ne reste que Supprime en Deleted

    public Enums.Enums.FileLinkType? FileLinkType { get; set; }
    public string FileLinkTypeDisplay { get { return Enums.Enums.FileLinkType_GetDescription(FileLinkType); } }
}
