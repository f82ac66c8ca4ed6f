using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using Fenvanex.Framework.Net.Core.Model.Service;
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    // Noms côté client des modèles partagés de 002 (mêmes membres, mêmes mappings Mapster).
    public class BAdresseToEdit : AdresseToEdit { }

    public class BInterventionClocheToEdit : InterventionClocheToEdit { }

    public class BFactureTvaRecapToEdit : FactureTvaRecapToEdit { }

    public class BConducteur_Nature_ToSelect(Conducteur_Nature? conducteur_Nature, bool isSelected, string conducteurToDisplay)
        : Conducteur_Nature_ToSelect(conducteur_Nature, isSelected, conducteurToDisplay);

    /// <summary>
    /// Pendant de InterventionToPlanSearchResponse, les lignes étant les BInterventionToPlan éditables.
    /// </summary>
    public class BInterventionToPlanSearchResponse : BaseSearchResponse<BInterventionToPlan>;
}
