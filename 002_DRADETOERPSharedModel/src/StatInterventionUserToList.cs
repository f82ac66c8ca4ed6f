namespace DRADETO.ERP.Shared.Model
{
      /// <summary>
      /// Counters summed over a set of users rather than a single user. An empty or null UsesrIds
      /// list leaves the counters with no user scope.
      /// </summary>
      public class StatInterventionUserToList
      {
            /// <summary>
            /// Identifiant
            /// </summary>
            public int CompanyId { get; set; }

            /// <summary>
            /// Identifiants des utilisateurs
            /// </summary>
            public List<int> UsesrIds { get; set; }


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
                  // Colours come from the shared palette, so all three stat classes show each
                  // state in the same colour.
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
                  get
                  {
                        return Shared.Enums.GetEtatIntervention_HexColor(Shared.Enums.InterventionEtatPlanification.Plannifiee);
                  }
            }

      }
}
