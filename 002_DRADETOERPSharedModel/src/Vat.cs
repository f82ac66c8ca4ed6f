/*
 * Holds a VAT rate with its id and accounting code.
 */
namespace DRADETO.ERP.Shared.Model
{
      public class Vat
      {

            public int Id { get; set; }
            public decimal Rate { get; set; }      // ex 20.00
            public string? CodeComptable { get; set; } // ex "445660"
      }

}
