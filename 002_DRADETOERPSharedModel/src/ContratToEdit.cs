/*
 * Editable contract tied to a site. It holds a contract type id, signing, start and end dates,
 * duration and frequency in months, and nullable flags for full warranty, active and non-renewal.
 */
using System;

namespace DRADETO.ERP.Shared.Model
{









    public class ContratToEdit
    {
        public int? Id { get; set; }


        public int? SiteId { get; set; } 


        public int? TypeContratId { get; set; } 
        public DateOnly? DateSignature { get; set; }
        public DateOnly? DateDebut { get; set; }
        /// <summary>
        /// DateFin and DureeMois are stored separately, and nothing here keeps them consistent.
        /// </summary>
        public DateOnly? DateFin { get; set; }
        public int? DureeMois { get; set; }
        public bool? GarantieTotale { get; set; }
        public int? FrequenceMois { get; set; }
        public bool? IsActive { get; set; }
        public bool? NonRenouvele { get; set; }
    }
}
