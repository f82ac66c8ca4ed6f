namespace DRADETO.ERP.Shared.Constants
{
  /// <summary>
  /// Définitions JavaScript (Leaflet) des icônes de marqueurs des cartes. Chaque constante déclare
  /// la variable que le script de la carte emploie (OriginIcon, DefaultIcon...). Les images d'origine
  /// manquent : chaque icône est un simple rond coloré.
  /// </summary>
  public static class CartoIcons
  {
    private static string Define(string varName, string color)
        => $"var {varName} = L.divIcon({{className: '', iconSize: [16, 16], iconAnchor: [8, 8], popupAnchor: [0, -8], html: '<div style=\"width:12px;height:12px;border-radius:50%;border:2px solid #fff;background:{color};\"></div>'}});";

    public static readonly string Origin_IconDefinition = Define("OriginIcon", "#1e40af");
    public static readonly string InterventionClocheError_IconDefinition = Define("IntClocheErrorIcon", "#dc2626");
    public static readonly string InterventionClocheWarning_IconDefinition = Define("IntClocheWarningIcon", "#f59e0b");
    public static readonly string InterventionClocheOK_IconDefinition = Define("IntClocheOKIcon", "#16a34a");
    public static readonly string InterventionParatonnerreError_IconDefinition = Define("IntParatErrorIcon", "#b91c1c");
    public static readonly string InterventionParatonnerreWarning_IconDefinition = Define("IntParatWarningIcon", "#d97706");
    public static readonly string InterventionParatonnerreOK_IconDefinition = Define("IntParatOKIcon", "#15803d");
    public static readonly string DepannagePlanifie_IconDefinition = Define("DepannagePlanifieIcon", "#7c3aed");
    public static readonly string DepannageNonPlanifie_IconDefinition = Define("DepannageNonPlanifieIcon", "#c4b5fd");
    public static readonly string TravauxPlanifie_IconDefinition = Define("TravauxPlanifieIcon", "#0e7490");
    public static readonly string TravauxNonPlanifie_IconDefinition = Define("TravauxNonPlanifieIcon", "#67e8f9");
    public static readonly string MultipleEventsOK_IconDefinition = Define("MultipleEventsOKIcon", "#22c55e");
    public static readonly string MultipleEventsAlert_IconDefinition = Define("MultipleEventsAlertIcon", "#ef4444");
    public static readonly string Default_IconDefinition = Define("DefaultIcon", "#64748b");
  }
}
