/*
 * Per-company department setting that pairs a department number and name with a hex display color.
 */
namespace DRADETO.ERP.Shared.Model
{
    public class DepartementConfigurationToEdit
    {
        public int? Id { get; set; } = null!;
        public int? CompanyId { get; set; }
        public string? NumDepartement { get; set; }
        public string? NomDepartement { get; set; }
        public string? HexColor { get; set; }
    }
}
