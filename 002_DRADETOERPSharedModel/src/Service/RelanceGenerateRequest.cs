/*
 * Carries an optional relance to save, a company id, a DocumentType report kind and a preview
 * flag.
 */
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.Shared.Model.Service;

public class RelanceGenerateRequest
{
    public RelanceToEdit? ItemToSave { get; set; }
    public int CompanyId { get; set; }
    public DocumentType ReportType { get; set; }
    public bool IsPreview { get; set; }
}
