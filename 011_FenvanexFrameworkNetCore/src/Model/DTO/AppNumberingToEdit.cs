/*
 * Edits one document-numbering rule for a company: its document type, how its counter is
 * initialised, the number format and an optional fiscal-year start month.
 */
using static Fenvanex.Framework.Net.Core.Model.Enums;

namespace Fenvanex.Framework.Net.Core.Model.DTO
{
    public class AppNumberingToEdit
    {
        public int? Id { get; set; }
        public int? AppCompanyId { get; set; }
        public string? Title { get; set; }
        public short DocumentType { get; set; }
        public CounterInitialisationMode CounterInitialisationMode { get; set; }
        public string? NumberFormat { get; set; }
        public int? FiscalYearStartMonth { get; set; }
        public bool IsActive { get; set; }
    }
}
