/*
 * Extends the framework's authenticated user with the companies that user can choose from. The
 * list starts empty rather than null.
 */
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.DTO;
using DRADETO.ERP.Shared.Model.Enums;

namespace DRADETO.ERP.Shared.Model
{
    public class AuthenticatedUser : AuthenticatedUserBase
    {
        public List<AppCompanyToList> AvailableCompanies { get; set; } = new List<AppCompanyToList>();
    }
}
