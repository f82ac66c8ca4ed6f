namespace DRADETO.ERP.Shared.Model
{
    /// <summary>
    /// Client Contact to edit
    /// </summary>
    public class ClientContactToEdit
    {
        /// <summary>
        /// Client ID
        /// </summary>
        public int? Client_Id { get; set; }
        /// <summary>
        /// Contact a mettre à jour/Ajouter
        /// </summary>
        public ContactToEdit Contact { get; set; }
        /// <summary>
        /// On met le flag a true lors de l'ajout d'un contact a un client
        /// </summary>
        public bool Par_Defaut { get; set; } = true;
        /// <summary>
        /// Contact actif a true par défaut ; le contact doit être désactivé en cas de suppression
        /// </summary>
        public bool IsActive { get; set; } = true;
    }
}
