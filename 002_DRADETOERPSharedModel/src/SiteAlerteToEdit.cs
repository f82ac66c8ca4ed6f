/*
 * Gathers per-site alert data for display. For each intervention kind it holds the last
 * intervention date, the next planned date and a not-planned flag. The two CE kinds also carry a
 * contract flag, a frequency in months, an active count and an end date. Depannage and Travaux
 * carry only the three date-related fields, and a final field holds the latest intervention across
 * all kinds. The class computes nothing, so each value comes from whoever fills it. Has_Contrat_
 * flags are bool? and can stay unknown, while the NonPlanifiee flags are plain bool and start
 * false; nothing here makes a planned date and a true NonPlanifiee flag exclusive.
 */
namespace DRADETO.ERP.Shared.Model
{
    /// <summary>
    /// Classe pour l'affichage des alertes du site
    /// </summary>
    public class SiteAlerteToEdit
    {
        /// <summary>
        /// The only key in the class; it has no Id of its own.
        /// </summary>
        public int? SiteId { get; set; }

        // ============================================================================
        // CE_CLOCHE
        // ============================================================================
        // Derniere_Intervention_CE_Cloche
        public DateOnly? Derniere_Intervention_CE_Cloche { get; set; }

        // Prochaine_Intervention_CE_Cloche_Planifie
        public DateOnly? Prochaine_Intervention_CE_Cloche_Planifiee { get; set; }

        // Prochaine_Intervention_CE_Cloche_NonPlanifie
        public bool Prochaine_Intervention_CE_Cloche_NonPlanifiee { get; set; }

        // Has_Contrat_CE_Cloche
        public bool? Has_Contrat_CE_Cloche { get; set; }

        // Frequence_Mois_CE_Cloche
        public int? CE_Cloche_Frequence_Mois { get; set; }

        // Nb_Actif_CE_Cloche
        public int? CE_Cloche_Actif_Qty { get; set; }

        // Date_Fin_CE_Cloche
        public DateOnly? Date_Fin_CE_Cloche { get; set; }

        // ============================================================================
        // CE_PARATONNERRE
        // ============================================================================
        // Derniere_Intervention_CE_Paratonnerre
        public DateOnly? Derniere_Intervention_CE_Paratonnerre { get; set; }

        // Prochaine_Intervention_CE_Paratonnerre_Planifie
        public DateOnly? Prochaine_Intervention_CE_Paratonnerre_Planifiee { get; set; }

        // Prochaine_Intervention_CE_Paratonnerre_NonPlanifie
        public bool Prochaine_Intervention_CE_Paratonnerre_NonPlanifiee { get; set; }

        // Has_Contrat_CE_Paratonnerre
        public bool? Has_Contrat_CE_Paratonnerre { get; set; }

        // Frequence_Mois_CE_Paratonnerre
        public int? CE_Paratonnerre_Frequence_Mois { get; set; }

        // Nb_Actif_CE_Paratonnerre
        public int? CE_Paratonnerre_Actif_Qty { get; set; }

        // Date_Fin_CE_Paratonnerre
        public DateOnly? Date_Fin_CE_Paratonnerre { get; set; }

        // ============================================================================
        // DEPANNAGE (pas de fréquence, pas de nombre d'actifs)
        // ============================================================================
        // Derniere_Intervention_Depannage
        public DateOnly? Derniere_Intervention_Depannage { get; set; }

        // Prochaine_Intervention_Depannage_Planifie
        public DateOnly? Prochaine_Intervention_Depannage_Planifiee { get; set; }

        // Prochaine_Intervention_Depannage_NonPlanifie
        public bool Prochaine_Intervention_Depannage_NonPlanifiee { get; set; }

        // ============================================================================
        // TRAVAUX (pas de fréquence, pas de nombre d'actifs)
        // ============================================================================
        // Derniere_Intervention_Travaux
        public DateOnly? Derniere_Intervention_Travaux { get; set; }

        // Prochaine_Intervention_Travaux_Planifie
        public DateOnly? Prochaine_Intervention_Travaux_Planifiee { get; set; }

        // Prochaine_Intervention_Travaux_NonPlanifie
        public bool Prochaine_Intervention_Travaux_NonPlanifiee { get; set; }

        // ============================================================================
        // DERNIERE_INTERVENTION_TOUTES_CLASSES_CONFONDUES
        // ============================================================================
        // Derniere_Intervention
        public DateOnly? Derniere_Intervention { get; set; }

    }
}
