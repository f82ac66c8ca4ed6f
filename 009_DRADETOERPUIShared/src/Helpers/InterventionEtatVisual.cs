using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.UI.Shared.Helpers;

/// <summary>
/// Représente les métadonnées visuelles associées à une énumération d'état de planification d'intervention.
/// </summary>
public record InterventionEtatVisual
{
    /// <summary>
    /// Valeur de l'énumération d'état d'intervention.
    /// </summary>
    public InterventionEtatPlanification Etat { get; init; }

    /// <summary>
    /// Libellé fonctionnel (ex: 'Brouillon').
    /// </summary>
    public string Label { get; init; } = string.Empty;

    /// <summary>
    /// Description fonctionnelle de l'état.
    /// </summary>
    public string Description { get; init; } = string.Empty;

    /// <summary>
    /// Couleur brute d'origine (format source, ex: #FF123456 ou #123456).
    /// </summary>
    public string HexColor { get; init; } = string.Empty;

    /// <summary>
    /// Couleur normalisée en RGB 6 caractères (ex: #123456) pour compatibilité CSS et MudBlazor natif.
    /// </summary>
    public string WebColor { get; init; } = string.Empty;

    /// <summary>
    /// Couleur de fond recommandée au format RGBA avec une opacité réduite (ex: rgba(18, 52, 86, 0.12)).
    /// </summary>
    public string BackgroundColor { get; init; } = string.Empty;

    /// <summary>
    /// Couleur de la bordure recommandée au format RGBA (ex: rgba(18, 52, 86, 0.30)).
    /// </summary>
    public string BorderColor { get; init; } = string.Empty;

    /// <summary>
    /// Clé d'icône pour la géométrie Desktop (MudBlazor.Icons.Material.Filled.* ex: CalendarEdit).
    /// </summary>
    public string DesktopGeometryKey { get; init; } = string.Empty;

    /// <summary>
    /// Nom de ligature de l'icône pour l'affichage Web (Blazor WASM). (ex: 'event_note', 'event_available', etc.).
    /// </summary>
    public string WasmIconName { get; init; } = string.Empty;

    /// <summary>
    /// Style CSS complet pour le composant MudChip natif WASM.
    /// Exemple : "background-color: rgba(63, 81, 181, 0.12); color: #3F51B5; border: 1px solid rgba(63, 81, 181, 0.30);"
    /// </summary>
    public string BadgeStyle => $"background-color: {BackgroundColor}; color: {WebColor}; border: 1px solid {BorderColor};";

    /// <summary>
    /// Style CSS simple pour les textes en couleur ou petites étiquettes.
    /// </summary>
    public string PillStyle => $"background-color: {BackgroundColor}; color: {WebColor};";
}
