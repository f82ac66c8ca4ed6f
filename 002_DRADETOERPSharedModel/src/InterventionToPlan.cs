using Fenvanex.Framework.Net.Core.Model.Base;
using System.ComponentModel.DataAnnotations;

namespace DRADETO.ERP.Shared.Model
{
      /// <summary>
      /// Planning row for one visit. Id is null until the visit has been saved. The sort properties
      /// read through Site and return null when Site is null.
      /// </summary>
      public class InterventionToPlan
      {
            /// <summary>
            /// Identifiant
            /// </summary>
            public int? Id { get; set; }

            /// <summary>
            /// Est actif
            /// </summary>
            public bool IsActive { get; set; } = false;


            /// <summary>
            /// Site
            /// </summary>
            public SiteToList? Site { get; set; }


            /// <summary>
            /// Liste des redacteurs selectionnés
            /// </summary>
            public List<InterventionUserToList>? SelectedUsers { get; set; }

            /// <summary>
            /// Affichage des redacteurs
            /// </summary>
            public string? SelectedUsers_Display
            {
                  // Builds a comma-joined list of names with no spaces, for example "A,B". A null
                  // list gives an empty string, never null.
                  get
                  {
                        string strSelectedUsers_Display = string.Empty;

                        if (SelectedUsers != null)
                        {
                              // A null FullName adds an empty segment, so the output can contain
                              // ",,".
                              foreach (InterventionUserToList interventionUser in SelectedUsers)
                              {
                                    strSelectedUsers_Display += interventionUser.FullName + ",";
                              }
                              // Removes the trailing comma added by the loop. TrimEnd also strips
                              // any commas that end the last name.
                              strSelectedUsers_Display = strSelectedUsers_Display.TrimEnd(',');

                        }


                        return strSelectedUsers_Display;
                  }

            }

            /// <summary>
            /// Responsable
            /// </summary>
            public InterventionUserToList? ResponsableUser { get; set; }


            /// <summary>
            /// Date de planification début
            /// </summary>
            public DateOnly? Date_Planifiee_Debut { get; set; }

            /// <summary>
            /// Date de planification fin
            /// </summary>
            public DateOnly? Date_Planifiee_Fin { get; set; }

            /// <summary>
            /// Date de l'intervention
            /// </summary>
            public DateOnly? Date_Intervention { get; set; }

            /// <summary>
            /// Durée passé en minutes
            /// </summary>
            public int? Temps_Passe { get; set; }

            /// <summary>
            /// Kilométrage
            /// </summary>
            public decimal? Kilometrage { get; set; }

            /// <summary>
            /// Observations
            /// </summary>
            public string? Observations { get; set; }

            /// <summary>
            /// A faire
            /// </summary>
            public string? A_Faire { get; set; }

            /// <summary>
            /// Intervention facturée
            /// </summary>
            public bool Intervention_Facturee { get; set; } = false;


            /// <summary>
            /// A Finir
            /// </summary>
            public bool A_Finir { get; set; } = false;


            /// <summary>
            /// Est un déplacement
            /// </summary>
            public bool Is_Deplacement { get; set; } = false;

            /// <summary>
            /// Heure début
            /// </summary>
            public TimeOnly? Heure_Debut { get; set; }

            /// <summary>
            /// Heure fin
            /// </summary>
            public TimeOnly? Heure_Fin { get; set; }


            /// <summary>
            /// Autre
            /// </summary>
            public string? Autre { get; set; }


            /// <summary>
            /// CE Cloche
            /// </summary>
            public bool CE_Cloche { get; set; } = false;



            /// <summary>
            /// CE Paratonnerre
            /// </summary>
            public bool CE_Paratonnerre { get; set; } = false;


            /// <summary>
            /// Dépannage CE
            /// </summary>
            public bool Depannage_CE { get; set; } = false;


            /// <summary>
            /// Travaux
            /// </summary>
            public bool Travaux { get; set; } = false;


            /// <summary>
            /// Date Appel
            /// </summary>
            public DateOnly? Date_Appel { get; set; }


            /// <summary>
            /// Heure Appel
            /// </summary>
            public TimeOnly? Heure_Appel { get; set; }


            /// <summary>
            /// Identifiant de la facture
            /// </summary>
            public int? FactureId { get; set; }



            /// <summary>
            /// Identifiant du devis
            /// </summary>
            public int? DevisId { get; set; }



            /// <summary>
            /// Identifiant du document attaché
            /// </summary>
            public int? AppFileId { get; set; }




            /// <summary>
            /// Code postal du site, un si site.id=0 alors récupère le code postal du client de l'intervention
            /// </summary>
            public string? CodePostalSiteOrClientForSort
            {
                  // Postal code used for sorting. The fallback to the client's code is decided by
                  // SiteToList; null when no site is attached.
                  get
                  {
                        return Site?.CodePostalSiteOrClient;
                  }
            }

            /// <summary>
            /// Nom du client pour trier
            /// </summary>
            public string? NomClientForSort
            {
                  // Client name used for sorting; null when Site is null.
                  get
                  {
                        return Site?.NomClient;
                  }
            }






      }

}
