using DRADETO.ERP.UI.Shared.Model.ToEdit;
using System.IO;
using System.Runtime.CompilerServices;

namespace DRADETO.ERP.UI.Desktop.Extensions
{
  /// <summary>
  /// Copie locale des modèles de rapport d'une société : le concepteur de rapports ouvre ce fichier,
  /// et le contenu (Report_Data) est lu ou écrit là.
  /// </summary>
  public static class CompanyReportFiles
  {
    private static readonly ConditionalWeakTable<BAppCompanyReportToEdit, string> Paths = new();

    /// <summary>
    /// %AppData%\[Application]\Reports\[Société]\[Type].rdf ; le chemin est retenu pour les écritures suivantes.
    /// </summary>
    public static string GetReportPath(this BAppCompanyReportToEdit report, string companyName)
    {
      var safeName = string.Concat(companyName.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
      var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
          App.AppName ?? "Desktop", "Reports", safeName, $"{report.ReportType}.rdf");
      Paths.AddOrUpdate(report, path);
      return path;
    }

    /// <summary>
    /// Crée le dossier du fichier et y écrit le modèle enregistré de la société ; sans modèle
    /// enregistré, le fichier est retiré et le concepteur y écrit le modèle par défaut du type.
    /// </summary>
    public static void EnsureDefaultReportFile(string path, BAppCompanyReportToEdit? report)
    {
      Directory.CreateDirectory(Path.GetDirectoryName(path)!);
      if (report?.Report_Data is { Length: > 0 } data)
        File.WriteAllBytes(path, data);
      else if (File.Exists(path))
        File.Delete(path);
    }

    /// <summary>
    /// Prend le contenu du fichier choisi comme modèle de la société.
    /// </summary>
    public static void SetReportFile(this BAppCompanyReportToEdit report, string companyName, string sourceFile)
    {
      report.Report_Data = File.ReadAllBytes(sourceFile);
      report.GetReportPath(companyName);
    }

    /// <summary>
    /// Retire le modèle de la société.
    /// </summary>
    public static void DeleteFichierRapport(this BAppCompanyReportToEdit report) => report.Report_Data = null;

    /// <summary>
    /// Reporte le contenu sur la copie locale (supprimée si le modèle est retiré).
    /// </summary>
    public static async Task WriteReportContentToFileAsync(this BAppCompanyReportToEdit report)
    {
      if (!Paths.TryGetValue(report, out var path))
        return;
      if (report.Report_Data is null)
      {
        if (File.Exists(path)) File.Delete(path);
        return;
      }
      Directory.CreateDirectory(Path.GetDirectoryName(path)!);
      await File.WriteAllBytesAsync(path, report.Report_Data);
    }
  }
}
