/*
 * Holds one VAT rate of a company for listing, with its description and default flag.
 */
namespace DRADETO.ERP.Shared.Model
{
      public class VatToList
      {
            public int Id { get; set; }
            public int CompanyId { get; set; }
            /// <summary>
            /// Description and CodeComptable have no initializer, so they stay null until assigned.
            /// </summary>
            public string Description { get; set; }     // ex "TVA 20 %"
            public decimal Rate { get; set; }           // ex 20.00
            public string CodeComptable { get; set; }   // ex "445660"
            public bool IsDefault { get; set; }
      }

}
