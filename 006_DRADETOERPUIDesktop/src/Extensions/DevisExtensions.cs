using DRADETO.ERP.UI.Shared.Model.ToEdit;
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.UI.Desktop.Extensions
{
  /// <summary>
  /// Devis chargé repris comme nouveau devis : l'enregistrement crée un devis au lieu de modifier l'existant.
  /// </summary>
  public static class DevisExtensions
  {
    /// <summary>
    /// Retire les identifiants du devis et de ses lignes.
    /// </summary>
    public static void SetAsNew(this BDevisToEdit devis)
    {
      devis.Id = null;
      foreach (var ligne in devis.Lignes)
      {
        ligne.Id = null;
        ligne.DevisId = null;
      }
    }

    /// <summary>
    /// Nouveau devis brouillon, sans numéro, daté du jour, sans le fichier ni l'identifiant
    /// d'import du devis source.
    /// </summary>
    public static void SetAsDuplicata(this BDevisToEdit devis)
    {
      devis.SetAsNew();
      devis.NumeroDevis = null;
      devis.Statut = StatutDevis.Brouillon;
      devis.StatutDate = null;
      devis.DateDevis = DateTime.Today;
      devis.OriginalAppFileId = null;
      devis.FB_ID_F_DEVIS = null;
    }
  }
}
