/*
 * Names a contact type for lists, with an active flag that defaults to true.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.DTO;

namespace DRADETO.ERP.Shared.Model;

public class ContactTypeToList : ObjectWithId
{
    public string Type_Nom { get; set; }
    public bool IsActive { get; set; } = true;
}
