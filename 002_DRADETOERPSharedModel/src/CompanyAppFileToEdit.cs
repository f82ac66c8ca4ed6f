/*
 * Company-scoped file record extending ERPAppFileToEdit with flags marking it as the default for
 * devis, facture or avoir. It also adds merge, order and active fields.
 */
using DRADETO.ERP.Shared.Model.Enums;

namespace DRADETO.ERP.Shared.Model
{
    public class CompanyAppFileToEdit : ERPAppFileToEdit
    {

        public int? CompanyId { get; set; }
        public bool IsDefaultDevis { get; set; }
        public bool IsDefaultFacture { get; set; }
        public bool IsDefaultAvoir { get; set; }
        public bool IsMerged { get; set; }
        public int? Ordre { get; set; }
        public bool IsActive { get; set; }

    }





}
