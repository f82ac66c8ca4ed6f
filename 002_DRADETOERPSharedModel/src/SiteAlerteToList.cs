/*
 * Turns a site's maintenance data into alert levels, messages and display flags for one list row.
 * Callers fill the auto-properties; every getter-only member recomputes on each read from them and
 * the current date, so nothing is cached and results can change from one day to the next. Cloche
 * and Paratonnerre each have two alert families: one on the last intervention and one on the
 * contract end date. Depannage and Travaux each have one family on their next job. Each family
 * offers a level, a text, an HTML form of that text and boolean flags compared against the level.
 * The Global region merges the Cloche and Paratonnerre results.
 */
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.Shared.Model;

public class SiteAlerteToList
{
    public int? SiteId { get; set; }

    #region CE_Cloche

    /// <summary>
    /// Date of the last contract intervention. When no next intervention is planned, the next one
    /// is due this many CE_Cloche_NbMois months later.
    /// </summary>
    public DateOnly? Derniere_Intervention_CE_Cloche { get; set; }
    /// <summary>
    /// Once this holds a value, the intervention level stays Aucune whatever the last date is, and
    /// the info text shows this date.
    /// </summary>
    public DateOnly? Prochaine_Intervention_CE_Cloche_Planifiee { get; set; }
    /// <summary>
    /// Read only when no planned date exists. The info text and info warning flag use it, but the
    /// intervention level ignores it.
    /// </summary>
    public bool Prochaine_Intervention_CE_Cloche_NonPlanifiee { get; set; }
    public bool Has_Contrat_CE_Cloche { get; set; }
    /// <summary>
    /// Interval in months between interventions. Null is read as 12 through CE_Cloche_NbMois.
    /// </summary>
    public int? CE_Cloche_Frequence_Mois { get; set; }
    public int? CE_Cloche_Actif_Qty { get; set; }
    /// <summary>
    /// Contract end date, read only when Has_Contrat_CE_Cloche is true. A null end date gives no
    /// contract alert.
    /// </summary>
    public DateOnly? Date_Fin_CE_Cloche { get; set; }

    #region Alerte_Intervention_Cloche

    /// <summary>
    /// The checks run from strongest to weakest, so a passed deadline returns Error before the
    /// two-month warning is tested. A contract with no last intervention at all gives Warning. The
    /// comparisons are strict, so a threshold that falls on the converted current date does not yet
    /// count as passed.
    /// </summary>
    public NiveauAlerte Alerte_Intervention_Cloche
    {
        get
        {
            if (Has_Contrat_CE_Cloche)
            {
                if (!Prochaine_Intervention_CE_Cloche_Planifiee.HasValue)
                {
                    if (Derniere_Intervention_CE_Cloche.HasValue)
                    {
                        // gestion intervention obligatoire impérativement avant deux mois avant la chéance
                        // Si on n'a pas la "Prochaine_intervention_planifiée"
                        // je calcule qu'il ne faut pas avoir + de 12 mois entre 2 interventions
                        // sinon la tolérance n'est jamais applicable
                        if (Derniere_Intervention_CE_Cloche.Value.AddMonths(CE_Cloche_NbMois) < DateTime.Now.ToDateOnly())
                            return NiveauAlerte.Error; // le délai de 12 mois est dépassé
                        // Example with the default 12 months. Last intervention 11 months ago: the
                        // threshold is 10 months after it, one month ago, so Warning. 13 months
                        // ago: the deadline itself is past, so Error. 9 months ago: the threshold
                        // is still a month ahead, so Aucune.
                        if (Derniere_Intervention_CE_Cloche.Value.AddMonths(CE_Cloche_NbMois).AddMonths(-2) < DateTime.Now.ToDateOnly())
                            return NiveauAlerte.Warning; // le délai de 12 mois sans les 2 mois tolérés est dépassé
                    }
                    else
                        return NiveauAlerte.Warning; // pas d'intervention d'entretien alors qu'il y a un contrat en place


                }
            }
            // Reached with no contract, with a planned next intervention, or while the deadline is
            // still more than two months away.
            return NiveauAlerte.Aucune;
        }
    }

    /// <summary>
    /// Uses the same two thresholds, in the same order, as the level. It decides from the contract
    /// flag and the last date only, without reading the planned date. With a contract but no last
    /// date it returns the no-intervention message.
    /// </summary>
    public string? Alerte_Intervention_Cloche_Txt
    {
        get
        {
            if (Has_Contrat_CE_Cloche)
            {
                if (Derniere_Intervention_CE_Cloche.HasValue)
                {
                    if (Derniere_Intervention_CE_Cloche.Value.AddMonths(CE_Cloche_NbMois) < DateTime.Now.ToDateOnly())
                        return "La dernière intervention dans le cadre d'un contrat d'entretien cloche date de plus de " + CE_Cloche_NbMois.ToString() + " mois !";
                    // The date shown is the deadline itself, not the threshold two months earlier.
                    // ToShortDateString formats it with the current culture.
                    if (Derniere_Intervention_CE_Cloche.Value.AddMonths(CE_Cloche_NbMois).AddMonths(-2) < DateTime.Now.ToDateOnly())
                        return "Une intervention dans le cadre d'un contrat d'entretien cloche doit être planifiée avant le " + Derniere_Intervention_CE_Cloche.Value.AddMonths(CE_Cloche_NbMois).ToShortDateString() + " !";
                }
                else
                    return "Aucune intervention dans le cadre d'un contrat d'entretien n'a été effectuée !";
            }
            return null;
        }
    }

    /// <summary>
    /// Encoding runs before the replacement, so the inserted &lt;br/&gt; tags are not escaped. A
    /// null text stays null through HtmlEncode and the null-conditional call.
    /// </summary>
    public string? Alerte_Intervention_Cloche_Html => System.Web.HttpUtility.HtmlEncode(Alerte_Intervention_Cloche_Txt)?.Replace(Environment.NewLine, "<br/>");

    public bool IsAlerte_Intervention_Cloche_NoAlert => Alerte_Intervention_Cloche == NiveauAlerte.Aucune;
    public bool IsAlerte_Intervention_Cloche_Warning => Alerte_Intervention_Cloche == NiveauAlerte.Warning;
    public bool IsAlerte_Intervention_Cloche_Error => Alerte_Intervention_Cloche == NiveauAlerte.Error;
    /// <summary>
    /// Visible covers both Warning and Error and is always the negation of NoAlert.
    /// </summary>
    public bool IsAlerte_Intervention_Cloche_Visible => Alerte_Intervention_Cloche != NiveauAlerte.Aucune;

    #endregion Alerte_Intervention_Cloche

    #region Info_Intervention_Cloche

    /// <summary>
    /// Does not depend on the contract flag. A planned date wins over the not-planned flag, and
    /// when neither is set the result is null.
    /// </summary>
    public string? Info_Intervention_Cloche_Txt
    {
        get
        {
            if (Prochaine_Intervention_CE_Cloche_Planifiee.HasValue)
                return "Une intervention d'entretien cloche est planifiée le " + Prochaine_Intervention_CE_Cloche_Planifiee.Value.ToShortDateString() + ".";
            else if (Prochaine_Intervention_CE_Cloche_NonPlanifiee)
                return "Une intervention d'entretien cloche est définie, mais non planifiée.";
            return null;
        }
    }

    public string? Info_Intervention_Cloche_Html => System.Web.HttpUtility.HtmlEncode(Info_Intervention_Cloche_Txt)?.Replace(Environment.NewLine, "<br/>");

    public bool IsInfo_Intervention_Cloche_Visible
    {
        get
        {
            // Shown when there is any intervention alert, or any next intervention whether planned
            // or not.
            if (Alerte_Intervention_Cloche != NiveauAlerte.Aucune || Prochaine_Intervention_CE_Cloche_Planifiee.HasValue || Prochaine_Intervention_CE_Cloche_NonPlanifiee)
                return true;
            return false;
        }
    }

    public bool IsInfo_Intervention_Cloche_OK
    {
        get
        {
            // The intervention level is always Aucune while a planned date exists, so this is true
            // exactly when Prochaine_Intervention_CE_Cloche_Planifiee has a value.
            if (Alerte_Intervention_Cloche == NiveauAlerte.Aucune)
            {
                if (Prochaine_Intervention_CE_Cloche_Planifiee.HasValue)
                    return true;
            }
            return false;
        }
    }
    public bool IsInfo_Intervention_Cloche_Warning
    {
        get
        {
            // A Warning level is enough regardless of the flag. An Error level blocks the
            // not-planned flag, so this and IsInfo_Intervention_Cloche_Error are never both true.
            if (Alerte_Intervention_Cloche == NiveauAlerte.Warning || (Alerte_Intervention_Cloche != NiveauAlerte.Error && Prochaine_Intervention_CE_Cloche_NonPlanifiee))
                return true;
            return false;
        }
    }
    public bool IsInfo_Intervention_Cloche_Error => Alerte_Intervention_Cloche == NiveauAlerte.Error;

    #endregion Info_Intervention_Cloche

    #region Alerte_CE

    /// <summary>
    /// The default of 12 applies only to null. A stored 0 puts the deadline on the last
    /// intervention date itself, so any last date before today gives Error.
    /// </summary>
    public int CE_Cloche_NbMois => CE_Cloche_Frequence_Mois ?? 12;

    /// <summary>
    /// Unlike the intervention level, no contract yields NoCE rather than Aucune, and a contract
    /// without an end date yields Aucune. Example: an end date one month ahead has its threshold
    /// one month back, so Warning. Three months ahead leaves the threshold a month in the future,
    /// so Aucune.
    /// </summary>
    public NiveauAlerte Alerte_CE_Cloche
    {
        get
        {
            if (Has_Contrat_CE_Cloche)
            {
                if (Date_Fin_CE_Cloche.HasValue)
                {
                    if (Date_Fin_CE_Cloche.Value < DateTime.Now.ToDateOnly())
                        return NiveauAlerte.Error;

                    if (Date_Fin_CE_Cloche.Value.AddMonths(-2) < DateTime.Now.ToDateOnly())
                        return NiveauAlerte.Warning;
                }
                return NiveauAlerte.Aucune;
            }
            else
                return NiveauAlerte.NoCE;
        }
    }

    /// <summary>
    /// Follows the level's branches in order. It returns the no-contract message where the level is
    /// NoCE, and null where the level is Aucune.
    /// </summary>
    public string? Alerte_CE_Cloche_Txt
    {
        get
        {

            if (!Has_Contrat_CE_Cloche)
                return "Pas de contrat d'entretien cloche";

            if (Date_Fin_CE_Cloche.HasValue)
            {
                if (Date_Fin_CE_Cloche.Value < DateTime.Now.ToDateOnly())
                    return "Le contrat d'entretien cloche a expiré !";

                if (Date_Fin_CE_Cloche.Value.AddMonths(-2) < DateTime.Now.ToDateOnly())
                    return "Le contrat d'entretien cloche expire le " + Date_Fin_CE_Cloche.Value.ToShortDateString() + " !";
            }
            return null;
        }
    }

    public bool IsAlerte_CE_Cloche_NoAlert => Alerte_CE_Cloche == NiveauAlerte.Aucune;
    public bool IsAlerte_CE_Cloche_Warning => Alerte_CE_Cloche == NiveauAlerte.Warning;
    public bool IsAlerte_CE_Cloche_Error => Alerte_CE_Cloche == NiveauAlerte.Error;
    public bool IsAlerte_CE_Cloche_NoCE => Alerte_CE_Cloche == NiveauAlerte.NoCE;
    /// <summary>
    /// Visible is also true for NoCE, so a site without a Cloche contract shows this alert.
    /// </summary>
    public bool IsAlerte_CE_Cloche_Visible => Alerte_CE_Cloche != NiveauAlerte.Aucune;
    #endregion Alerte_CE

    #endregion CE_Cloche

    #region CE_Paratonnerre

    public DateOnly? Derniere_Intervention_CE_Paratonnerre { get; set; }
    public DateOnly? Prochaine_Intervention_CE_Paratonnerre_Planifiee { get; set; }
    public bool Prochaine_Intervention_CE_Paratonnerre_NonPlanifiee { get; set; }
    public bool Has_Contrat_CE_Paratonnerre { get; set; }
    public int? CE_Paratonnerre_Frequence_Mois { get; set; }
    public int? CE_Paratonnerre_Actif_Qty { get; set; }
    public DateOnly? Date_Fin_CE_Paratonnerre { get; set; }

    #region Alerte_Intervention_Paratonnerre

    /// <summary>
    /// Same rules as Alerte_Intervention_Cloche, applied to the Paratonnerre fields and
    /// CE_Paratonnerre_NbMois.
    /// </summary>
    public NiveauAlerte Alerte_Intervention_Paratonnerre
    {
        get
        {
            if (Has_Contrat_CE_Paratonnerre)
            {
                if (!Prochaine_Intervention_CE_Paratonnerre_Planifiee.HasValue)
                {
                    if (Derniere_Intervention_CE_Paratonnerre.HasValue)
                    {
                        // gestion intervention obligatoire impérativement avant deux mois avant la chéance
                        // Si on n'a pas la "Prochaine_intervention_planifiée"
                        // je calcule qu'il ne faut pas avoir + de 12 mois entre 2 interventions
                        // sinon la tolérance n'est jamais applicable
                        if (Derniere_Intervention_CE_Paratonnerre.Value.AddMonths(CE_Paratonnerre_NbMois) < DateTime.Now.ToDateOnly())
                            return NiveauAlerte.Error; // le délai de 12 mois est dépassé
                        if (Derniere_Intervention_CE_Paratonnerre.Value.AddMonths(CE_Paratonnerre_NbMois).AddMonths(-2) < DateTime.Now.ToDateOnly())
                            return NiveauAlerte.Warning; // le délai de 12 mois sans les 2 mois tolérés est dépassé
                    }
                    else
                        return NiveauAlerte.Warning; // pas d'intervention d'entretien alors qu'il y a un contrat en place


                }
            }
            return NiveauAlerte.Aucune;
        }
    }
    /// <summary>
    /// Like the Cloche text, it reads only the contract flag and last date, not the planned date.
    /// </summary>
    public string? Alerte_Intervention_Paratonnerre_Txt
    {
        get
        {
            if (Has_Contrat_CE_Paratonnerre)
            {
                if (Derniere_Intervention_CE_Paratonnerre.HasValue)
                {
                    if (Derniere_Intervention_CE_Paratonnerre.Value.AddMonths(CE_Paratonnerre_NbMois) < DateTime.Now.ToDateOnly())
                        return "La dernière intervention dans le cadre d'un contrat d'entretien Paratonnerre date de plus de " + CE_Paratonnerre_NbMois.ToString() + " mois !";
                    if (Derniere_Intervention_CE_Paratonnerre.Value.AddMonths(CE_Paratonnerre_NbMois).AddMonths(-2) < DateTime.Now.ToDateOnly())
                        return "Une intervention dans le cadre d'un contrat d'entretien Paratonnerre doit être planifiée avant le " + Derniere_Intervention_CE_Paratonnerre.Value.AddMonths(CE_Paratonnerre_NbMois).ToShortDateString() + " !";
                }
                else
                    return "Aucune intervention dans le cadre d'un contrat d'entretien n'a été effectuée !";
            }
            return null;
        }
    }
    public string? Alerte_Intervention_Paratonnerre_Html => System.Web.HttpUtility.HtmlEncode(Alerte_Intervention_Paratonnerre_Txt)?.Replace(Environment.NewLine, "<br/>");

    public bool IsAlerte_Intervention_Paratonnerre_NoAlert => Alerte_Intervention_Paratonnerre == NiveauAlerte.Aucune;
    public bool IsAlerte_Intervention_Paratonnerre_Warning => Alerte_Intervention_Paratonnerre == NiveauAlerte.Warning;
    public bool IsAlerte_Intervention_Paratonnerre_Error => Alerte_Intervention_Paratonnerre == NiveauAlerte.Error;
    public bool IsAlerte_Intervention_Paratonnerre_Visible => Alerte_Intervention_Paratonnerre != NiveauAlerte.Aucune;

    #endregion Alerte_Intervention_Paratonnerre

    #region Info_Intervention_Paratonnerre

    public string? Info_Intervention_Paratonnerre_Txt
    {
        get
        {
            if (Prochaine_Intervention_CE_Paratonnerre_Planifiee.HasValue)
                return "Une intervention d'entretien paratonnerre est planifiée le " + Prochaine_Intervention_CE_Paratonnerre_Planifiee.Value.ToShortDateString() + ".";
            else if (Prochaine_Intervention_CE_Paratonnerre_NonPlanifiee)
                return "Une intervention d'entretien paratonnerre est définie, mais non planifiée.";
            return null;
        }
    }

    public string? Info_Intervention_Paratonnerre_Html => System.Web.HttpUtility.HtmlEncode(Info_Intervention_Paratonnerre_Txt)?.Replace(Environment.NewLine, "<br/>");

    public bool IsInfo_Intervention_Paratonnerre_Visible
    {
        get
        {

            // Same visibility rule as the Cloche info: any intervention alert or any next
            // intervention.
            if (Alerte_Intervention_Paratonnerre != NiveauAlerte.Aucune || Prochaine_Intervention_CE_Paratonnerre_Planifiee.HasValue || Prochaine_Intervention_CE_Paratonnerre_NonPlanifiee)
                return true;
            return false;
        }
    }

    public bool IsInfo_Intervention_Paratonnerre_OK
    {
        get
        {
            if (Alerte_Intervention_Paratonnerre == NiveauAlerte.Aucune)
            {
                if (Prochaine_Intervention_CE_Paratonnerre_Planifiee.HasValue)
                    return true;
            }
            return false;
        }
    }
    public bool IsInfo_Intervention_Paratonnerre_Warning
    {
        get
        {
            // An Error level blocks the not-planned flag here too, keeping Warning and Error
            // exclusive.
            if (Alerte_Intervention_Paratonnerre == NiveauAlerte.Warning || (Alerte_Intervention_Paratonnerre != NiveauAlerte.Error && Prochaine_Intervention_CE_Paratonnerre_NonPlanifiee))
                return true;
            return false;
        }
    }
    public bool IsInfo_Intervention_Paratonnerre_Error => Alerte_Intervention_Paratonnerre == NiveauAlerte.Error;

    #endregion Info_Intervention_Paratonnerre

    #region Alerte_CE

    /// <summary>
    /// Same rules as Alerte_CE_Cloche: NoCE without a contract, Error after the end date, Warning
    /// within two months of it.
    /// </summary>
    public NiveauAlerte Alerte_CE_Paratonnerre
    {
        get
        {
            if (Has_Contrat_CE_Paratonnerre)
            {
                if (Date_Fin_CE_Paratonnerre.HasValue)
                {
                    if (Date_Fin_CE_Paratonnerre.Value < DateTime.Now.ToDateOnly())
                        return NiveauAlerte.Error;

                    if (Date_Fin_CE_Paratonnerre.Value.AddMonths(-2) < DateTime.Now.ToDateOnly())
                        return NiveauAlerte.Warning;
                }
                return NiveauAlerte.Aucune;
            }
            else
                return NiveauAlerte.NoCE;
        }
    }

    public string? Alerte_CE_Paratonnerre_Txt
    {
        get
        {

            if (!Has_Contrat_CE_Paratonnerre)
                return "Pas de contrat d'entretien Paratonnerre !";

            if (Date_Fin_CE_Paratonnerre.HasValue)
            {
                if (Date_Fin_CE_Paratonnerre.Value < DateTime.Now.ToDateOnly())
                    return "Le contrat d'entretien Paratonnerre a expiré !";

                if (Date_Fin_CE_Paratonnerre.Value.AddMonths(-2) < DateTime.Now.ToDateOnly())
                    return "Le contrat d'entretien Paratonnerre expire le " + Date_Fin_CE_Paratonnerre.Value.ToShortDateString() + " !";
            }
            return null;
        }
    }

    /// <summary>
    /// Null becomes 12, as in CE_Cloche_NbMois.
    /// </summary>
    public int CE_Paratonnerre_NbMois => CE_Paratonnerre_Frequence_Mois ?? 12;

    public bool IsAlerte_CE_Paratonnerre_NoAlert => Alerte_CE_Paratonnerre == NiveauAlerte.Aucune;
    public bool IsAlerte_CE_Paratonnerre_Warning => Alerte_CE_Paratonnerre == NiveauAlerte.Warning;
    public bool IsAlerte_CE_Paratonnerre_Error => Alerte_CE_Paratonnerre == NiveauAlerte.Error;
    public bool IsAlerte_CE_Paratonnerre_NoCE => Alerte_CE_Paratonnerre == NiveauAlerte.NoCE;
    public bool IsAlerte_CE_Paratonnerre_Visible => Alerte_CE_Paratonnerre != NiveauAlerte.Aucune;
    #endregion Alerte_CE

    #endregion CE_Paratonnerre

    #region Depannage

    public DateOnly? Derniere_Intervention_Depannage { get; set; }
    public DateOnly? Prochaine_Intervention_Depannage_Planifiee { get; set; }
    public bool Prochaine_Intervention_Depannage_NonPlanifiee { get; set; }
    /// <summary>
    /// Here a planned job gives only Warning, and a job defined but not planned gives Error. The
    /// planned date wins when both are set, and its value is never compared with today.
    /// </summary>
    public NiveauAlerte Alerte_Depannage
    {
        get
        {
            if (Prochaine_Intervention_Depannage_Planifiee.HasValue)
                return NiveauAlerte.Warning;
            else if (Prochaine_Intervention_Depannage_NonPlanifiee)
                return NiveauAlerte.Error;
            else
                return NiveauAlerte.Aucune;
        }
    }
    public string? Alerte_Depannage_Txt
    {
        get
        {
            // Mirrors Alerte_Depannage branch for branch, so the text is null exactly when the
            // level is Aucune.
            if (Prochaine_Intervention_Depannage_Planifiee.HasValue)
                return "Une intervention de dépannage est planifiée le " + Prochaine_Intervention_Depannage_Planifiee.Value.ToShortDateString();
            else if (Prochaine_Intervention_Depannage_NonPlanifiee)
                return "Une intervention de dépannage est définie, mais non planifiée";
            return null;
        }
    }

    public string? Alerte_Depannage_Html => System.Web.HttpUtility.HtmlEncode(Alerte_Depannage_Txt)?.Replace(Environment.NewLine, "<br/>");


    public bool IsAlerte_Depannage_NoAlert => Alerte_Depannage == NiveauAlerte.Aucune;
    public bool IsAlerte_Depannage_Warning => Alerte_Depannage == NiveauAlerte.Warning;
    public bool IsAlerte_Depannage_Error => Alerte_Depannage == NiveauAlerte.Error;
    public bool IsAlerte_Depannage_Visible => Alerte_Depannage != NiveauAlerte.Aucune;

    #endregion Depannage

    #region Travaux

    public DateOnly? Derniere_Intervention_Travaux { get; set; }
    public DateOnly? Prochaine_Intervention_Travaux_Planifiee { get; set; }
    public bool Prochaine_Intervention_Travaux_NonPlanifiee { get; set; }
    /// <summary>
    /// Same scheme as Alerte_Depannage, applied to the Travaux fields.
    /// </summary>
    public NiveauAlerte Alerte_Travaux
    {
        get
        {
            if (Prochaine_Intervention_Travaux_Planifiee.HasValue)
                return NiveauAlerte.Warning;
            else if (Prochaine_Intervention_Travaux_NonPlanifiee)
                return NiveauAlerte.Error;
            else
                return NiveauAlerte.Aucune;
        }
    }
    public string? Alerte_Travaux_Txt
    {
        get
        {
            // Mirrors Alerte_Travaux branch for branch, so the text is null exactly when the level
            // is Aucune.
            if (Prochaine_Intervention_Travaux_Planifiee.HasValue)
                return "Une intervention de travaux est planifiée le " + Prochaine_Intervention_Travaux_Planifiee.Value.ToShortDateString();
            else if (Prochaine_Intervention_Travaux_NonPlanifiee)
                return "Une intervention de travaux est définie, mais non planifiée";
            return null;
        }
    }

    public string? Alerte_Travaux_Html => System.Web.HttpUtility.HtmlEncode(Alerte_Travaux_Txt)?.Replace(Environment.NewLine, "<br/>");


    public bool IsAlerte_Travaux_NoAlert => Alerte_Travaux == NiveauAlerte.Aucune;
    public bool IsAlerte_Travaux_Warning => Alerte_Travaux == NiveauAlerte.Warning;
    public bool IsAlerte_Travaux_Error => Alerte_Travaux == NiveauAlerte.Error;
    public bool IsAlerte_Travaux_Visible => Alerte_Travaux != NiveauAlerte.Aucune;

    #endregion Travaux

    #region Global

    public DateOnly? Derniere_Intervention { get; set; }

    /// <summary>
    /// Combines only the Cloche and Paratonnerre intervention levels through NiveauAlerte_Max.
    /// Depannage and Travaux take no part.
    /// </summary>
    public NiveauAlerte Alerte_Intervention => NiveauAlerte_Max(Alerte_Intervention_Cloche, Alerte_Intervention_Paratonnerre);
    public string? Alerte_Intervention_Txt
    {
        get
        {
            // Starts empty and adds the Cloche text, then adds Environment.NewLine before the
            // Paratonnerre text only when something precedes it. Example: with only the
            // Paratonnerre text set, the result is that text alone. With both set, it is two
            // lines, which Alerte_Intervention_Html turns into text<br/>text.
            var alerte = "";
            if (!string.IsNullOrEmpty(Alerte_Intervention_Cloche_Txt))
                alerte += Alerte_Intervention_Cloche_Txt;
            if (!string.IsNullOrEmpty(Alerte_Intervention_Paratonnerre_Txt))
            {
                if (!string.IsNullOrEmpty(alerte))
                    alerte += Environment.NewLine;
                alerte += Alerte_Intervention_Paratonnerre_Txt;
            }
            // An empty join becomes null, matching the single-family texts when there is nothing
            // to say.
            return string.IsNullOrEmpty(alerte) ? null : alerte;
        }
    }

    public string? Alerte_Intervention_Html => System.Web.HttpUtility.HtmlEncode(Alerte_Intervention_Txt)?.Replace(Environment.NewLine, "<br/>");

    /// <summary>
    /// Compares the combined level, so the result depends on how NiveauAlerte_Max ranks the two
    /// inputs.
    /// </summary>
    public bool Alerte_Intervention_Error
    {
        get
        {
            if (Alerte_Intervention == NiveauAlerte.Error)
                return true;
            else
                return false;
        }
    }

    public bool Alerte_Intervention_Warning
    {
        get
        {
            if (Alerte_Intervention == NiveauAlerte.Warning)
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// The combined contract level can take NoCE from either family.
    /// </summary>
    public NiveauAlerte Alerte_CE => NiveauAlerte_Max(Alerte_CE_Cloche, Alerte_CE_Paratonnerre);

    public string? Alerte_CE_Txt
    {
        get
        {
            // Same joining as Alerte_Intervention_Txt. A missing contract produces a message, so
            // the result is non-null whenever either contract is absent.
            var alerte = "";
            if (!string.IsNullOrEmpty(Alerte_CE_Cloche_Txt))
                alerte += Alerte_CE_Cloche_Txt;
            if (!string.IsNullOrEmpty(Alerte_CE_Paratonnerre_Txt))
            {
                if (!string.IsNullOrEmpty(alerte))
                    alerte += Environment.NewLine;
                alerte += Alerte_CE_Paratonnerre_Txt;
            }
            return string.IsNullOrEmpty(alerte) ? null : alerte;
        }
    }

    #endregion
}
