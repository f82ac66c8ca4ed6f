/*
 * Describes one paratonnerre installation for creation or editing. It covers the parent site,
 * order and number, presence flags, pointe details, power supply, building covering and nef, the
 * state observed at the visit, a long set of A_Prevoir items, two parafoudres as found and two to
 * plan, building dimensions, and two lists of descentes. Each group is a set of flat properties.
 * The class has no methods and no initializers, so bools start false and nullables start null,
 * including IsActive and both lists.
 */
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.Shared.Model
{
    /// <summary>
    /// Paratonnerre pour édition/création via Blazor/Razor
    /// </summary>
    public class ParatonnerreToEdit
    {
        // ═══════════════════════════════════════════════════════════════════
        // IDENTIFIANTS
        // ═══════════════════════════════════════════════════════════════════
        public int? Id { get; set; }
        public bool IsActive { get; set; }

        // Parent site
        public int? Site_Id { get; set; }

        // Commentaire pour le remontage de l'info des parafoudres a devis/facture
        public string? Commentaire { get; set; }

        // ═══════════════════════════════════════════════════════════════════
        // INFORMATIONS GÉNÉRALES
        // ═══════════════════════════════════════════════════════════════════
        public int? Ordre { get; set; }
        /// <summary>
        /// Numero is free text beside the int Ordre.
        /// </summary>
        public string? Numero { get; set; }

        /// <summary>
        /// Has_ flags are independent; setting Has_Paratonnerre to false does not clear the others.
        /// </summary>
        public bool Has_Paratonnerre { get; set; }
        public bool Has_Croix { get; set; }
        public bool Has_Coq { get; set; }
        public bool Has_Prise_Terre { get; set; }
        /// <summary>
        /// Separate from Has_Prise_Terre and can be set whichever way that flag is.
        /// </summary>
        public decimal? Prise_Terre_Valeur { get; set; }

        // ═══════════════════════════════════════════════════════════════════
        // POINTE
        // ═══════════════════════════════════════════════════════════════════
        public Pointe_PDA_Type? Pointe_PDA_Type { get; set; }
        /// <summary>
        /// An enum brand and a free-text brand sit side by side; nothing here chooses one over the
        /// other.
        /// </summary>
        public Pointe_Marque? Pointe_Marque { get; set; }
        public string? Pointe_Marque_Txt { get; set; }
        /// <summary>
        /// Plain bool, so false also covers an unanswered question.
        /// </summary>
        public bool Pointe_PDA_Testable_Dist { get; set; }

        // ═══════════════════════════════════════════════════════════════════
        // ALIMENTATION
        // ═══════════════════════════════════════════════════════════════════
        public Alimentation? Alimentation { get; set; }

        // ═══════════════════════════════════════════════════════════════════
        // BÂTIMENT
        // ═══════════════════════════════════════════════════════════════════
        // Décrire la couverture du clocher (ardoise, zinc, tuiles, etc.)
        public Couverture_Clocher? Couverture_Clocher { get; set; }
        /// <summary>
        /// The _Autre string is kept next to the Couverture_Clocher enum; the class sets no rule on
        /// when either is filled.
        /// </summary>
        public string? Couverture_Clocher_Autre { get; set; }

        // Indexage Nef
        public Nef? Nef { get; set; }
        /// <summary>
        /// Same enum plus _Autre string pairing, here for Nef.
        /// </summary>
        public string? Nef_Autre { get; set; }

        // ═══════════════════════════════════════════════════════════════════
        // OBSERVATIONS DU MOMENT DE LA VISITE
        // ═══════════════════════════════════════════════════════════════════
        public bool Equipotentialite_Prises_Terre { get; set; }
        /// <summary>
        /// One overall flag, while Parafoudre_1 and Parafoudre_2 below hold per-unit details;
        /// nothing keeps them consistent.
        /// </summary>
        public bool Parafoudre { get; set; }

        // ═══════════════════════════════════════════════════════════════════
        // CONSTATS À PRÉVOIR
        // ═══════════════════════════════════════════════════════════════════
        public bool A_Prevoir_Croix { get; set; }
        /// <summary>
        /// A_Prevoir_ flags are independent bools, one per item, with no rule linking them to the
        /// Has_ flags above.
        /// </summary>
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
        /// <summary>
        /// Single flag separate from A_Prevoir_Parafoudre_1 and _2; the class does not derive one
        /// from the others.
        /// </summary>
        public bool A_Prevoir_Parafoudre { get; set; }
        /// <summary>
        /// Nullable decimals, so zero and unset remain distinct.
        /// </summary>
        public decimal? A_Prevoir_Grue_Hauteur_m { get; set; }
        public decimal? A_Prevoir_Grue_Deport_m { get; set; }
        public bool A_Prevoir_Corde { get; set; }
        public bool A_Prevoir_Echafaudage { get; set; }
        /// <summary>
        /// These two dimensions sit in the A_Prevoir group, apart from the other Batiment_
        /// dimensions further down.
        /// </summary>
        public decimal? Batiment_Longueur { get; set; }
        public decimal? Batiment_Hauteur_Nef { get; set; }
        /// <summary>
        /// The pointe ionisante type is an enum, while A_Prevoir_Parafoudre_Type below is a raw
        /// short whose values are not defined here.
        /// </summary>
        public Pointe_Ionisante_Type? A_Prevoir_Pointe_Ionisante_Type { get; set; }
        public short? A_Prevoir_Parafoudre_Type { get; set; }

        // ═══════════════════════════════════════════════════════════════════
        // PARAFOUDRE 1
        // ═══════════════════════════════════════════════════════════════════
        public bool Parafoudre_1 { get; set; }
        /// <summary>
        /// Tension reuses the Alimentation enum, the same type as the paratonnerre's own supply.
        /// </summary>
        public Alimentation? Parafoudre_1_Tension { get; set; }
        public string? Parafoudre_1_Commentaire { get; set; }

        // ═══════════════════════════════════════════════════════════════════
        // PARAFOUDRE 2
        // ═══════════════════════════════════════════════════════════════════
        public bool Parafoudre_2 { get; set; }
        /// <summary>
        /// Parafoudre_2 mirrors the Parafoudre_1 group property for property.
        /// </summary>
        public Alimentation? Parafoudre_2_Tension { get; set; }
        public string? Parafoudre_2_Commentaire { get; set; }

        // ═══════════════════════════════════════════════════════════════════
        // PARAFOUDRES À PRÉVOIR (pour le devis)
        // ═══════════════════════════════════════════════════════════════════
        public bool A_Prevoir_Parafoudre_1 { get; set; }
        /// <summary>
        /// Repeats the flag, Alimentation tension and comment shape for units to plan, held apart
        /// from those found in place.
        /// </summary>
        public Alimentation? A_Prevoir_Parafoudre_1_Tension { get; set; }
        public string? A_Prevoir_Parafoudre_1_Commentaire { get; set; }
        public bool A_Prevoir_Parafoudre_2 { get; set; }
        public Alimentation? A_Prevoir_Parafoudre_2_Tension { get; set; }
        public string? A_Prevoir_Parafoudre_2_Commentaire { get; set; }

        // Année d'installation/test du paratonnerre
        public int? Paratonnerre_Annee { get; set; }

        // Hauteurs du bâtiment (en mètres)
        // Hauteur totale
        public decimal? Batiment_Hauteur { get; set; }
        // Hauteur du toit
        public decimal? Batiment_Hauteur_Toit { get; set; }
        // Hauteur du chœur
        public decimal? Batiment_Hauteur_Choeur { get; set; }
        // Largeur du bâtiment
        public decimal? Batiment_Largeur { get; set; }
        // Dimension E
        public decimal? Batiment_E { get; set; }
        // Dimension F
        public decimal? Batiment_F { get; set; }

        // ═══════════════════════════════════════════════════════════════════
        // OBSERVATIONS
        // ═══════════════════════════════════════════════════════════════════
        public string? Observations { get; set; }

        // ═══════════════════════════════════════════════════════════════════
        // DESCENTES
        // ═══════════════════════════════════════════════════════════════════
        public List<ParatonnerreDescenteToEdit>? ParatonnerreDescentes { get; set; }
        // Descentes pré-coché à faire
        public List<ParatonnerreDescenteToEdit>? ParatonnerreDescentes_APrevoir { get; set; }
    }
}
