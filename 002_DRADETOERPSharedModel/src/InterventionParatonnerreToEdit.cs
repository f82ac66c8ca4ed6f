/*
 * Holds one paratonnerre check within an intervention as editable data: ids linking it to an
 * intervention, a paratonnerre and a site, nullable enum answers for the IEPF and IIPF check
 * groups, free-text observations and conclusions, and a nested list of per-descente answer
 * objects. The class has no behavior of its own. Every answer is a nullable enum, so an unset
 * answer stays null instead of taking the enum's default member. The descente list may be null as
 * well as empty, and IsActive starts true for a new instance.
 */
using DRADETO.ERP.Shared.Model.Enums;

namespace DRADETO.ERP.Shared.Model
{
    /// <summary>
    /// Intervention Paratonnerre pour validation/edition
    /// </summary>
    public class InterventionParatonnerreToEdit
    {
        // IDs
        public int? Id { get; set; }
        /// <summary>
        /// Nullable, so the object can be built before these links are set; nothing in the class
        /// checks that they are filled.
        /// </summary>
        public int? InterventionId { get; set; }
        public int? ParatonnerreId { get; set; }

        /// <summary>
        /// Plain values beside ParatonnerreId; the class keeps no link between them and the
        /// referenced paratonnerre.
        /// </summary>
        public int? Paratonnerre_Ordre { get; set; }
        public string? Paratonnerre_Numero { get; set; }

        // Pour l'affichage
        public int? SiteId { get; set; }
        /// <summary>
        /// NomSite is a separate string, so it can disagree with SiteId if only one of them is set.
        /// </summary>
        public string? NomSite { get; set; }

        // === Pointe ===
        public Enums.Enums.TypeVerification? Type_Verification { get; set; }
        /// <summary>
        /// Type_IEPF and Type_IIPF are independent nullable enums; the class does not decide which
        /// IEPF_ or IIPF_ answer groups apply from either value.
        /// </summary>
        public Enums.Enums.TypeIEPF? Type_IEPF { get; set; }
        public Enums.Enums.TypeIIPF? Type_IIPF { get; set; }

        // === IEPF - Tige ===
        public Enums.Enums.EtatChoix? IEPF_Tige_Etat_Phys { get; set; }
        /// <summary>
        /// Code reading any EtatChoix? answer must handle null apart from every enum member.
        /// </summary>
        public Enums.Enums.EtatChoix? IEPF_Tige_Corrosion { get; set; }

        // === IEPF - Mat ===
        public Enums.Enums.EtatChoix? IEPF_Mat_Etat_Physique { get; set; }
        public Enums.Enums.EtatChoix? IEPF_Mat_Corrosion { get; set; }

        // === IEPF - Fixation ===
        public Enums.Enums.EtatChoix? IEPF_Fixation_Etat_Physique { get; set; }
        public Enums.Enums.EtatChoix? IEPF_Fixation_Etat_Ancrage { get; set; }
        public Enums.Enums.EtatChoix? IEPF_Fixation_Corrosion { get; set; }

        // === IEPF - Environnement ===
        public Enums.Enums.EtatChoix? IEPF_Environnement_Modif_Struct { get; set; }
        public Enums.Enums.EtatChoix? IEPF_Ionisation_Fonctionnement { get; set; }

        // === IEPF - Appareil ===
        public string? IEPF_Appareil { get; set; }
        /// <summary>
        /// Free text with no length or format rule in this class.
        /// </summary>
        public string? IEPF_Observations { get; set; }

        // === IIPF - Parafoudre 1 ===
        public Enums.Enums.EtatChoix? IIPF_Par_1_Type { get; set; }
        /// <summary>
        /// Parafoudre 1 and 2 use the same six answer names, so logic written for one group can be
        /// mirrored for the other.
        /// </summary>
        public Enums.Enums.EtatChoix? IIPF_Par_1_Voyant { get; set; }
        public Enums.Enums.EtatChoix? IIPF_Par_1_Organe { get; set; }
        public Enums.Enums.EtatChoix? IIPF_Par_1_Regles_Cablage { get; set; }
        public Enums.Enums.EtatChoix? IIPF_Par_1_Etat_Raccordement { get; set; }
        public Enums.Enums.EtatChoix? IIPF_Par_1_Environnement_Modif { get; set; }

        // === IIPF - Parafoudre 2 ===
        public Enums.Enums.EtatChoix? IIPF_Par_2_Type { get; set; }
        /// <summary>
        /// Same six answers as the first parafoudre, kept as separate properties rather than a
        /// list.
        /// </summary>
        public Enums.Enums.EtatChoix? IIPF_Par_2_Voyant { get; set; }
        public Enums.Enums.EtatChoix? IIPF_Par_2_Organe { get; set; }
        public Enums.Enums.EtatChoix? IIPF_Par_2_Regles_Cablage { get; set; }
        public Enums.Enums.EtatChoix? IIPF_Par_2_Etat_Raccordement { get; set; }
        public Enums.Enums.EtatChoix? IIPF_Par_2_Environnement_Modif { get; set; }

        // === IIPF - Parafoudre Faible Intensité ===
        public Enums.Enums.EtatChoix? IIPF_Par_Faible_Type_Calibre { get; set; }
        /// <summary>
        /// This group has five answers: a combined Type_Calibre answer and no Organe answer, unlike
        /// groups 1 and 2.
        /// </summary>
        public Enums.Enums.EtatChoix? IIPF_Par_Faible_Voyant { get; set; }
        public Enums.Enums.EtatChoix? IIPF_Par_Faible_Regles_Cablage { get; set; }
        public Enums.Enums.EtatChoix? IIPF_Par_Faible_Etat_Raccord { get; set; }
        public Enums.Enums.EtatChoix? IIPF_Par_Faible_Environnement_Modif { get; set; }

        // === Observations ===
        public string? IIPF_Observations { get; set; }
        /// <summary>
        /// Conclusions are strings, so nothing here derives them from the answers above.
        /// </summary>
        public string? Conclusion_IEPF { get; set; }
        public string? Conclusion_IIPF { get; set; }

        // === DOE ===
        public Enums.Enums.EtatDOE? DOE { get; set; }

        // === Norme de vérification ===
        public string? Norme_Verif { get; set; }

        // === Descentes (Réponses conducteurs) ===
        public List<InterventionParatonnerreDescenteToEdit>? InterventionParatonnerreDescentes { get; set; }

        /// <summary>
        /// Starts true, so a new instance counts as active until set otherwise.
        /// </summary>
        public bool IsActive { get; set; } = true;
    }
}
