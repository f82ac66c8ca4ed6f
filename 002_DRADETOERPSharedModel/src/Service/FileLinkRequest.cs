/*
 * Links the app file AppFileId to the client ClientId; both ids are non-nullable and read 0 if
 * unset.
 */
namespace DRADETO.ERP.Shared.Model.Service;

public class FileLinkRequest
{
    public int ClientId { get; set; }
    public int AppFileId { get; set; }
}
