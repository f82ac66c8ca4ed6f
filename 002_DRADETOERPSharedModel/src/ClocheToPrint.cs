using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.Shared.Model
{
      /// <summary>
      /// Printable bell sheet. Nullable measurements stay empty on the sheet rather than printing
      /// 0; the *_ToDisplay properties turn the enum values into labels.
      /// </summary>
      public class ClocheToPrint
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
            public SiteToPrint? Site { get; set; }

            /// <summary>
            /// Client
            /// </summary>
            public ToPrint.ClientInfoToPrint? Client { get; set; }

            /// <summary>
            /// Ordre
            /// </summary>
            public int Ordre { get; set; }


            /// <summary>
            /// Numéro de la cloche
            /// </summary>
            public string? Numero { get; set; }


            /// <summary>
            /// Diamètre
            /// </summary>
            public decimal? Diametre { get; set; }

            /// <summary>
            /// Diamètre
            /// </summary>
            public decimal? Diametre_2 { get; set; }

            /// <summary>
            /// Battant Taille Frappe
            /// </summary>
            public decimal? Battant_Taille_Frappe { get; set; } = null;

            /// <summary>
            /// Battant Txt
            /// </summary>
            public string? Battant_Txt { get; set; }

            /// <summary>
            /// Chape  - Largeur
            /// </summary>
            public decimal? Chape_Largeur { get; set; } = null;

            /// <summary>
            /// Chape - Diamètre
            /// </summary>
            public decimal? Chape_Diametre { get; set; } = null;

            /// <summary>
            /// Chape Txt
            /// </summary>
            public string? Chape_Txt { get; set; }

            /// <summary>
            /// Joug Materiaux
            /// </summary>
            public Joug_Materiau? Joug_Materiaux { get; set; }

            /// <summary>
            /// Label for the yoke material, built from the enum through a helper that receives the
            /// value even when it is null.
            /// </summary>
            public string Joug_Materiaux_ToDisplay
            {
                  get
                  {
                        return Joug_Materiau_GetDescription(Joug_Materiaux);
                  }
            }

            /// <summary>
            /// Joug Type
            /// </summary>
            public Joug_Type? Joug_Type { get; set; }

            /// <summary>
            /// Label for the yoke type, from the same kind of helper.
            /// </summary>
            public string Joug_Type_ToDisplay
            {
                  get
                  {
                        return Joug_Type_GetDescription(Joug_Type);
                  }
            }


            /// <summary>
            /// Joug Txt
            /// </summary>
            public string? Joug_Txt { get; set; }

            /// <summary>
            /// Mise à Sec
            /// </summary>
            public bool Volee { get; set; } = false;

            /// <summary>
            /// Mise à sec Txt
            /// </summary>
            public string? Volee_Txt { get; set; }

            /// <summary>
            /// Tintement Manuel
            /// </summary>
            public bool Tintement { get; set; } = false;

            /// <summary>
            /// Tintement Txt
            /// </summary>
            public string? Tintement_Txt { get; set; }

            /// <summary>
            /// Poids
            /// </summary>
            public decimal? Poids { get; set; } = null;

            /// <summary>
            /// MSB
            /// </summary>
            public bool? MSB { get; set; } = null;


            /// <summary>
            /// Fêlée
            /// </summary>
            public bool? Felee { get; set; } = null;

            /// <summary>
            /// Date Cloche
            /// </summary>
            public DateOnly? Date_Cloche { get; set; } = null;


            /// <summary>
            /// Fondeur
            /// </summary>
            public string? Fondeur { get; set; }


            /// <summary>
            /// Epaisseur bords Neuf
            /// </summary>
            public decimal? Epaisseur_Bords_Neuf { get; set; } = null;

            /// <summary>
            /// Epaisseur bords Usé
            /// </summary>
            public decimal? Epaisseur_Bords_Use { get; set; } = null;


            /// <summary>
            /// Cote A - Hauteur totale
            /// </summary>
            public decimal? Cote_A { get; set; } = null;

            /// <summary>
            /// Cote B - Diamètre base
            /// </summary>
            public decimal? Cote_B { get; set; } = null;


            /// <summary>
            /// Cote B2 - Diamètre base
            /// </summary>
            public decimal? Cote_B_2 { get; set; } = null;

            /// <summary>
            /// Cote C - Hauteur cerveau
            /// </summary>
            public decimal? Cote_C { get; set; } = null;

            /// <summary>
            /// Cote D - Diamètre cerveau
            /// </summary>
            public decimal? Cote_D { get; set; } = null;

            /// <summary>
            /// Cote E - Diamètre couronnement
            /// </summary>
            public decimal? Cote_E { get; set; } = null;

            /// <summary>
            /// Cote F - Diamètre ouverture couronne
            /// </summary>
            public decimal? Cote_F { get; set; } = null;

            /// <summary> 
            /// Cote G - Haut couronne
            /// </summary>
            public decimal? Cote_G { get; set; } = null;

            /// <summary>
            /// Cote H (l) - Larg haut Couronne
            /// </summary>
            public decimal? Cote_H { get; set; } = null;

            /// <summary>
            /// Cote I - Haut chapitéeau
            /// </summary>
            public decimal? Cote_I { get; set; } = null;

            /// <summary>
            /// Cote J - Larg sommet chapitéeau
            /// </summary>
            public decimal? Cote_J { get; set; } = null;

            /// <summary>
            /// Cote K - Larg mi chapiteau
            /// </summary>
            public decimal? Cote_K { get; set; } = null;

            /// <summary>
            /// Cote L - Larg pied chapiteau
            /// </summary>
            public decimal? Cote_L { get; set; } = null;

            /// <summary>
            /// Cote M - Haut entree couronne
            /// </summary>
            public decimal? Cote_M { get; set; } = null;

            /// <summary>
            /// Cote N - Haut épaull couronne
            /// </summary>
            public decimal? Cote_N { get; set; } = null;

            /// <summary>
            /// Cote O - Dist arrivée couronne
            /// </summary>
            public decimal? Cote_O { get; set; } = null;


            /// <summary>
            /// Cote P - Larg piedroi anse
            /// </summary>
            public decimal? Cote_P { get; set; } = null;

            /// <summary>
            /// Cote Q - Larg haut anse
            /// </summary>
            public decimal? Cote_Q { get; set; } = null;

            /// <summary>
            /// Cote R - Haut anse
            /// </summary>
            public decimal? Cote_R { get; set; } = null;


            /// <summary>
            /// Conte S - Large ouverture anse
            /// </summary>
            public decimal? Cote_S { get; set; } = null;


            /// <summary>
            /// Cote T - trou anse
            /// </summary>
            public decimal? Cote_T { get; set; } = null;


            /// <summary>
            /// Cote U - env ouverture anse
            /// </summary>
            public decimal? Cote_U { get; set; } = null;


            /// <summary>
            /// Cote V - Larg épaull cerveau
            /// </summary>
            public decimal? Cote_V { get; set; } = null;


            /// <summary>
            /// Cote W - angle sommet
            /// </summary>
            public decimal? Cote_W { get; set; } = null;


            /// <summary>
            /// Cote X - Haut départ couro tampon
            /// </summary>
            public decimal? Cote_X { get; set; } = null;


            /// <summary>
            /// Cote Y - Haut fin couronne tampon
            /// </summary>
            public decimal? Cote_Y { get; set; } = null;


            /// <summary>
            /// Cote Z - Erp pont épaisseur couro tampon
            /// </summary>
            public decimal? Cote_Z { get; set; } = null;

            /// <summary>
            /// Hauteur de la cloche
            /// </summary>
            public decimal? Cote_Voie { get; set; } = null;


            /// <summary>
            /// Observations
            /// </summary>
            public string? Observations { get; set; }


            //--- Volée

            /// <summary>
            /// Volée Année
            /// </summary>
            public int? Volee_Annee { get; set; }

            /// <summary>
            /// Volée Alimentation
            /// </summary>
            public Volee_Alimentation? Volee_Alimentation { get; set; }

            /// <summary>
            /// Label for the swing-drive power supply.
            /// </summary>
            public string Volee_Alimentation_ToDisplay
            {
                  get
                  {
                        return Volee_Alimentation_GetDescription(Volee_Alimentation);
                  }
            }


            /// <summary>
            /// Volée Type
            /// </summary>
            public Volee_Type? Volee_Type { get; set; }

            /// <summary>
            /// Label for the swing-drive type.
            /// </summary>
            public string Volee_Type_ToDisplay
            {
                  get
                  {
                        return Volee_Type_GetDescription(Volee_Type);
                  }
            }

            /// <summary>
            /// Volée HM
            /// </summary>
            public bool Volee_HM { get; set; } = false;

            /// <summary>
            /// Volée Moteur
            /// </summary>
            public bool Volee_Moteur { get; set; } = false;

            /// <summary>
            /// Volée Coffret
            /// </summary>
            public bool Volee_Coffret { get; set; } = false;


            //--- Tintement

            /// <summary>
            /// Tintement Année
            /// </summary>
            public int? Tintement_Annee { get; set; }

            /// <summary>
            /// Tintement Alimentation
            /// </summary>
            public Tintement_Alimentation? Tintement_Alimentation { get; set; }

            /// <summary>
            /// Label for the chime-drive power supply.
            /// </summary>
            public string Tintement_Alimentation_ToDisplay
            {
                  get
                  {
                        return Tintement_Alimentation_GetDescription(Tintement_Alimentation);
                  }
            }

            /// <summary>
            /// Tintement Type
            /// </summary>
            public Tintement_Type? Tintement_Type { get; set; }

            /// <summary>
            /// Label for the chime-drive type.
            /// </summary>
            public string Tintement_Type_ToDisplay
            {
                  get
                  {
                        return Tintement_Type_GetDescription(Tintement_Type);
                  }
            }

            /// <summary>
            /// Tintement HM
            /// </summary>
            public bool Tintement_HM { get; set; } = false;

            /// <summary>
            /// Tintement Moteur
            /// </summary>
            public bool Tintement_Moteur { get; set; } = false;

            /// <summary>
            /// Tintement Coffret
            /// </summary>
            public bool Tintement_Coffret { get; set; } = false;

            //--- Observations

            /// <summary>
            /// Année de fabrication
            /// </summary>
            public int? Annee_Fabrication { get; set; }

            /// <summary>
            /// Note
            /// </summary>
            public string? Note { get; set; }


            //--- Visite

            /// <summary>
            /// Dernier Etat Battant
            /// </summary>
            public Etat_Battant? Dernier_Etat_Battant { get; set; }


            /// <summary>
            /// Label for the state of the clapper at the last visit.
            /// </summary>
            public string Dernier_Etat_Battant_ToDisplay
            {
                  get
                  {
                        return Etat_Battant_GetDescription(Dernier_Etat_Battant);
                  }
            }


            /// <summary>
            /// Dernier Etat Chape
            /// </summary>
            public Etat_Chape? Dernier_Etat_Chape { get; set; }

            /// <summary>
            /// Label for the state of the crown strap at the last visit.
            /// </summary>
            public string Dernier_Etat_Chape_ToDisplay
            {
                  get
                  {
                        return Etat_Chape_GetDescription(Dernier_Etat_Chape);
                  }
            }


            /// <summary>
            /// Dernier Etat Joug
            /// </summary>
            public Etat_Joug? Dernier_Etat_Joug { get; set; }

            /// <summary>
            /// Label for the state of the yoke at the last visit.
            /// </summary>
            public string Dernier_Etat_Joug_ToDisplay
            {
                  get
                  {
                        return Etat_Joug_GetDescription(Dernier_Etat_Joug);
                  }
            }

            /// <summary>
            /// Percée
            /// </summary>
            public bool Percee { get; set; }


            /// <summary>
            /// Quart de tour
            /// </summary>
            public bool Quart_Tour { get; set; }

            /// <summary>
            /// Jougs MSB
            /// </summary>
            public bool Joug_MSB { get; set; }

            /// <summary>
            /// Jougs Roue
            /// </summary>
            public bool Joug_Roue { get; set; }

            /// <summary>
            /// Jougs Roue Diametre
            /// </summary>
            public decimal? Joug_Roue_Diametre { get; set; }


            /// <summary>
            /// Fixe
            /// </summary>
            public bool Fixe { get; set; }

            /// <summary>
            /// Annee battant
            /// </summary>
            public int? Battant_Annee { get; set; }

            /// <summary>
            /// Annee Chape
            /// </summary>
            public int? Chape_Annee { get; set; }

            /// <summary>
            /// Annee Joug
            /// </summary>
            public int? Joug_Annee { get; set; }


      }
}
