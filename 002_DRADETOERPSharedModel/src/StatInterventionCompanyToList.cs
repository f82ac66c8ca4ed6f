namespace DRADETO.ERP.Shared.Model
{
      /// <summary>
      /// Dashboard counters for one company. Counts are nullable, so a missing figure stays
      /// distinct from a zero; the colour properties are computed on every read and are not stored.
      /// </summary>
      public class StatInterventionCompanyToList
      {
            /// <summary>
            /// Identifiant
            /// </summary>
            public int CompanyId { get; set; }

            /// <summary>
            /// Nb interventions planifiées la semaine
            /// </summary>
            public int? NbInterventionsPlanifieesSemaine { get; set; }

            /// <summary>
            /// Nb interventions planifiées le mois
            /// </summary>
            public int? NbInterventionsPlanifieesMois { get; set; }


            /// <summary>
            /// Nb interventions planifiées l'année
            /// </summary>
            public int? NbInterventionsPlanifieesAnnee { get; set; }


            /// <summary>
            /// Nb interventions à finir
            /// </summary>
            public int? NbInterventionsAFinir { get; set; }


            /// <summary>
            /// Nb interventions en retard
            /// </summary>
            public int? NbInterventionsRetard { get; set; }


            /// <summary>
            /// Couleur "A Finir"
            /// </summary>
            public string CouleurEtatIntervention_AFinir
            {
                  // Computed on every read from the shared state palette, so the dashboard colour
                  // always matches the planning screens' colour for the same state.
                  get
                  {
                        return Shared.Enums.GetEtatIntervention_HexColor(Shared.Enums.InterventionEtatPlanification.AFinir);
                  }
            }

            /// <summary>
            /// Couleur "En retard"
            /// </summary>
            public string CouleurEtatIntervention_EnRetard
            {
                  // Same lookup as the "A Finir" colour, for the late state.
                  get
                  {
                        return Shared.Enums.GetEtatIntervention_HexColor(Shared.Enums.InterventionEtatPlanification.EnRetard);
                  }
            }

            /// <summary>
            /// Couleur "Planifiée"
            /// </summary>
            public string CouleurEtatIntervention_Plannifiee
            {
                  // The enum member is spelled "Plannifiee"; use that spelling when referring to
                  // it.
                  get
                  {
                        return Shared.Enums.GetEtatIntervention_HexColor(Shared.Enums.InterventionEtatPlanification.Plannifiee);
                  }
            }




      }
}
