using DRADETO.ERP.Shared.Model.Enums;

namespace DRADETO.ERP.Shared.Model
{
    /// <summary>
    /// Descente de paratonnerre sous intervention (validation)
    /// </summary>
    public class InterventionParatonnerreDescenteToEdit
    {
        // IDs
        public int? Id { get; set; }
        /// <summary>
        /// Null until the intervention row exists, so a new descent result can be built before its
        /// parent is saved.
        /// </summary>
        public int? InterventionParatonnerreId { get; set; }
        /// <summary>
        /// Points at the descent recorded on the lightning rod itself; this record holds only what
        /// was found on one visit.
        /// </summary>
        public int? ParatonnerreDescenteId { get; set; }  // Lien avec la descente "initiale"

        // === Conducteur ===
        public Enums.Enums.EtatChoix? Conducteur_Etat_Physique { get; set; }
        /// <summary>
        /// Every check is a nullable choice, so null means "not answered", distinct from any enum
        /// value.
        /// </summary>
        public Enums.Enums.EtatChoix? Conducteur_Corrosion { get; set; }
        public Enums.Enums.EtatChoix? Conducteur_Dilatation { get; set; }

        // === Attaches murales ===
        public Enums.Enums.EtatChoix? Attaches_Nombre { get; set; }
        public Enums.Enums.EtatChoix? Attaches_Etat_Physique { get; set; }
        public Enums.Enums.EtatChoix? Attaches_Corrosion { get; set; }

        // === Attaches de matériel ===
        public Enums.Enums.EtatChoix? Attaches_Mat_Nombre { get; set; }
        public Enums.Enums.EtatChoix? Attaches_Mat_Etat_Physique { get; set; }
        public Enums.Enums.EtatChoix? Attaches_Mat_Corrosion { get; set; }

        // === Raccordement ===
        public Enums.Enums.EtatChoix? Raccordement_Etat_Physique { get; set; }
        public Enums.Enums.EtatChoix? Raccordement_Corrosion { get; set; }

        // === Fourreau ===
        public Enums.Enums.EtatChoix? Fourreau_Etat_Physique { get; set; }
        public Enums.Enums.EtatChoix? Fourreau_Corrosion { get; set; }

        // === Borne de coupure ===
        public Enums.Enums.EtatChoix? Borne_Coupure_Etat_Physique { get; set; }

        // === Compteur de foudre ===
        public Enums.Enums.EtatChoix? Compteur_Foudre { get; set; }
        /// <summary>
        /// The reading is kept apart from the choice, so a state can be recorded without a number
        /// and the number stays null.
        /// </summary>
        public decimal? Compteur_Foudre_Valeur { get; set; }

        // === Emprise de descente ===
        public Enums.Enums.EtatChoix? Emprise_Etat_Physique { get; set; }

        // === Organe de déconnexion des raccords ===
        public Enums.Enums.EtatChoix? Organe_Deconnexion_Etat_Raccord { get; set; }

        // === Barrette de déconnexion ouverte ===
        public Enums.Enums.EtatChoix? Resistance_Barrette_Ouverte { get; set; }
        /// <summary>
        /// Same split as the lightning counter: the choice gives the verdict, the decimal the
        /// measured value.
        /// </summary>
        public decimal? Resistance_Barrette_Ouverte_Val { get; set; }

        // === Barrette de déconnexion fermée ===
        public Enums.Enums.EtatChoix? Resistance_Barrette_Fermee { get; set; }
        /// <summary>
        /// Closed-strip reading, kept separate from the open-strip one so both measurements survive
        /// side by side.
        /// </summary>
        public decimal? Resistance_Barrette_Fermee_Val { get; set; }

        // === Distance de séparation ===
        public Enums.Enums.EtatChoix? Distance_Separation_Respectee { get; set; }

        // === Equipotentialité des conducteurs ===
        public Enums.Enums.EtatChoix? Equipo_Existantes_Etat_Physique { get; set; }
        public Enums.Enums.EtatChoix? Equipo_Existantes_Corrosion { get; set; }

        // === Equipotentialité des conducteurs des nouveaux équipements ===
        public Enums.Enums.EtatChoix? Nouveau_Equip_Distance_Resp { get; set; }
        public Enums.Enums.EtatChoix? Nouveau_Equip_Lep { get; set; }

        // === Equipotentialité des conducteurs des équipements déposés ===
        public Enums.Enums.EtatChoix? Equip_Depose_Lep { get; set; }
        public Enums.Enums.EtatChoix? Equip_Depose_Continuit_SPF { get; set; }

        // === Mesure d'équipotentialité ===
        public Enums.Enums.EtatChoix? Equipotentialite_Mesure { get; set; }
        /// <summary>
        /// Nullable so a bonding check marked without a measurement does not show a false zero.
        /// </summary>
        public decimal? Equipotentialite_Mesure_Val { get; set; }

        // === Tension pas sécurité ===
        public Enums.Enums.EtatChoix? Tension_Pas_Securite_Etat_Sol { get; set; }

        // === Métadonnées de la descente (copiées de la descente) ===
        public int? Descente_Ordre { get; set; }
        /// <summary>
        /// Order and number are copied from the descent, so renumbering the descent later does not
        /// change this visit's report.
        /// </summary>
        public string? Descente_Numero { get; set; }

        /// <summary>
        /// Defaults to true so newly created results are active without the caller setting it.
        /// </summary>
        public bool IsActive { get; set; } = true;
    }
}
