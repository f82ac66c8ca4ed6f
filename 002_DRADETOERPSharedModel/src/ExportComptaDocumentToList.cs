/*
 * Lists one invoice's document for an accounting export, with optional export, number, file and
 * extension.
 */
namespace DRADETO.ERP.Shared.Model;

public class ExportComptaDocumentToList
{
    public int FactureId { get; set; }
    public int? ExportId { get; set; }
    public string? NumeroDocument { get; set; }
    public int? AppFileId { get; set; }
    public string? Extension { get; set; }
}
