namespace DRADETO.ERP.Shared.Model
{
    using static DRADETO.ERP.Shared.Enums;

    /// <summary>
    /// Settings for one reminder level of overdue invoices.
    /// </summary>
    public class RelanceParametresToEdit
    {
        public int? Id { get; set; }
        public int? CompanyId { get; set; }
        public DocumentType? ReportType { get; set; }  // Relance1, Relance2, Relance3
        /// <summary>
        /// Days counted from the invoice date before this reminder is due.
        /// </summary>
        public int? DelaiJours { get; set; }  // Délai en jours depuis la facture

        /// <summary>
        /// Numéro de relance selon le ReportType (1, 2 ou 3)
        /// </summary>
        public int NumeroRelance
        {
            // Derived only; not stored. Any other document type, or null, gives 0.
            get
            {
                if (ReportType.HasValue)
                {
                    // Example: Relance2 gives 2; an invoice type gives 0.
                    return ReportType.Value switch
                    {
                        DocumentType.Relance1 => 1,
                        DocumentType.Relance2 => 2,
                        DocumentType.Relance3 => 3,
                        _ => 0
                    };
                }
                return 0;
            }
        }
    }
}
