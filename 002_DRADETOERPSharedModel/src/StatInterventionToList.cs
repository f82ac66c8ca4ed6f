namespace DRADETO.ERP.Shared.Model
{
      /// <summary>
      /// Holds two sets of the same counters: the "_Tous" set covers all writers of the company and
      /// the "_User" set covers only UserId. Both sets share the colour properties below.
      /// </summary>
      public class StatInterventionToList
      {
            /// <summary>
            /// Identifiant
            /// </summary>
            public int CompanyId { get; set; }

            /// <summary>
            /// Identifiant utilisateur
            /// </summary>
            public int UserId { get; set; }


            //*********** TOUS LES REDACTEURS ************/
            /// <summary>
            /// Nb interventions planifiées la semaine
            /// </summary>
            public int? NbInterventionsPlanifieesSemaine_Tous { get; set; }

            /// <summary>
            /// Nb interventions planifiées le mois
            /// </summary>
            public int? NbInterventionsPlanifieesMois_Tous { get; set; }


            /// <summary>
            /// Nb interventions planifiées l'année
            /// </summary>
            public int? NbInterventionsPlanifieesAnnee_Tous { get; set; }


            /// <summary>
            /// Nb interventions à finir
            /// </summary>
            public int? NbInterventionsAFinir_Tous { get; set; }


            /// <summary>
            /// Nb interventions en retard
            /// </summary>
            public int? NbInterventionsRetard_Tous { get; set; }


            //************** UTILISATEUR ******************/

            /// <summary>
            /// Nb interventions planifiées la semaine
            /// </summary>
            public int? NbInterventionsPlanifieesSemaine_User { get; set; }

            /// <summary>
            /// Nb interventions planifiées le mois
            /// </summary>
            public int? NbInterventionsPlanifieesMois_User { get; set; }


            /// <summary>
            /// Nb interventions planifiées l'année
            /// </summary>
            public int? NbInterventionsPlanifieesAnnee_User { get; set; }


            /// <summary>
            /// Nb interventions à finir
            /// </summary>
            public int? NbInterventionsAFinir_User { get; set; }


            /// <summary>
            /// Nb interventions en retard
            /// </summary>
            public int? NbInterventionsRetard_User { get; set; }




            /// <summary>
            /// Couleur "A Finir"
            /// </summary>
            public string CouleurEtatIntervention_AFinir
            {
                  // Computed from the shared palette on each read, so this always matches the
                  // company and user-group dashboards.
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
                  // Late-state colour, from the same lookup used by the sibling stat classes.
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
                  // Planned-state colour. The enum spelling "Plannifiee" is kept as it stands.
                  get
                  {
                        return Shared.Enums.GetEtatIntervention_HexColor(Shared.Enums.InterventionEtatPlanification.Plannifiee);
                  }
            }
      }
}
