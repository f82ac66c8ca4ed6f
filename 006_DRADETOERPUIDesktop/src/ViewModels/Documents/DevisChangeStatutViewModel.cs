/*
 * Lets the user pick a new status and date for each row of a list of quotes in one form, then
 * applies them through the ERP service. CopyNewStatut pushes one row's choices down to the rows
 * below it, and CanCopyNewStatut enables that only while a later row still lacks a status. Saving
 * depends on ItemToEdit.AllItemsValid, which is checked again whenever a property of the edited
 * item changes. SaveCoreAsync first sends every status change, then handles interventions row by
 * row, either opening an intervention editor for the quote's site or deleting the listed
 * intervention ids.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.WPF.Services;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using System.ComponentModel;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents
{
    internal partial class DevisChangeStatutViewModel : ERPFormViewModelBase<BDevisChangementsStatutsToEdit>
    {
        public override string Title => "Changer le statut des devis";

        public override string Subtitle => "Suivez le cycle de vie de vos documents commerciaux !";

        public override string IconKey => "Pencil";

        public DevisChangeStatutViewModel(IAppLogger logger, IDesktopUIService uiService, IERPService service, ERPAccountStore accountStore, BDevisChangementsStatutsToEdit item)
            : base(logger, uiService, service, accountStore, item)
        {
        }

        protected override void OnItemToEditPropertyChanged(PropertyChangedEventArgs e)
        {
            // CanSave reads AllItemsValid, so the save command's enabled state is refreshed
            // whenever a field of the edited item changes.
            SaveCommand.NotifyCanExecuteChanged();
            base.OnItemToEditPropertyChanged(e);
        }

        /// <summary>
        /// The parameter is the row whose values are copied, and only rows after it in Items are
        /// changed.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanCopyNewStatut))]
        private void CopyNewStatut(BDevisChangementStatut devisChangementStatut)
        {
            if (ItemToEdit is not null && ItemToEdit.Items is not null)
            {
                // Propagate the date
                int index = ItemToEdit.Items.IndexOf(devisChangementStatut);
                // Example: with four rows and the source at index 1, rows 2 and 3 are visited
                // while rows 0 and 1 keep their values.
                for (int i = index + 1; i < ItemToEdit.Items.Count; i++)
                {
                    var item = ItemToEdit.Items.ElementAtOrDefault(i);

                    if (item is not null)
                    {
                        // No status has been specified
                        if (item.NewStatut is null)
                        {
                            // But an action is available for the current item
                            if (devisChangementStatut.NewStatut.HasValue)
                            {
                                // And the action is available for the next items
                                if (item.AvailableStatuts?.Select(o => o.Key).ToList().Contains(devisChangementStatut.NewStatut.Value) == true)
                                {
                                    // The status of the item can be copied
                                    item.NewStatut = devisChangementStatut.NewStatut;
                                    // Intervention flags are copied only where the target row
                                    // shows that option, so hidden flags stay unchanged.
                                    if (item.DisplayAddIntervention)
                                    {
                                        item.AddIntervention = devisChangementStatut.AddIntervention;
                                    }
                                    if (item.DisplayRemoveIntervention)
                                    {
                                        item.RemoveIntervention = devisChangementStatut.RemoveIntervention;
                                    }
                                }
                            }
                        }

                        // The date is copied to every later row, even when that row already has a
                        // status or the source status is not allowed for it.
                        item.NewStatutDate = devisChangementStatut.NewStatutDate;
                    }
                }

            }
        }
        private bool CanCopyNewStatut(BDevisChangementStatut devisChangementStatut)
        {
            if (ItemToEdit is not null && ItemToEdit.Items is not null)
            {
                int index = ItemToEdit.Items.IndexOf(devisChangementStatut);

                // No row follows the last one, so there is nothing to copy into.
                if (index == ItemToEdit.Items.Count - 1)
                {
                    // Last element
                    return false;
                }

                // Enabled while any later row has no status or holds the enum value -1, which is
                // treated like an unset status here and in SaveCoreAsync.
                return ItemToEdit.Items
                    .Where(o => ItemToEdit.Items.IndexOf(o) > index)
                    .Any(o => o.NewStatut is null || o.NewStatut == (StatutDevis)Enum.ToObject(typeof(StatutDevis), -1));
            }

            return false;
        }

        protected override bool CanSave()
        {
            // A null AllItemsValid counts as invalid, because only an explicit true enables
            // saving.
            return ItemToEdit is not null && ItemToEdit.AllItemsValid == true;
        }

        protected override async Task<object?> SaveCoreAsync()
        {
            if (ItemToEdit is not null && ItemToEdit.Items is not null)
            {
                // Set each status
                foreach (var o in ItemToEdit.Items.Where(o => o.NewStatut is not null && o.NewStatut != (StatutDevis)Enum.ToObject(typeof(StatutDevis), -1)))
                {
                    // Rows without an id or a date are skipped without notice, even if a status
                    // was chosen.
                    if (o.Id is not null && o.NewStatut is not null && o.NewStatutDate is not null)
                    {
                        var result = await _service.Devis_SetStatutAsync(o.Id.Value, o.NewStatut.Value, o.NewStatutDate.Value);
                        // A failed result stops the save and returns null, but statuses already
                        // sent for earlier rows stay applied. A null result is treated as success.
                        if (result is not null && result.IsSuccess == false)
                        {
                            return null;
                        }
                    }
                }

                // Interventions are handled in a second pass, so they run only after every status
                // change has succeeded.
                foreach (var o in ItemToEdit.Items.Where(o => o.NewStatut is not null && o.NewStatut != (StatutDevis)Enum.ToObject(typeof(StatutDevis), -1)))
                {
                    // Add intervention
                    if (o.DisplayAddIntervention)
                    {
                        if (o.AddIntervention)
                        {
                            // Without a site id no editor opens, and the row falls through to the
                            // removal step.
                            if (o.SiteId is not null)
                            {
                                // Open intervention screen
                                var siteResponse = await _service.Sites_SearchByIdsAsync(new DRADETO.ERP.Shared.Model.Service.SiteSearchByIdRequest()
                                {
                                    SitesIdsToSearch = [o.SiteId.Value],
                                }, default);

                                // Site is the first match from the search, or null if the search
                                // returned nothing.
                                BInterventionToEdit BInterventionToEdit = new()
                                {
                                    DevisId = o.Id,
                                    Site = siteResponse?.Data?.Items?.FirstOrDefault(),
                                    IsActive = true
                                };

                                // The intervention editor is resolved from the app's service
                                // container, with the prepared item as an extra constructor
                                // argument.
                                var viewModel = ActivatorUtilities.CreateInstance<InterventionEditViewModel>(App.CurrentApp.Services, BInterventionToEdit);
                                UI.OpenWindow<InterventionEditView, object?>(viewModel, onClosed: () =>
                                {
                                    // When the window closes, an intervention change message is
                                    // broadcast so that listeners can refresh.
                                    WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BInterventionToEdit>());
                                });
                                // Once the editor has been opened, the removal step is skipped for
                                // this row.
                                continue;
                            }
                        }
                    }

                    // Remove intervention
                    if (o.DisplayRemoveIntervention)
                    {
                        if (o.RemoveIntervention)
                        {
                            if (o.InterventionIds is not null)
                            {
                                // Each id is deleted in turn, and the delete results are not
                                // checked.
                                foreach (var id in o.InterventionIds)
                                {
                                    // Delete intervention
                                    await _service.Intervention_DeleteAsync(id);
                                }
                            }
                        }
                    }
                }

                // Save succeed
                return true;
            }

            return null;
        }

        protected override async Task<BDevisChangementsStatutsToEdit?> LoadEntityCoreAsync()
        {
            // Task.Yield keeps the method asynchronous. It loads nothing and returns null.
            await Task.Yield();
            return default;
        }
    }
}
