#region Using Directives

using DRADETO.ERP.UI.Desktop.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata.Ecma335;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Controls;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GongSolutions.Wpf.DragDrop;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Tools;
using Mapster;
using Microsoft.VisualBasic;
using NLog;
using NLog.Layouts;
using Window = System.Windows.Window;

#endregion

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class InterventionPlanningViewModel : ERPViewModelBase<InterventionPlanningViewSettings>, IDropTarget, IDragSource
    {
        #region Public Methods


        /// <summary>
        /// Technicians dragged: the one dragged alone, or a selection made only of technicians; empty otherwise.
        /// </summary>
        private static List<AppUserToList> DraggedTechnicians(IDropInfo dropInfo)
            => dropInfo.Data is AppUserToList technician ? [technician]
             : dropInfo.Data is IList<object> data && data.Count > 0 && data.All(o => o is AppUserToList) ? data.Cast<AppUserToList>().ToList()
             : [];

        public void DragOver(IDropInfo dropInfo)
        {
            // The dragged item is Data, the target under the pointer VisualTargetItem: an intervention
            // is accepted on a day or a week, one or several technicians on a day. Anything else
            // refuses the drop, so Drop never sees it.
            if ((dropInfo.Data is BInterventionToPlan && dropInfo.VisualTargetItem is PlannedDayViewModel or PlannedWeekViewModel) ||
                (dropInfo.VisualTargetItem is PlannedDayViewModel && DraggedTechnicians(dropInfo).Count > 0))
            {
                // The built-in insertion adorner is hidden because the calendar cells give their
                // own feedback.
                dropInfo.DropTargetAdorner = DropTargetAdorners.None;
                dropInfo.Effects = System.Windows.DragDropEffects.Move;
            }
            else
            {
                dropInfo.Effects = System.Windows.DragDropEffects.None;
            }

        }

        /// <summary>
        /// GongSolutions calls this synchronously, so it is async void: each branch catches its own
        /// exceptions, because anything that escaped here could not be awaited by the caller.
        /// </summary>
        public async void Drop(IDropInfo dropInfo)
        {
            if (dropInfo.VisualTargetItem is PlannedDayViewModel targetDay &&
                dropInfo.Data is BInterventionToPlan intervention)
            {
                await HandleCalendarDrop(intervention, targetDay, null);
            }
            else if (dropInfo.VisualTargetItem is PlannedWeekViewModel targetWeek &&
                dropInfo.Data is BInterventionToPlan interventionToPlanWeek)
            {
                await HandleCalendarDrop(interventionToPlanWeek, null, targetWeek);
            }
            else if (DraggedTechnicians(dropInfo) is { Count: > 0 } technicians)
            {
                // The drop target is resolved from VisualTargetItem; any other target yields an
                // empty set. The technicians go to every intervention of the week planned over
                // that day.
                var compatibleInterventions = dropInfo.VisualTargetItem is PlannedDayViewModel day
                    ? day.ParentWeek.Interventions.Where(i =>
                        i.Date_Planifiee_Debut <= day.Date && day.Date <= (i.Date_Planifiee_Fin ?? i.Date_Planifiee_Debut)).ToList()
                    : [];
                // Interventions are assigned one at a time and each call reloads the plan, so
                // dropping on a day with three interventions triggers three fetches, three saves
                // and three reloads in sequence.
                foreach (var dayIntervention in compatibleInterventions)
                {
                    await DropAppUserAsync(technicians, dayIntervention);
                }
            }
        }

        // Autres versions du dépôt d'une intervention sur un jour / une semaine : hors build, la version construite est HandleCalendarDrop (InterventionPlanningViewModel.Calendar.cs)
#if OTHER_VERSION
        /// <summary>
        /// Planning onto a single day sets start and end to the same date, so the intervention
        /// spans one day.
        /// </summary>
        private async Task DropInterventionToPlanAsync(BInterventionToPlan intervention, PlannedDayViewModel day)
        {
            try
            {
                intervention.Date_Planifiee_Debut = day.Date;
                intervention.Date_Planifiee_Fin = day.Date;
                // The list is reloaded only when the edit succeeds, and through
                // HandleApiResultAsync; the change message below is sent whatever the API result.
                await _service.InterventionToPlan_EditAsync(intervention)
                    .HandleApiResultAsync("Date de planification enregistrée",
                        () => LoadDataCommand.ExecuteAsync(null));
                WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BInterventionToPlan>());
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                NotifyError(ex.Message ?? "");
            }
        }

        private async Task DropInterventionToPlanAsync(BInterventionToPlan intervention, PlannedWeekViewModel interventionWeek)
        {
            try
            {
                // Picks the last day of the week whose Weekday equals the intervention's preferred
                // weekday. If none matches, the dates stay as they were and the intervention is
                // still saved, so the drop then only refreshes the plan.
                var day = interventionWeek.Days.LastOrDefault(d => d.Weekday == (int) intervention.Date_Preference_Souhaitee);
                if (day != null)
                {
                    intervention.Date_Planifiee_Debut = day.Date;
                    intervention.Date_Planifiee_Fin = day.Date;
                }
                await _service.InterventionToPlan_EditAsync(intervention)
                    .HandleApiResultAsync("Date de planification enregistrée",
                        () => LoadDataCommand.ExecuteAsync(null));
                WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BInterventionToPlan>());
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                NotifyError(ex.Message ?? "");
            }
        }
#endif


        private async Task DropAppUserAsync(AppUserToList appUser, BInterventionToPlan clickedIntervention)
        {
            try
            {
                // Get fresh current intervention data
                var currentResult = await _service.InterventionToPlan_GetForEditAsync((int)clickedIntervention.Id);

                if (currentResult.IsSuccess && currentResult.Data != null)
                {
                    var intervention = currentResult.Data;

                    // The server copy may come back with no user list, so one is created before
                    // the duplicate check and the add.
                    if (intervention.SelectedUsers == null)
                    {
                        intervention.SelectedUsers = new List<InterventionUserToList>();
                    }

                    // check if not already exist before adding
                    if (!intervention.SelectedUsers.Any(u => u.Id == appUser.Id))
                    {
                        intervention.SelectedUsers.Add(new InterventionUserToList(appUser, intervention.Id));

                        // Save
                        var saveResult = await _service.InterventionToPlan_EditAsync(intervention);

                        if (saveResult.IsSuccess)
                        {
                            NotifyInfo($"Technicien {appUser.FullName} affecté à l'intervention !");

                            // Other views are told about the change before this view reloads, and
                            // only after a successful save.
                            WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BInterventionToPlan>());
                            await LoadDataCommand.ExecuteAsync(null);
                        }
                        else
                        {
                            HandleApiResult(saveResult);
                        }
                    }
                }
                else
                {
                    HandleApiResult(currentResult);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Erreur lors du drag-drop d'affectation d'un technicien");
                NotifyError("Impossible d'affecter le technicien à l'intervention.");
            }
            finally
            {
                // Resets the busy flag on every path, including early exits and failures, so the
                // screen never stays locked.
                IsBusy = false;
            }
        }

        private async Task DropAppUserAsync(List<AppUserToList> appUsersList, BInterventionToPlan clickedIntervention)
        {
            try
            {
                // Get fresh current intervention data
                var currentResult = await _service.InterventionToPlan_GetForEditAsync((int)clickedIntervention.Id);

                if (currentResult.IsSuccess && currentResult.Data != null)
                {
                    var intervention = currentResult.Data;

                    if (intervention.SelectedUsers == null)
                    {
                        intervention.SelectedUsers = new List<InterventionUserToList>();
                    }

                    // Get not already added ones to the intervention
                    var appUsersListIds = appUsersList.Select(o => o.Id);
                    List<int> assignedUsersIds = new List<int>();
                    assignedUsersIds = intervention.SelectedUsers.Select(o => o.Id.Value).ToList();

                    // Except also drops duplicate ids, so a technician selected twice is added
                    // only once.
                    var notAssignedUsersIds = appUsersListIds.Except(assignedUsersIds);

                    if (notAssignedUsersIds != null && notAssignedUsersIds.Any())
                    {
                        // For the notification
                        var usersAdded = new List<string>();

                        // With ids 4 and 7 dragged and 7 already assigned, only 4 is added and the
                        // single-name message is used.
                        foreach (var notAssignedUserId in notAssignedUsersIds)
                        {
                            var appUser = appUsersList.FirstOrDefault(o => o.Id == notAssignedUserId);

                            if (appUser != null)
                            {
                                intervention.SelectedUsers.Add(new InterventionUserToList(appUser, intervention.Id));
                                // Technicians without a name are still assigned but left out of
                                // the message; if none has a name, the plural message is shown
                                // with an empty list.
                                if (!string.IsNullOrEmpty(appUser.FullName))
                                {
                                    usersAdded.Add(appUser.FullName);
                                }
                            }
                        }

                        // Save
                        var saveResult = await _service.InterventionToPlan_EditAsync(intervention);

                        if (saveResult.IsSuccess)
                        {
                            if (usersAdded.Count == 1)
                            {
                                NotifyInfo($"Technicien {usersAdded.First()} affecté à l'intervention !");
                            }
                            else
                            {
                                NotifyInfo($"Techniciens {string.Join(",", usersAdded)} affectés à l'intervention !");
                            }

                            WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BInterventionToPlan>());
                            await LoadDataCommand.ExecuteAsync(null);
                        }
                        else
                        {
                            HandleApiResult(saveResult);
                        }

                        usersAdded = null;
                    }
                }
                else
                {
                    HandleApiResult(currentResult);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Erreur lors du drag-drop d'affectation d'un technicien");
                NotifyError("Impossible d'affecter le technicien à l'intervention.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Unplanning clears both dates on the fresh server copy. The parameter is replaced by that
        /// copy, so the caller's object keeps its dates until the reload.
        /// </summary>
        public async Task DropToUnplan(BInterventionToPlan intervention)
        {
            try
            {
                // Get fresh current intervention data
                var currentResult = await _service.InterventionToPlan_GetForEditAsync((int)intervention.Id);

                if (currentResult.IsSuccess && currentResult.Data != null)
                {
                    intervention = currentResult.Data;
                    intervention.Date_Planifiee_Debut = null;
                    intervention.Date_Planifiee_Fin = null;

                    // Save
                    var saveResult = await _service.InterventionToPlan_EditAsync(intervention);

                    if (saveResult.IsSuccess)
                    {
                        NotifyInfo("Intervention déplanifiée !");

                        WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BInterventionToPlan>());
                        await LoadDataCommand.ExecuteAsync(null);
                    }
                    else
                    {
                        HandleApiResult(saveResult);
                    }
                }
                else
                {
                    HandleApiResult(currentResult);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Erreur lors du drag-drop de déplanification");
                NotifyError("Impossible de déplanifier l'intervention.");
            }
            finally
            {
                IsBusy = false;
            }
        }


        #endregion Public Methods

    }
}
