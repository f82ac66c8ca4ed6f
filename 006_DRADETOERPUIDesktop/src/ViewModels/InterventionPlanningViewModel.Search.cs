/*
 * Decides whether an intervention waiting to be planned matches the current planning search term,
 * by looking for that term in its site name, client name, observations and to-do text.
 */
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Model.DTO;
using CommunityToolkit.Mvvm.Input;
using NLog;
using System.Windows;
using Fenvanex.Framework.Net.Core.Logging;
using DRADETO.ERP.UI.Shared.Messages;
using Fenvanex.Framework.Net.UI.Core.Model;
using Microsoft.Extensions.DependencyInjection;
using System.Text.Json;
using DRADETO.ERP.UI.Desktop.Services;
using Fenvanex.Framework.Net.UI.Core.Messages;
using DRADETO.ERP.Shared.Constants;
using GongSolutions.Wpf.DragDrop;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

/// <summary>
/// ViewModel pour la planification des interventions sur la carte
/// </summary>
internal partial class InterventionPlanningViewModel : ERPViewModelBase<InterventionPlanningViewSettings>, IDropTarget, IDragSource
{
    /// <summary>
    /// Détermine si l'intervention passe le filtre de recherche
    /// </summary>
    private bool MatchesPlanningSearch(BInterventionToPlan i)
    {
        // The site may be null; each null-conditional access then yields null, and "?? false"
        // counts a missing site or field as a non-match instead of throwing.
        DRADETO.ERP.Shared.Model.SiteToList? site = i.Site;
        // Ordinal case-insensitive search, so the term "dupont" matches a client name "DUPONT SA".
        // Evaluation stops at the first field that contains the term.
        if ((site?.Nom_Site?.Contains(PlanningSearchTerm, StringComparison.OrdinalIgnoreCase) ?? false) ||
            (site?.NomClient?.Contains(PlanningSearchTerm, StringComparison.OrdinalIgnoreCase) ?? false) ||
            (i.Observations?.Contains(PlanningSearchTerm, StringComparison.OrdinalIgnoreCase) ?? false) ||
            (i.A_Faire?.Contains(PlanningSearchTerm, StringComparison.OrdinalIgnoreCase) ?? false))
        {
            return true;
        }

        // Reached when all four fields are null or lack the term, so the intervention is filtered
        // out.
        return false;
    }
}
