/*
 * Links a contact to a site with a keys flag; a new instance starts as the default contact and as
 * active.
 */
namespace DRADETO.ERP.Shared.Model
{

    /// <summary>
    /// SiteContact manipulable par BlazorInputEditForm
    /// </summary>
    public class SiteContactToEdit
    {
        public int? Site_Id { get; set; }
        public ContactToEdit? Contact { get; set; }
        public bool A_Les_Clefs { get; set; }
        public bool Par_Defaut { get; set; } = true;
        public bool IsActive { get; set; } = true;
    }
}
