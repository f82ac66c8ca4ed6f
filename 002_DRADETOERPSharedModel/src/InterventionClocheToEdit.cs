/*
 * Record of one cloche within an intervention. It holds a state enum and a free-text note for each
 * of joug, ferrures, battant and chape, plus Epaisseur_Bords_Neufs and Epaisseur_Bords_Uses
 * measurements.
 */
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.Shared.Model
{
    public class InterventionClocheToEdit
    {
        public int? Id { get; set; }
        public int? InterventionId { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Holds a list-shaped cloche object, not an id, and may be null.
        /// </summary>
        public ClocheToList? Cloche { get; set; }
        public Etat_Joug? Etat_Joug { get; set; }
        public string? Etat_Joug_Txt { get; set; }
        public Etat_Ferrures? Etat_Ferrures { get; set; }
        public string? Etat_Ferrures_Txt { get; set; }
        public Etat_Battant? Etat_Battant { get; set; }
        public string? Etat_Battant_Txt { get; set; }
        public Etat_Chape? Etat_Chape { get; set; }
        public string? Etat_Chape_Txt { get; set; }
        public decimal? Epaisseur_Bords_Neufs { get; set; }
        public decimal? Epaisseur_Bords_Uses { get; set; }
    }
}
