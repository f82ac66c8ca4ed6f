namespace DRADETO.ERP.Shared.Model
{
      /// <summary>
      /// Per-company site and contract statistics. Null counters mean the figure was not computed;
      /// the percentage properties below turn nulls into display values.
      /// </summary>
      public class StatSiteToList
      {
            /// <summary>
            /// Identifiant
            /// </summary>
            public int CompanyId { get; set; }


            /// <summary>
            /// Nb sites
            /// </summary>
            public int? NbSites { get; set; }

            /// <summary>
            /// Nb Contrats Cloche Total
            /// </summary>
            public int? NbContratsClocheTotal { get; set; }

            /// <summary>
            /// Nb Contrats Cloche Warning
            /// </summary>
            public int? NbContratsClocheWarning { get; set; }

            /// <summary>
            /// Nb Contrats Cloche Alerte
            /// </summary>
            public int? NbContratsClocheAlerte { get; set; }

            /// <summary>
            /// Nb Contrats Paratonnerre Total
            /// </summary>
            public int? NbContratsParatonnerreTotal { get; set; }

            /// <summary>
            /// Nb Contrats Paratonnerre Warning
            /// </summary>
            public int? NbContratsParatonnerreWarning { get; set; }

            /// <summary>
            /// Nb Contrats Paratonnerre Alerte
            /// </summary>
            public int? NbContratsParatonnerreAlerte { get; set; }


            /// <summary>
            /// Nb Interventions Cloche Warning
            /// </summary>
            public int? NbInterventionClocheWarning { get; set; }


            /// <summary>
            /// Nb Interventions Cloche Alerte
            /// </summary>
            public int? NbInterventionClocheAlerte { get; set; }


            /// <summary>
            /// Nb Interventions Paratonnerre Warning
            /// </summary>
            public int? NbInterventionParatonnerreWarning { get; set; }


            /// <summary>
            /// Nb Interventions Paratonnerre Alerte
            /// </summary>
            public int? NbInterventionParatonnerreAlerte { get; set; }

            //-------

            /// <summary>
            /// Nb Interventions CE Cloches à réaliser
            /// </summary>
            public int? NbInterventionCEClochesARealiser { get; set; }

            /// <summary>
            /// Nb Interventions CE Cloches réalisées
            /// </summary>
            public int? NbInterventionCEClochesRealisees { get; set; }

            /// <summary>
            /// % Interventions CE Cloches réalisées
            /// </summary>
            public double NbInterventionCEClochesRealiseesPourcent
            {
                  // A zero or missing target counts as fully done (100), not 0 and not a division
                  // by zero. With targets but no completed count, the result is 0. Example: 3 done
                  // out of 4 gives 75.0. The result can exceed 100 if more visits were done than
                  // planned.
                  get
                  {
                        // This test comes first, so the division below never runs with a zero
                        // denominator.
                        if (!NbInterventionCEClochesARealiser.HasValue || NbInterventionCEClochesARealiser.Value == 0)
                        {
                              return 100;
                        }
                        else if (!NbInterventionCEClochesRealisees.HasValue)
                        {
                              return 0;
                        }
                        else
                        {
                              // Both operands are cast to double to avoid integer division; 3/4 as
                              // ints would give 0.
                              return (double)(((double)NbInterventionCEClochesRealisees.Value / (double)NbInterventionCEClochesARealiser.Value) * 100.0);
                        }
                  }
            }

            //-------

            /// <summary>
            /// Nb Interventions CE Para à réaliser
            /// </summary>
            public int? NbInterventionCEParatonnerresARealiser { get; set; }

            /// <summary>
            /// Nb Interventions CE Para réalisées
            /// </summary>
            public int? NbInterventionCEParatonnerresRealisees { get; set; }

            /// <summary>
            /// % Interventions CE Para réalisées
            /// </summary>
            public double NbInterventionCEParatonnerresRealiseesPourcent
            {
                  // Same rules as the bell percentage: no target gives 100, a target but no done
                  // count gives 0, otherwise done/target*100. Example: 1 out of 2 gives 50.0.
                  get
                  {
                        if (!NbInterventionCEParatonnerresARealiser.HasValue || NbInterventionCEParatonnerresARealiser.Value == 0)
                        {
                              return 100;
                        }
                        else if (!NbInterventionCEParatonnerresRealisees.HasValue)
                        {
                              return 0;
                        }
                        else
                        {
                              // Division in double; the zero-target case was already handled
                              // above.
                              return (double)(((double)NbInterventionCEParatonnerresRealisees.Value / (double)NbInterventionCEParatonnerresARealiser.Value) * 100.0);
                        }
                  }
            }

            //-------

            /// <summary>
            /// Nb Interventions Cloches autre réalisées
            /// </summary>
            public int? NbInterventionClochesAutreRealisees { get; set; }


            /// <summary>
            /// Nb Interventions Paratonnerres autre réalisées
            /// </summary>
            public int? NbInterventionParatonnerresAutreRealisees { get; set; }

            //-------

            /// <summary>
            /// Nb Interventions Dépannage réalisées
            /// </summary>
            public int? NbInterventionDepannageRealisees { get; set; }

            /// <summary>
            /// Nb Interventions Travaux réalisées
            /// </summary>
            public int? NbInterventionTravauxRealisees { get; set; }
      }



}
