/*
 * List-row form of the same bank-account fields as the edit form; it declares no Id of its own and
 * derives from ObjectWithId.
 */
using Fenvanex.Framework.Net.Core.Model.Base;

namespace Fenvanex.Framework.Net.Core.Model.DTO
{
    public class AppCompanyRIBToList : ObjectWithId
    {
        public int? AppCompanyId { get; set; }
        public string? Name { get; set; }
        public string? Banque { get; set; }
        public string? Code { get; set; }
        public string? Guichet { get; set; }
        public string? Compte { get; set; }
        public string? Cle { get; set; }
        public string? IBAN { get; set; }
        public string? BicSwift { get; set; }
        /// <summary>
        /// A new row reads as default and active until these flags are assigned or deserialized
        /// over.
        /// </summary>
        public bool IsDefault { get; set; } = true;
        public bool IsActive { get; set; } = true;
    }
}
