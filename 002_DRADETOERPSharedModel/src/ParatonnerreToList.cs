/*
 * Flat list-row model: an identifier inherited from ObjectWithId, plus boolean flags, optional
 * measurements, selections typed by the shared Enums class, and free-text fields, with its
 * Descentes rows nested as a list. It has no behaviour of its own, since every member is an
 * auto-property. Bool members start as false. Nullable members stay null until a caller sets them,
 * which keeps "not entered" apart from zero or the first enum value.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.Shared.Model
{
    public class ParatonnerreToList : ObjectWithId
    {
        public bool IsActive { get; set; }

        /// <summary>
        /// Nullable, so a row can exist with no Site_Id, and null is never confused with any real
        /// id.
        /// </summary>
        public int? Site_Id { get; set; }

        public string? Commentaire { get; set; }

        public int? Ordre { get; set; }

        public string? Numero { get; set; }

        public bool Has_Paratonnerre { get; set; }

        public bool Has_Croix { get; set; }

        public bool Has_Coq { get; set; }

        public bool Has_Prise_Terre { get; set; }

        /// <summary>
        /// No code here ties this value to Has_Prise_Terre, so callers set and read each one
        /// independently.
        /// </summary>
        public decimal? Prise_Terre_Valeur { get; set; }

        public Pointe_PDA_Type? Pointe_PDA_Type { get; set; }

        public Pointe_Marque? Pointe_Marque { get; set; }

        /// <summary>
        /// Free-text companion to the Pointe_Marque enum; nothing here decides which of the two is
        /// filled.
        /// </summary>
        public string? Pointe_Marque_Txt { get; set; }

        public bool Pointe_PDA_Testable_Dist { get; set; }

        public Alimentation? Alimentation { get; set; }

        public Couverture_Clocher? Couverture_Clocher { get; set; }

        /// <summary>
        /// Text companion to Couverture_Clocher, filled and read independently of the enum value.
        /// </summary>
        public string? Couverture_Clocher_Autre { get; set; }

        public Nef? Nef { get; set; }

        public string? Nef_Autre { get; set; }

        // Equipotentialite entre les prises de terre

        public bool Equipotentialite_Prises_Terre { get; set; }

        public bool Parafoudre { get; set; }

        #region A_Prevoir

        /// <summary>
        /// Every bool in this region defaults to false, so a new row has nothing flagged.
        /// </summary>
        public bool A_Prevoir_Croix { get; set; }

        public bool A_Prevoir_Coq { get; set; }

        public bool A_Prevoir_Fourreau_Coq { get; set; }

        public bool A_Prevoir_Pointe_Inerte { get; set; }

        public bool A_Prevoir_Pointe_Ion { get; set; }

        public bool A_Prevoir_Descente { get; set; }

        public bool A_Prevoir_Rond { get; set; }

        public bool A_Prevoir_Joint_Controle { get; set; }

        public bool A_Prevoir_Gaine_Protection { get; set; }

        public bool A_Prevoir_Prise_Terre { get; set; }

        public bool A_Prevoir_Tranchees { get; set; }

        public bool A_Prevoir_Terre_Elec { get; set; }

        public bool A_Prevoir_Equi_Terre_Elec { get; set; }

        public bool A_Prevoir_Equi_Prises_Terre { get; set; }

        public bool A_Prevoir_Parafoudre { get; set; }

        /// <summary>
        /// Null means no value given, not 0 metres.
        /// </summary>
        public decimal? A_Prevoir_Grue_Hauteur_m { get; set; }

        public decimal? A_Prevoir_Grue_Deport_m { get; set; }

        public bool A_Prevoir_Corde { get; set; }

        public bool A_Prevoir_Echafaudage { get; set; }

        public decimal? Batiment_Longueur { get; set; }

        public decimal? Batiment_Hauteur_Nef { get; set; }

        public Pointe_Ionisante_Type? A_Prevoir_Pointe_Ionisante_Type { get; set; }

        /// <summary>
        /// Held as short? rather than an enum, so any short value is accepted here.
        /// </summary>
        public short? A_Prevoir_Parafoudre_Type { get; set; }

        #endregion A_Prevoir

        /// <summary>
        /// Two fixed slots, each made of a flag, an Alimentation-typed tension and a comment; a
        /// third slot would need new properties.
        /// </summary>
        public bool Parafoudre_1 { get; set; }

        public Alimentation? Parafoudre_1_Tension { get; set; }

        public string? Parafoudre_1_Commentaire { get; set; }

        public bool Parafoudre_2 { get; set; }

        public Alimentation? Parafoudre_2_Tension { get; set; }

        public string? Parafoudre_2_Commentaire { get; set; }

        /// <summary>
        /// Repeats the two-slot pattern above under the A_Prevoir prefix.
        /// </summary>
        public bool A_Prevoir_Parafoudre_1 { get; set; }

        public Alimentation? A_Prevoir_Parafoudre_1_Tension { get; set; }

        public string? A_Prevoir_Parafoudre_1_Commentaire { get; set; }

        public bool A_Prevoir_Parafoudre_2 { get; set; }

        public Alimentation? A_Prevoir_Parafoudre_2_Tension { get; set; }

        public string? A_Prevoir_Parafoudre_2_Commentaire { get; set; }

        // Nouvelles propriétés pour la génération d'offres commerciales

        public int? Paratonnerre_Annee { get; set; }

        public decimal? Batiment_Hauteur { get; set; }

        public decimal? Batiment_Hauteur_Toit { get; set; }

        public decimal? Batiment_Hauteur_Choeur { get; set; }

        public decimal? Batiment_Largeur { get; set; }

        public decimal? Batiment_E { get; set; }

        public decimal? Batiment_F { get; set; }

        public string? Observations { get; set; }

        /// <summary>
        /// Nullable list, so null and empty are distinct states that consumers must both handle.
        /// </summary>
        public List<ParatonnerreDescenteToList>? Descentes { get; set; }
    }
}
