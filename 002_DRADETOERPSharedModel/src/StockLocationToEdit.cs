/*
 * Edit model for a stock location that starts with an empty Name, a new AdresseToEdit and IsActive
 * true, so Adresse is not null on a new instance.
 */
namespace DRADETO.ERP.Shared.Model;

public class StockLocationToEdit
{
    public Int32? Id { get; set; }
    public Int32 CompanyId { get; set; }
    public String Name { get; set; } = String.Empty;
    public AdresseToEdit Adresse { get; set; } = new AdresseToEdit();
    /// <summary>
    /// AdresseId is held apart from the Adresse object, and nothing here keeps them in step.
    /// </summary>
    public Int32? AdresseId { get; set; }
    public Boolean IsActive { get; set; } = true;
    public StockLocationToEdit() { }
}
