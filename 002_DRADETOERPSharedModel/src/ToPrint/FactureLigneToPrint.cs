/*
 * Invoice line whose FactureId reads and writes the inherited DocumentId.
 */
namespace DRADETO.ERP.Shared.Model.ToPrint
{
    public class FactureLigneToPrint : DocumentLinePrint
    {
        public int? FactureId
        {
            get => DocumentId;
            set => DocumentId = value;
        }
    }
}
