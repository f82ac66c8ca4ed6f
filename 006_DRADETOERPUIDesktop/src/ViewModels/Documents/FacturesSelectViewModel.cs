/*
 * Presents the current company's invoices that are not yet exported and not in EnAttente status,
 * so the user can pick several for an accounting export. Picking and both date filters feed
 * SearchCoreAsync, which sends one unpaged request. OnSelectionChanged and
 * OnAllItemsSelectedChanged keep the tri-state "select all" box and SelectedItems in step with
 * each other. The HT and TTC totals are recomputed on each selection change. The dialog ends
 * through CloseAction: SelectItem leaves the chosen invoices in Result, and Cancel leaves Result
 * null.
 */
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.ViewModels.Documents;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.UI.Shared.Helpers;
using Fenvanex.Framework.Net.Core.Model.Base;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents
{
	internal partial class FacturesSelectViewModel : ERPListViewModelBase<FactureToList, DesktopViewSettings> , IDialogResultable<List<FactureToList>>
	{
		#region Statics

		#endregion

		#region Constructors

		public FacturesSelectViewModel(
			IAppLogger logger,
			IDesktopUIService uiService,
			IERPService service,
			ILocalConfigService<DesktopViewSettings> settingsService,
			ERPAccountStore accountStore)
			: base(logger, uiService, settingsService, service)
		{
			_accountStore = accountStore;

			// Initialize search criteria for all records
			PageSize = int.MaxValue;
			PageNumber = 1;
		}

		#endregion

		#region IDesktopV2ViewModel
		public override string Title => "Sélection des factures";

		public override string Subtitle => "Choisissez les factures à inclure dans l'export comptable";

		public override string IconKey => "InvoiceTextArrowRight";
		#endregion

		#region Properties

		private readonly ERPAccountStore _accountStore;

		[ObservableProperty]
		private DateTime? _dateFrom;

		[ObservableProperty]
		private DateTime? _dateTo;

		[ObservableProperty]
		private bool? allItemsSelected;

		public List<FactureToList> Result { get; set; } 
			
		/// <summary>
		/// Only FactureToList entries are summed, and a null SelectedItems gives 0. For example,
		/// invoices with TotalHT 100 and 50.50 give 150.50.
		/// </summary>
		public decimal TotalSelectedHT
		{
			get
			{
				return this.SelectedItems?.OfType<FactureToList>().Sum(x => x.TotalHT) ?? 0;
			}
		}

		public decimal TotalSelectedTTC
		{
			get
			{
				return this.SelectedItems?.OfType<FactureToList>().Sum(x => x.TotalTTC) ?? 0;
			}
		}

		public string SelectedItemsSummary
		{
			get
			{
				// Currency formatting uses the current culture, so with two invoices this reads
				// like "2 facture(s) sélectionnée(s) - HT: 150,50 € - TTC: …" on a French system.
				return $"{SelectedItems?.Count ?? 0} facture(s) sélectionnée(s) - HT: {TotalSelectedHT:C2} - TTC: {TotalSelectedTTC:C2}";
			}
		}

		/// <summary>
		/// Defaults to a no-op so both commands can invoke it even when no host window has assigned
		/// it.
		/// </summary>
		public Action CloseAction { get; set; } = () => { };
		#endregion

		#region Commands

		[RelayCommand]
		private void SelectItem()
		{
			// With nothing selected the command does nothing and the dialog stays open. Result is
			// only filled here, with a new list built from the selection.
			if (SelectedItems != null && 
				SelectedItems.Any())
			{
				Result = SelectedItems.OfType<FactureToList>().ToList();
				this.CloseAction.Invoke();
			}
		}

		[RelayCommand]
		private void Cancel()
		{
			// A null Result is how the caller tells a cancel apart from a confirmed selection.
			Result = null;
			this.CloseAction.Invoke();
		}
		private void SetAllItemsSelected(bool? allIsChecked)
		{
			// Attention : Appels en cascade : SetAllItemsSelected() vacrer le Selection changed...
			// ... et le Selection Changed va setter AllItemsSelected via SetAllItemsSelected()
			this.AllItemsSelected = allIsChecked;
		}

		public override void OnSelectionChanged()
		{
			this.SelectItemCommand.NotifyCanExecuteChanged();

			// When CurrentItems is empty, All returns true, so the header box is set to checked
			// even though nothing is selected.
			if (this.CurrentItems.All(this.SelectedItems.Contains))
			{
				this.SetAllItemsSelected(true);
			}
			else
			{
				if (this.SelectedItems.Count == 0)
				{
					this.SetAllItemsSelected(false);
				}
				else
				{
					// Null is the indeterminate state, shown when only some of the listed invoices
					// are selected.
					this.SetAllItemsSelected(null);
				}
			}

			// Notifier les changements des propriétés calculées
			OnPropertyChanged(nameof(this.AllItemsSelected));
			OnPropertyChanged(nameof(TotalSelectedHT));
			OnPropertyChanged(nameof(TotalSelectedTTC));
			OnPropertyChanged(nameof(SelectedItemsSummary));
		}

		protected override async Task InitializeAsync()
		{
			await base.InitializeAsync();

			// Effectuer le searchCommand uniquement quand le contexte est correct. L'event "OnContextChange" n'est pas complété sont contexte par companyId.
			await this.SearchCommand.ExecuteAsync(null);
		}

		#endregion

		#region PartialMethods

		partial void OnDateFromChanged(DateTime? value)
		{
			// Each date change starts a new search without awaiting it, so the list reloads with
			// the new date range.
			SearchCommand.Execute(null);
		}

		partial void OnDateToChanged(DateTime? value)
		{
			SearchCommand.Execute(null);
		}

		partial void OnAllItemsSelectedChanged(bool? value)
		{
			// The toolkit's generated setter calls this only when the value actually changes. That
			// is what stops the cascade with OnSelectionChanged after one round. A null value is
			// display-only and leaves the selection untouched.
			if ((value == false) && this.SelectedItems.Count > 0)
			{
				this.SelectedItems.Clear();
			}

			if (value == true)
			{
				// Sélectionner tous les éléments
				foreach (FactureToList item in this.CurrentItems)
				{
					// This check avoids duplicates when some invoices were already selected before
					// the box was checked.
					if (!this.SelectedItems.Contains(item))
					{
						this.SelectedItems.Add(item);
					}
				}
			}
		}
		#endregion

		protected override async Task<BaseSearchResponse<FactureToList>?> SearchCoreAsync(System.Threading.CancellationToken cancelToken)
		{
			List<Tuple<StatutFacture, string>> all_status = StatutFacture_GetAll();

			// Enlever les factures brouillon à l'export comptable :
			Tuple<StatutFacture, string>? brouillon = all_status.FirstOrDefault(o => o.Item1 == StatutFacture.EnAttente);
			if (brouillon != null)
			{
				// Remove drops that exact tuple instance, so the request lists every other status.
				all_status.Remove(brouillon);
			}

			FactureSearchRequest request = base.BuildBaseRequest<FactureSearchRequest>();

			// With no current company, CompanyId is sent as 0.
			request.CompanyId = _accountStore.CurrentCompany?.Id ?? 0;
			request.IsExported = false;
			request.DateFrom = this.DateFrom;
			request.DateTo = this.DateTo;
			request.StatutList = all_status.Select(o => o.Item1).ToList();

			var res = await _service.Facture_SearchAsync(request, cancelToken);

			if (this.HandleApiResult(res))
			{
				return res.Data;
			}

			// A failed API result yields null rather than an empty response.
			return null;
		}
	}
}
