/*
 * Summarizes one document of the Facture, Avoir or FactureAcompte kind for lists, and derives
 * display and reminder values from stored fields on each read. The reminder properties walk a
 * fixed sequence that starts from the last reminder sent. Dates are stored as DateOnly and are
 * also exposed as DateTime through a helper.
 */
using static DRADETO.ERP.Shared.Enums;
namespace DRADETO.ERP.Shared.Model;

public class FactureToList
{
    public int Id { get; set; }
    public int CompanyId { get; set; }
    public Guid? EbpId { get; set; }
    public string? NumeroDocument { get; set; }
    public DateOnly DateDocument { get; set; }
    public DateTime DateDocumentToDateTime { get { return DateOnlyExtensions.ToDateTime(this.DateDocument); } }
    public DateOnly? DateEcheance { get; set; }
    public DateTime? DateEcheanceToDateTime { get { return DateOnlyExtensions.ToDateTime(this.DateEcheance); } }
    public int? ClientId { get; set; }
    public string? ClientName { get; set; }
    public string? ClientSiret { get; set; }
    public string? ClientVille { get; set; }
    public decimal TotalHT { get; set; }
    public decimal TotalTTC { get; set; }
    public int? SiteId { get; set; }
    public int? SourceDevisId { get; set; }
    public decimal? Reglement_MontantTotal { get; set; }
    public DateTime? Reglement_LastDate { get; set; }
    /// <summary>
    /// Amount still due is the TTC total minus the payments, with no payment counted as 0: a total
    /// of 120 with 50 paid gives 70, and 120 with no payment gives 120.
    /// </summary>
    public decimal NetAPayer { get { return TotalTTC - (Reglement_MontantTotal ?? 0); } }
    public DocumentType DocumentType { get; set; }
    public StatutFacture Statut { get; set; }
    public int? DealId { get; set; }
    public int? ExportId { get; set; }
    public int? RibId { get; set; }

    #region Division
    public bool IsCredit { get { return DocumentType == DocumentType.Avoir; } }
    public bool IsFacture { get { return DocumentType == DocumentType.Facture; } }
    public bool IsDownPayment { get { return DocumentType == DocumentType.FactureAcompte; } }
    #endregion
    public string? QuotationNumber { get; set; }

    public string? NotePrivee { get; set; }

    public bool HasNotePrivee { get { return !string.IsNullOrWhiteSpace(NotePrivee); } }

    public string? NotePublique { get; set; }

    public bool HasNotePublique { get { return !string.IsNullOrWhiteSpace(NotePublique); } }

    public DateTime? LastRegulationDate { get; set; }


    public string? ChorusIdFacture { get; set; }
    public string? ChorusStatut { get; set; }
    public DateTime? ChorusDateIntegration { get; set; }


    public bool IsSelected { get; set; } // Utilisé dans l'éditeur de factures pour cocher la sélection

    public int? FB_ID_F_FACTURE { get; set; }


    public DocumentType? DerniereRelance_ReportType { get; set; }
    public DateTime? DerniereRelance_DateEnvoi { get; set; }
    /// <summary>
    /// Needs both the reminder type and its send date; if either is missing it returns null,
    /// otherwise the type's description followed by the date in parentheses, in the current
    /// culture's short format.
    /// </summary>
    public string? DerniereRelance_Infos
    {
        get
        {
            if (DerniereRelance_ReportType.HasValue && DerniereRelance_DateEnvoi.HasValue)
                return $"{DocumentType_GetDescription(DerniereRelance_ReportType)} ({DerniereRelance_DateEnvoi.Value.ToShortDateString()})";
            else
                return null;
        }
    }

    /// <summary>
    /// Walks three levels: no reminder sent gives Relance1, Relance1 gives Relance2, Relance2 gives
    /// Relance3, and Relance3 or any other type gives null, meaning no further level.
    /// </summary>
    public DocumentType? ProchaineRelance
    {
        get
        {
            if (DerniereRelance_ReportType == null)
                return DocumentType.Relance1;
            switch (DerniereRelance_ReportType.Value)
            {
                case DocumentType.Relance1: return DocumentType.Relance2;
                case DocumentType.Relance2: return DocumentType.Relance3;
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Only Facture and FactureAcompte documents that are late or partly paid qualify, so an Avoir
    /// never does. It is computed apart from ProchaineRelance and can be true when no further level
    /// remains.
    /// </summary>
    public bool IsRelanceAvailable
    {
        get
        {
            return (DocumentType == DocumentType.Facture || DocumentType == DocumentType.FactureAcompte)
                && (Statut == StatutFacture.EnRetard || Statut == StatutFacture.PartiellemendPayee);
        }
    }

    /// <summary>
    /// Null when there is no next level; an empty string when a level exists but its description is
    /// null.
    /// </summary>
    public string? ProchaineRelance_Infos
    {
        get
        {
            if (ProchaineRelance.HasValue)
                return DocumentType_GetDescription(ProchaineRelance.Value) ?? "";
            return null;
        }
    }
}
