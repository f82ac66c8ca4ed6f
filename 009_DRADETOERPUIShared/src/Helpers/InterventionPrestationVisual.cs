namespace DRADETO.ERP.UI.Shared.Helpers;

/// <summary>
/// Représente les métadonnées visuelles associées à un type de prestation d'intervention.
/// </summary>
/// <param name="Code">Code technique du type de prestation (ex: "CE_Cloche").</param>
/// <param name="Label">Libellé fonctionnel de la prestation (ex: "CE Cloche").</param>
/// <param name="DesktopGeometryKey">Clé d'icône pour la géométrie Desktop (MudBlazor.Icons.Material.Outlined.*).</param>
/// <param name="WasmIconName">Nom de ligature de l'icône pour l'affichage Web (Blazor WASM). (ex: 'event_note', 'event_available', etc.).</param>
public record InterventionPrestationVisual(string Code, string Label, string DesktopGeometryKey, string WasmIconName);
