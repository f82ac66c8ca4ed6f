/*
 * Holds one accounting export's text content and timestamp.
 */
namespace DRADETO.ERP.Shared.Model;

public class ExportComptaToList
{
    public int Id { get; set; }

    public int CompanyId { get; set; }

    public DateTime DateExport { get; set; }

    public string Contenu { get; set; } = null!;


    /// <summary>
    /// Seconds are dropped, so exports made within the same minute share a file name.
    /// </summary>
    public string ExportFileName => $"Export_{DateExport:yyyyMMddHHmm}.txt";
}
