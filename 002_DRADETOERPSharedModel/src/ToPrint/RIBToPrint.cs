/*
 * Bank account details for printing, held as separate nullable strings from bank and branch codes
 * through IBAN and BIC, with no format checks.
 */
namespace DRADETO.ERP.Shared.Model.ToPrint;

public class RIBToPrint
{
    public string? Name { get; set; }
    public string? Banque { get; set; }
    public string? Code { get; set; }
    public string? Guichet { get; set; }
    public string? Compte { get; set; }
    public string? Cle { get; set; }
    public string? IBAN { get; set; }
    public string? BicSwift { get; set; }

}
