/*
 * Links a contact to a site; the default-contact and active flags start true.
 */
namespace DRADETO.ERP.Shared.Model;

public class SiteContactToList
{
    public int? Site_Id { get; set; }
    public ContactToList? Contact { get; set; }
    public bool A_Les_Clefs { get; set; }
    public bool Par_Defaut { get; set; } = true;
    public bool IsActive { get; set; } = true;

}
