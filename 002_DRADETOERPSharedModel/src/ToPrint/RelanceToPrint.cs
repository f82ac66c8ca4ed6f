/*
 * Print models for payment reminder letters. RelanceToPrint derives its level label and its title
 * from NumeroRelance and carries the invoice, amount, deadline, bank and text fields.
 * RelanceFactureImpayeePrint describes one overdue invoice row.
 */
namespace DRADETO.ERP.Shared.Model.ToPrint;

public class RelanceToPrint : DocumentPrintBase
{
    /// <summary>
    /// Starts at 1, so a new reminder is at the first level unless the caller sets another.
    /// </summary>
    public int NumeroRelance { get; set; } = 1;

    /// <summary>
    /// Only 1 and 2 have their own labels; any other number, including 0 or a negative one, falls
    /// to the last case, so 3 and 7 both give "Mise en demeure".
    /// </summary>
    public string NiveauRelance => NumeroRelance switch
    {
        1 => "Relance amiable",
        2 => "Relance formelle",
        _ => "Mise en demeure"
    };

    /// <summary>
    /// Upper-cases the label with invariant culture, so level 2 prints "RELANCE FORMELLE".
    /// </summary>
    public override string DocumentTitle => NiveauRelance.ToUpperInvariant();

    public string? NumeroFacture { get; set; }
    public DateTime? DateFacture { get; set; }
    public DateTime? DateEcheance { get; set; }
    public string? ModeReglement { get; set; }
    
    /// <summary>
    /// Plain decimals supplied by the caller; this class never derives the remaining amount from
    /// the amount already paid.
    /// </summary>
    public decimal MontantDejaRegle { get; set; }
    public decimal MontantRestantDu { get; set; }

    public string? ClientEntete { get; set; }
    public string? ClientEnteteClean { get; set; }

    /// <summary>
    /// Non-nullable, so it reads DateTime.MinValue if never set.
    /// </summary>
    public DateTime DateLimitePaiement { get; set; }

    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    public List<FactureRelancee> FacturesImpayees { get; set; } = new();

    // Coordonnées bancaires de notre société
    public string? Iban { get; set; }
    public string? Bic { get; set; }
    public string? NomBanque { get; set; }

    // Contenu textes
    public string? TexteIntroductif { get; set; }
    public string? TexteConclusion { get; set; }
    public string? MentionTribunal { get; set; }
}

/// <summary>
/// One overdue invoice row: the due date and the amount are required values, and JoursRetard is a
/// whole-day count set by the caller.
/// </summary>
public class RelanceFactureImpayeePrint
{
    public string? NumeroFacture { get; set; }
    public DateTime DateEcheance { get; set; }
    public int JoursRetard { get; set; }
    public decimal MontantDu { get; set; }
}
