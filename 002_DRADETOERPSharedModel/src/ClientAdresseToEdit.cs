/*
 * Links one address to a client, with flags for contractor, billing and delivery use and for being
 * the default in each role. Every flag, including IsActive, starts true.
 */
namespace DRADETO.ERP.Shared.Model
{
    public class ClientAdresseToEdit
    {
        public int? Client_Id { get; set; }
        public AdresseToEdit Adresse { get; set; }

		public bool IsContractant { get; set; } = true;
		public bool IsFacture { get; set; } = true;
		public bool IsLivraison { get; set; } = true;
        
        public bool IsDefautContractant { get; set; } = true;
        public bool IsDefautFacture { get; set; } = true;
        public bool IsDefautLivraison { get; set; } = true;

        public bool IsActive { get; set; } = true;
    }
}
