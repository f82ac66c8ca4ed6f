/*
 * Editable record of one cloche on a site. It holds diameters, weight, measurements Cote_A to
 * Cote_Z plus Cote_Voie, and details for battant, chape and joug. It also holds volee and
 * tintement equipment, dating fields and the last recorded states. It is a plain property bag with
 * no behavior.
 */
using static DRADETO.ERP.Shared.Model.Enums.Enums;
using System;

namespace DRADETO.ERP.Shared.Model
{
    public class ClocheToEdit
    {
        public int? Id { get; set; }
        /// <summary>
        /// No initializer, so a new instance starts inactive. Several other records in this model
        /// default IsActive to true instead.
        /// </summary>
        public bool IsActive { get; set; }
        public int? Site_Id { get; set; }
        /// <summary>
        /// A non-nullable int, so an unset order reads as 0 rather than null.
        /// </summary>
        public int Ordre { get; set; }
        public string? Numero { get; set; }
        public decimal? Diametre { get; set; }
        /// <summary>
        /// A second diameter value kept alongside Diametre; Cote_B_2 follows the same pattern for
        /// Cote_B.
        /// </summary>
        public decimal? Diametre_2 { get; set; }
        public decimal? Battant_Taille_Frappe { get; set; }
        public string? Battant_Txt { get; set; }
        public decimal? Chape_Largeur { get; set; }
        public decimal? Chape_Diametre { get; set; }
        public string? Chape_Txt { get; set; }
        public Joug_Materiau? Joug_Materiaux { get; set; }
        public Joug_Type? Joug_Type { get; set; }
        public string? Joug_Txt { get; set; }
        /// <summary>
        /// Each bool flag pairs with a free-text _Txt field, and Volee_Annee through Volee_Coffret
        /// carry further volee details. Tintement follows the same layout.
        /// </summary>
        public bool Volee { get; set; }
        public string? Volee_Txt { get; set; }
        public bool Tintement { get; set; }
        public string? Tintement_Txt { get; set; }
        public decimal? Poids { get; set; }
        /// <summary>
        /// Nullable bools here and on Felee let "not recorded" differ from false, unlike the plain
        /// bool flags around them.
        /// </summary>
        public bool? MSB { get; set; }
        public bool? Felee { get; set; }
        /// <summary>
        /// A full date, kept apart from the year-only Annee_Fabrication; nothing here derives one
        /// from the other.
        /// </summary>
        public DateOnly? Date_Cloche { get; set; }
        public string? Fondeur { get; set; }
        /// <summary>
        /// The matching fields on InterventionClocheToEdit are spelled Epaisseur_Bords_Neufs and
        /// Epaisseur_Bords_Uses, with a trailing s. Mapping code has to pair them by hand.
        /// </summary>
        public decimal? Epaisseur_Bords_Neuf { get; set; }
        public decimal? Epaisseur_Bords_Use { get; set; }
        public decimal? Cote_A { get; set; }
        public decimal? Cote_B { get; set; }
        public decimal? Cote_B_2 { get; set; }
        public decimal? Cote_C { get; set; }
        public decimal? Cote_D { get; set; }
        public decimal? Cote_E { get; set; }
        public decimal? Cote_F { get; set; }
        public decimal? Cote_G { get; set; }
        public decimal? Cote_H { get; set; }
        public decimal? Cote_I { get; set; }
        public decimal? Cote_J { get; set; }
        public decimal? Cote_K { get; set; }
        public decimal? Cote_L { get; set; }
        public decimal? Cote_M { get; set; }
        public decimal? Cote_N { get; set; }
        public decimal? Cote_O { get; set; }
        public decimal? Cote_P { get; set; }
        public decimal? Cote_Q { get; set; }
        public decimal? Cote_R { get; set; }
        public decimal? Cote_S { get; set; }
        public decimal? Cote_T { get; set; }
        public decimal? Cote_U { get; set; }
        public decimal? Cote_V { get; set; }
        public decimal? Cote_W { get; set; }
        public decimal? Cote_X { get; set; }
        public decimal? Cote_Y { get; set; }
        public decimal? Cote_Z { get; set; }
        public decimal? Cote_Voie { get; set; }
        public string? Observations { get; set; }
        public int? Volee_Annee { get; set; }
        public Volee_Alimentation? Volee_Alimentation { get; set; }
        public Volee_Type? Volee_Type { get; set; }
        public bool Volee_HM { get; set; }
        public bool Volee_Moteur { get; set; }
        public bool Volee_Coffret { get; set; }
        public int? Tintement_Annee { get; set; }
        public Tintement_Alimentation? Tintement_Alimentation { get; set; }
        public Tintement_Type? Tintement_Type { get; set; }
        public bool Tintement_HM { get; set; }
        public bool Tintement_Moteur { get; set; }
        public bool Tintement_Coffret { get; set; }
        public int? Annee_Fabrication { get; set; }
        public string? Note { get; set; }
        /// <summary>
        /// Uses the same enum types as the Etat_* fields of InterventionClocheToEdit. Nothing in
        /// this class copies values between them.
        /// </summary>
        public Etat_Battant? Dernier_Etat_Battant { get; set; }
        public Etat_Chape? Dernier_Etat_Chape { get; set; }
        public Etat_Joug? Dernier_Etat_Joug { get; set; }
        public bool Percee { get; set; }
        public bool Quart_Tour { get; set; }
        public bool Joug_MSB { get; set; }
        public bool Joug_Roue { get; set; }
        public decimal? Joug_Roue_Diametre { get; set; }
        public bool Fixe { get; set; }
        public int? Battant_Annee { get; set; }
        public int? Chape_Annee { get; set; }
        public int? Joug_Annee { get; set; }
    }
}
