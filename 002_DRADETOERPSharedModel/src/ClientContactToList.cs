/*
 * Links a client to a contact; Par_Defaut and IsActive both start as true on a new instance.
 */
namespace DRADETO.ERP.Shared.Model;

public class ClientContactToList
{
    public Int32? Client_Id { get; set; }
    public ContactToList? Contact { get; set; }
    public Boolean Par_Defaut { get; set; } = true;
    public Boolean IsActive { get; set; } = true;
}
