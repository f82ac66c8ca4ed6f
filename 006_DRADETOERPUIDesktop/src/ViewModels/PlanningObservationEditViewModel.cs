/*
 * Edits one planning observation in a dialog form. On initialization it fetches the record by Id
 * from the ERP service, or starts a blank record when it has no Id. On save it sends the record
 * and returns it with the Id assigned by the server. The explicit IDialogResultable members expose
 * the base form's Result and CloseAction to the dialog host as a typed record.
 */
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using HandyControl.Tools.Extension;
using System;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class PlanningObservationEditViewModel : ERPFormViewModelBase<BPlanningObservationToEdit>, IDialogResultable<BPlanningObservationToEdit>
    {
        /// <summary>
        /// When the item has a date, the title is "Observations du " followed by the date in the
        /// current culture's short format; a null item or a null date gives "Nouvelles
        /// observations".
        /// </summary>
        public override string Title => ItemToEdit?.DateObservation is DateOnly dateObservation
            ? $"Observations du {dateObservation.ToShortDateString()}"
            : "Nouvelles observations";
        public override string Subtitle => $"Saisir les observations";
        public override string IconKey => "Pencil";

        [ObservableProperty]
        private bool? isReadOnly = false;

        public PlanningObservationEditViewModel(
            IAppLogger appLogger,
            IDesktopUIService uiService,
            IERPService service,
            ERPAccountStore accountStore,
            BPlanningObservationToEdit instance)
            : base(appLogger, uiService, service, accountStore, instance)
        {
        }

        protected override void OnItemToEditChanged()
        {
            base.OnItemToEditChanged();
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // Loading starts only after base initialization has finished.
            await LoadEntityAsync();
        }

        protected override async Task<BPlanningObservationToEdit?> LoadEntityCoreAsync()
        {
            // A missing item is replaced by an empty one. The server copy is fetched only when the
            // item has an Id, and a failed or empty result keeps the local item.
            if (ItemToEdit == null)
                ItemToEdit = new BPlanningObservationToEdit();

            if (ItemToEdit.Id != null)
            {
                var result = await _service.PlanningObservation_GetForEditAsync(ItemToEdit.Id.Value);

                if (result is not null && HandleApiResult(result) && result.Data is not null)
                {
                    ItemToEdit = result.Data;
                }
            }

            return await Task.FromResult(ItemToEdit);
        }

        protected override async Task<object?> SaveCoreAsync()
        {
            int? resultId = null;
            if (ItemToEdit is not null)
            {
                var result = await _service.PlanningObservation_EditAsync(ItemToEdit);

                if (result is not null && HandleApiResult(result))
                {
                    if (result.Data is not null)
                    {
                        resultId = result.Data.Value;
                        // The Id is written back and the record returned: the base save keeps it
                        // as Result and closes, so the caller reading Result gets the saved record
                        // with its server key.
                        ItemToEdit.Id = resultId;
                        return ItemToEdit;
                    }
                }
            }
            // This point is reached only when there was nothing to save, the call failed, or no Id
            // came back, so resultId is still null here.
            return resultId;
        }

        // --------------------- IDialogResultable ----------------------

        BPlanningObservationToEdit IDialogResultable<BPlanningObservationToEdit>.Result
        {
            // A Result holding any other type is reported as null.
            get => Result is BPlanningObservationToEdit r ? r : null;
            set => base.Result = value;
        }

        Action IDialogResultable<BPlanningObservationToEdit>.CloseAction { get => base.CloseAction; set => base.CloseAction = value; }
    }
}
