/*
 * Maps a department number and name to a hex color, optionally scoped to one company.
 */
using Fenvanex.Framework.Net.Core.Model.Base;
namespace DRADETO.ERP.Shared.Model;

public class DepartementConfigurationToList : ObjectWithId
{

    public int? CompanyId { get; set; }

    public string NumDepartement { get; set; }

    public string NomDepartement { get; set; }

    public string HexColor { get; set; }
}
