/*
 * Describes one descente of a paratonnerre for creation or editing: its parent id, order and
 * number, an index color, a list of conductor natures, flags for the parts present, an earth value
 * with its date, and the soil nature. The class has no behavior and no initializers, so IsActive
 * starts false here.
 */
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.Shared.Model
{
    /// <summary>
    /// Descente pour édition/création via Blazor/Razor
    /// </summary>
    public class ParatonnerreDescenteToEdit
    {
        // ═══════════════════════════════════════════════════════════════════
        // IDENTIFIANTS
        // ═══════════════════════════════════════════════════════════════════
        public int? Id { get; set; }
        public bool IsActive { get; set; }

        // Parent paratonnerre
        public int? Paratonnerre_Id { get; set; }

        // ═══════════════════════════════════════════════════════════════════
        // INFORMATIONS GÉNÉRALES
        // ═══════════════════════════════════════════════════════════════════
        public int? Ordre { get; set; }
        /// <summary>
        /// Ordre is an int and Numero a string, kept apart; nothing ties one to the other.
        /// </summary>
        public string? Numero { get; set; }

        // Couleur d'indexage (enum)
        public Index_Descente? Index_Descente { get; set; }

        // ═══════════════════════════════════════════════════════════════════
        // CONDUCTEUR - Le nombre de lignes = le nombre de conducteurs
        // ═══════════════════════════════════════════════════════════════════
        public List<Conducteur_Nature_ToSelect>? ConducteurNaturesList { get; set; }

        // ═══════════════════════════════════════════════════════════════════
        // PIÈCES CONSTITUANTES DE LA DESCENTE
        // ═══════════════════════════════════════════════════════════════════
        public bool Joint_Controle { get; set; }
        /// <summary>
        /// Presence flags are plain bools, so false stands both for absent and for not answered.
        /// </summary>
        public bool Gaine_Protection { get; set; }
        public bool Prise_Terre { get; set; }
        /// <summary>
        /// Can hold a value even when Prise_Terre is false; the class does not link the two.
        /// </summary>
        public decimal? Prise_Terre_Valeur { get; set; }
        public bool Regard_Visite { get; set; }
        /// <summary>
        /// Date only, with no time part.
        /// </summary>
        public DateOnly? Date_Valeur { get; set; }

        // ═══════════════════════════════════════════════════════════════════
        // DESCENTE À PRÉVOIR
        // ═══════════════════════════════════════════════════════════════════
        public bool Descente_Presente { get; set; }
        /// <summary>
        /// Descente_Presente and Descente_A_Prevoir are independent, so both can be true.
        /// </summary>
        public bool Descente_A_Prevoir { get; set; }

        // ═══════════════════════════════════════════════════════════════════
        // NATURE DE SOL
        // ═══════════════════════════════════════════════════════════════════
        public Nature_Sol? Nature_Sol { get; set; }
    }
}
