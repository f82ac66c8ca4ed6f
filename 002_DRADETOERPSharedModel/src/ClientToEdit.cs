/*
 * Editable client record with identity, phone numbers, accounting and legal identifiers,
 * electronic-invoicing fields, and the client's addresses and contacts. It is a plain property bag
 * with no behavior. New instances start active, with empty address and contact lists rather than
 * null ones.
 */
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model.Enums;
using System.Collections.Generic;

namespace DRADETO.ERP.Shared.Model
{
    public class ClientToEdit
    {
        public int? Id  { get; set; }
        public int? CompanyId { get; set; }
       public string Nom { get; set; }
        public string Email { get; set; }

        public int? Mode_Reglement_Id { get; set; }
        public string Code_Client { get; set; }
        public string Telephone { get; set; }
        public string Mobile { get; set; }
        public string Fax { get; set; }
        public string Commentaire { get; set; }
        public string Code_Compta { get; set; }
        public string Forme_Juridique { get; set; }
        public string En_Tete { get; set; }
        public bool IsActive { get; set; } = true;
    
        /// <summary>
        /// Holds a whole ClientTypeToList object, not a type id, so the client type is carried
        /// along with the client.
        /// </summary>
        public ClientTypeToList Client_Type  { get; set; }
        /// <summary>
        /// Nullable, so an unset value stays distinct from either enum choice.
        /// </summary>
        public Enums.Enums.ProParticulier? Pro_Particulier { get; set; }






        // pro
        public string Civilite { get; set; }
        public string Prenom { get; set; }
        public string Siret { get; set; }
        public string Siren { get; set; }

        //###############################################################################
        // Import & Electronic Invoicing Properties
        //###############################################################################
        public string VatNumber { get; set; }
        public string NafCode { get; set; }
        public string RCSLocation { get; set; }
        public string Code_Service { get; set; } // Chorus Code Service
        /// <summary>
        /// A nullable enum kept separately from the IsActive bool; nothing here keeps the two
        /// consistent.
        /// </summary>
        public ClientActiveState? ActiveState { get; set; }
        //###############################################################################

        public List<ClientAdresseToEdit> Adresses { get; set; } = new List<ClientAdresseToEdit>();
        public List<ClientContactToEdit> Contacts { get; set; } = new List<ClientContactToEdit>();





    }
}
