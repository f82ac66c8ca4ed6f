using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.UI.Shared.Helpers;

/// <summary>
/// Helper statique pour centraliser la correspondance visuelle entre les énumérations
/// d'état de planification d'intervention et leurs icônes, couleurs et labels.
/// </summary>
public static class InterventionVisualHelper
{
    /// <summary>
    /// Présentation pour le type de prestation: Cloche.
    /// </summary>
    public static readonly InterventionPrestationVisual PrestationCloche =
        new("CE_Cloche", "CE Cloche", "Bell", "notifications");

    /// <summary>
    /// Présentation pour le type de prestation: Paratonnerre.
    /// </summary>
    public static readonly InterventionPrestationVisual PrestationParatonnerre =
        new("CE_Paratonnerre", "CE Paratonnerre", "LightningBolt", "bolt");

    /// <summary>
    /// Présentation pour le type de prestation: Dépannage.
    /// </summary>
    public static readonly InterventionPrestationVisual PrestationDepannage =
        new("Depannage_CE", "Dépannage", "HammerWrench", "build");

    /// <summary>
    /// Présentation pour le type de prestation: Travaux.
    /// </summary>
    public static readonly InterventionPrestationVisual PrestationTravaux =
        new("Travaux", "Travaux", "ChurchOutline", "church");

    /// <summary>
    /// Mapping central des états d'intervention vers les identifiants d'icônes WASM et Desktop.
    /// </summary>
    private static readonly Dictionary<InterventionEtatPlanification, (string geometryKey, string wasmIcon)> _iconMappings =
        new()
        {
            // Brouillon
            [InterventionEtatPlanification.NonPlannifiee] = ("CalendarRemove", "event_busy"),

            // Planifiée
            [InterventionEtatPlanification.Plannifiee] = ("Calendar", "event"),

            // États d'une autre version de l'énumération (absents d'InterventionEtatPlanification) : hors build, la version construite n'associe que les états déclarés
#if OTHER_VERSION
            // En préparation
            [InterventionEtatPlanification.En_Attente_Preparation] = ("ClockOutline", "schedule"),

            // En Attente d'Approvisionnement
            [InterventionEtatPlanification.En_Attente_Approvisionnement] = ("AlertOutline", "warning"),

            // Prête à l'exécution
            [InterventionEtatPlanification.Prete_Execution] = ("CheckCircleOutline", "check_circle"),

            // Au Dépôt
            [InterventionEtatPlanification.Au_Depot] = ("ClipboardClockOutline", "pending_actions")
#endif
        };

    /// <summary>
    /// Récupère l'objet de visualisation <see cref="InterventionEtatVisual"/> regroupant icônes et couleurs pour un état d'intervention donné.
    /// </summary>
    /// <param name="etat">État de l'intervention.</param>
    /// <returns>Objet <see cref="InterventionEtatVisual"/> correspondant aux métadonnées d'affichage.</returns>
    public static InterventionEtatVisual GetVisual(this InterventionEtatPlanification etat)
    {
        // HexColor keeps this raw value as read, while WebColor and the rgba colours are derived
        // from its normalised form.
        var rawHex = etat.GetEtatIntervention_HexColor();
        var webHex = ToRgbHex(rawHex);
        // The background and border are built from the normalised colour with a light 12% and a
        // stronger 30% opacity, e.g. "#123456" gives rgba(18, 52, 86, 0.12) and rgba(18, 52, 86,
        // 0.3).
        var bgRgba = ToRgba(webHex, 0.12);
        var borderRgba = ToRgba(webHex, 0.30);
        var hasIcon = _iconMappings.TryGetValue(etat, out var icons);
        // An état missing from _iconMappings falls back to the Brouillon icons; GetWasmIcon and
        // GetDesktopGeometryKey use the same fallbacks, so all three stay consistent.
        var geometryKey = hasIcon ? icons.geometryKey : "CalendarRemove";
        var wasmIcon = hasIcon ? icons.wasmIcon : "event_busy";

        return new InterventionEtatVisual
        {
            Etat = etat,
            Label = etat.InterventionEtatPlanification_GetLabel(),
            Description = etat.InterventionEtatPlanification_GetDescription(),
            HexColor = rawHex,
            WebColor = webHex,
            BackgroundColor = bgRgba,
            BorderColor = borderRgba,
            DesktopGeometryKey = geometryKey,
            WasmIconName = wasmIcon
        };
    }

    /// <summary>
    /// Récupère la valeur RGB 6 chiffres de la couleur pour un état d'intervention donné.
    /// Assure également la compatibilité avec MudBlazor (Color.Custom).
    /// </summary>
    /// <param name="etat">État de l'intervention.</param>
    /// <returns>Valeur hexadécimale RGB 6 caractères fiable (ex: "#FF00FF").</returns>
    public static string GetWebColor(this InterventionEtatPlanification etat)
    {
        var rawHex = etat.GetEtatIntervention_HexColor();
        // Normalising here gives the same result as GetVisual(etat).WebColor.
        return ToRgbHex(rawHex);
    }

    /// <summary>
    /// Récupère le nom de l'icône (ligature) pour l'affichage WASM (Blazor Web) d'un état d'intervention donné.
    /// </summary>
    /// <param name="etat">État de l'intervention.</param>
    /// <returns>Nom de ligature (ex: 'event_note', 'event_available', etc.).</returns>
    public static string GetWasmIcon(this InterventionEtatPlanification etat)
    {
        return _iconMappings.TryGetValue(etat, out var icons)
            ? icons.wasmIcon
            : "event_busy";
    }

    /// <summary>
    /// Récupère la clé d'icône (Geometry Key) pour l'affichage Desktop (MudBlazor.Icons.Material) d'un état d'intervention donné.
    /// </summary>
    /// <param name="etat">État de l'intervention.</param>
    /// <returns>Clé d'icône Desktop (ex: 'CalendarEdit', 'AlertOutline', etc.).</returns>
    public static string GetDesktopGeometryKey(this InterventionEtatPlanification etat)
    {
        return _iconMappings.TryGetValue(etat, out var icons)
            ? icons.geometryKey
            : "CalendarRemove"; 
    }

    /// <summary>
    /// Convertit une couleur hexadécimale au format web standard (#RRGGBB) en nettoyant les formats ARGB.
    /// </summary>
    public static string ToRgbHex(string? hex)
    {
        // Null, empty or whitespace input gives this fixed fallback colour, so every caller,
        // including ToRgba, always receives a non-empty colour string.
        if (string.IsNullOrWhiteSpace(hex)) return "#64748b"; // Ardoise (slate-500)

        hex = hex.Trim();

        // Formats ImagingColor ARGB : #AARRGGBB -> #RRGGBB (on retire l'alpha)
        if (hex.StartsWith("#") && hex.Length == 9)
        {
            // A 9-character value starting with '#' is read as #AARRGGBB: skipping '#' and the two
            // alpha digits leaves RRGGBB, so "#FF123456" becomes "#123456". Any other length
            // passes through unchanged.
            return "#" + hex.Substring(3);
        }

        // Formats sans # : RRGGBB ou AARRGGBB
        if (!hex.StartsWith("#"))
        {
            // Prepending '#' and recursing lets "FF123456" reach the ARGB branch and "123456" come
            // back as "#123456"; the recursion is one level deep because the new string starts
            // with '#'.
            return ToRgbHex("#" + hex);
        }

        return hex;
    }

    /// <summary>
    /// Convertit une couleur hexadécimale web (#RRGGBB) en format RGBA avec opacité (ex: rgba(R, G, B, 0.12)).
    /// </summary>
    public static string ToRgba(string? hex, double opacity)
    {
        var webHex = ToRgbHex(hex);
        try
        {
            var color = ColorTranslator.FromHtml(webHex);
            // The opacity is formatted with the invariant culture so the decimal separator is
            // always '.', which CSS requires; "0.##" keeps at most two decimals, so 0.30 is
            // written as 0.3.
            return $"rgba({color.R}, {color.G}, {color.B}, {opacity.ToString("0.##", CultureInfo.InvariantCulture)})";
        }
        catch
        {
            // When ColorTranslator.FromHtml rejects the value, the normalised hex is returned
            // instead of an rgba() string, so BackgroundColor and BorderColor can hold a plain hex
            // colour.
            return webHex;
        }
    }
}
