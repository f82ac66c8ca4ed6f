/*
 * Describes one intervention for lists and planning views: its site, assigned and responsible
 * users, planned and actual dates, billing links and type flags. Display values are computed on
 * each read: a comma-joined user list, sort keys for the nullable dates, and a planning state from
 * which a colour and a description follow.
 */
using static DRADETO.ERP.Shared.Enums;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.DTO;
using DRADETO.ERP.Shared.Model.Enums;

namespace DRADETO.ERP.Shared.Model;

public  class InterventionToList :ObjectWithId
{
    public bool IsActive { get; set; }

    public SiteToList Site { get; set; }

    public List<InterventionUserToList> SelectedUsers { get; set; }
        
    /// <summary>
    /// Appends each user's full name and a comma, then trims trailing commas: two users give "A B,C
    /// D", with no space after the comma. A null or empty list gives an empty string.
    /// </summary>
    public string SelectedUsers_Display
    {
        get
        {
            string result = string.Empty;
            if (SelectedUsers != null)
            {
                foreach (var user in SelectedUsers)
                {
                    result += user.FullName + ",";
                }
                result = result.TrimEnd(',');
            }
            return result;
        }
    }
    public InterventionUserToList ResponsableUser { get; set; }

    public DateOnly? Date_Planifiee_Debut { get; set; }
    /// <summary>
    /// An unset date becomes DateOnly.MaxValue, so it sorts after every real date in ascending
    /// order.
    /// </summary>
    public DateOnly Date_Planifiee_Debut_ForSort { get { return Date_Planifiee_Debut ?? DateOnly.MaxValue; } }

    public DateOnly? Date_Planifiee_Fin { get; set; }
    public DateOnly Date_Planifiee_Fin_ForSort { get { return Date_Planifiee_Fin ?? DateOnly.MaxValue; } }

    public DateOnly? Date_Intervention { get; set; }
    public DateOnly Date_Intervention_ForSort { get { return Date_Intervention ?? DateOnly.MaxValue; } }

    public int? Temps_Passe { get; set; }

    public decimal? Kilometrage { get; set; }

    public string Observations { get; set; }

    public string A_Faire { get; set; }

    public bool Intervention_Facturee { get; set; }

    public bool A_Finir { get; set; }

    public bool Is_Deplacement { get; set; }

    public int? DevisId { get; set; }
    public int? FactureId { get; set; }

    public string NumeroDevis { get; set; }

    public string NumeroFacture { get; set; }

    public DateOnly? Date_Appel { get; set; }
    public TimeOnly? Heure_Appel { get; set; }

    public int? AppFileId { get; set; }

    public bool CE_Cloche { get; set; }
    public bool CE_Paratonnerre { get; set; }
    public bool Depannage_CE { get; set; }
    public bool Travaux { get; set; }

    

    /// <summary>
    /// Recomputed on every read from the planned start and end, the actual date and A_Finir; the
    /// colour and description below both go through this value.
    /// </summary>
    public InterventionEtatPlanification EtatPlanification
    {

        get
        {
            return GetEtatIntervention(Date_Planifiee_Debut, Date_Planifiee_Fin, Date_Intervention, A_Finir) ;
        }
    }

    public string CouleurEtatPlanification
    {
        get
        {
            return EtatPlanification.GetEtatIntervention_HexColor() ;
        }
    }

    public string DescriptionEtatPlanification
    {
        get
        {
            return EtatPlanification.InterventionEtatPlanification_GetDescription();
        }
    }
}
