/*
 * Ties one relance to its facture, its RelanceParametresToEdit settings, an app file and a send
 * time, on top of ObjectWithId.
 */
using Fenvanex.Framework.Net.Core.Model.Base;

namespace DRADETO.ERP.Shared.Model
{
    public class RelanceToEdit : ObjectWithId
    {
        public int? FactureId { get; set; }
        public int? RelanceParametresId { get; set; }
        /// <summary>
        /// Set apart from RelanceParametresId; nothing keeps the two matching.
        /// </summary>
        public RelanceParametresToEdit? RelanceParametres { get; set; }
        public int? AppFileId { get; set; }
        public DateTime? DateEnvoi { get; set; }
    }
}
