/*
 * Drives the WPF form that creates or edits a stock movement and its article lines. On
 * initialization it loads the current company's active storage locations and then the movement. An
 * existing id reloads the movement from the service. Each change of movement type recomputes which
 * locations are required and whether the awaited status is allowed. Status changes that need
 * confirmation go through dialogs that adjust received quantities before the new status is forced.
 * Saving checks locations, lines and quantities, forces Validated when waiting is not allowed, and
 * sends the movement to the service.
 */
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Fenvanex.Framework.Net.UI.WPF.ViewModels;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class StockMovementEditViewModel : DRADETO.ERP.UI.Desktop.ViewModels.Base.ERPFormViewModelBase<BStockMovementToEdit>
{
	/// <summary>
	/// A null or non-positive Id counts as a new movement, so Id 0 gives the creation title and Id
	/// 12 gives the detail title.
	/// </summary>
	public override string Title => (ItemToEdit?.Id ?? 0) <= 0 ? "Nouveau mouvement de stock" : $"Mouvement n°{ItemToEdit?.Id} ({ItemToEdit?.Reference})";
	public override string IconKey => "Pencil";
	public override string Subtitle => (ItemToEdit?.Id ?? 0) <= 0 ? "Créer un nouveau mouvement de stock (direct ou en attente)" : "Détail et historique du mouvement de stock";

	/// <summary>
	/// Uses the same new-movement test as Title and Subtitle: null or non-positive Id.
	/// </summary>
	public bool IsNew => !(ItemToEdit?.Id > 0);
	public bool IsEditable => true;

	[ObservableProperty] private ObservableCollection<StockLocationToList> _locations
= new ObservableCollection<StockLocationToList>();
	[ObservableProperty] private ObservableCollection<StockMovementType> _movementTypes
= new ObservableCollection<StockMovementType>(Enum.GetValues(typeof(StockMovementType)).Cast<StockMovementType>());
	[ObservableProperty] private ObservableCollection<StockMovementStatus> _validationStatuses
= new ObservableCollection<StockMovementStatus> { StockMovementStatus.Awaited, StockMovementStatus.Validated };

	/// <summary>
	/// These flags are set by UpdateRequiredFields and read by SaveCoreAsync during validation.
	/// </summary>
	[ObservableProperty] private bool _isSourceRequired;
	[ObservableProperty] private bool _isDestinationRequired;
	[ObservableProperty] private bool _isAwaitedAllowed;

	/// <summary>
	/// Changing the selection re-evaluates whether AddLine and RemoveLine can run.
	/// </summary>
	[ObservableProperty]
	[NotifyCanExecuteChangedFor(nameof(AddLineCommand))]
	[NotifyCanExecuteChangedFor(nameof(RemoveLineCommand))]
	private BStockMovementLineToEdit? _selectedLine;

	public StockMovementEditViewModel(
		IAppLogger<StockMovementEditViewModel> appLogger,
		IDesktopUIService uiService,
		IERPService service,
		ERPAccountStore accountStore,
		BStockMovementToEdit instance)
		: base(appLogger, uiService, service, accountStore, instance)
	{
	}

	protected override void OnItemToEditChanged()
	{
		base.OnItemToEditChanged();
		if (ItemToEdit != null)
		{
			// The status event lets this view model ask for confirmation and adjust quantities
			// before a status change is applied.
			ItemToEdit.ChangeStatusConfirmationRequired += ItemToEdit_ChangeStatusConfirmationRequired;
			ItemToEdit.PropertyChanged += ItemToEdit_PropertyChanged;
		}
	}

	private async void ItemToEdit_ChangeStatusConfirmationRequired(object? sender, StockMovementStatus newStatus)
	{
		if (ItemToEdit != null)
		{
			switch (newStatus)
			{
				case StockMovementStatus.Validated:
					if (ItemToEdit != null && ItemToEdit.Lines != null)
					{
						// When no line has a positive received quantity, confirming fills each
						// short line with its ordered quantity. For example, ordered 5 and
						// received 0 becomes 5, while ordered 3 and received 4 stays 4. The status
						// is then forced.
						if (!ItemToEdit.Lines.Any(o => o.QuantityReceived > 0))
						{
							if (await UI.ConfirmAsync<ValidationDialogView>("Aucune quantité réceptionnée. Réceptionner tout le mouvement ?", vm => vm.IconValidationKey = "ProgressQuestion"))
							{
								foreach (var line in ItemToEdit.Lines)
								{
									if (line.QuantityReceived < line.QuantityOrdered)
									{
										line.QuantityReceived = line.QuantityOrdered;
									}
								}

								ItemToEdit.ForceStatus(newStatus);
							}
						}
						else if (ItemToEdit.Lines.Any(o => o.QuantityReceived < o.QuantityOrdered) && await UI.ConfirmAsync<ValidationDialogView>("Forcer le mouvement comme réceptionné ?", vm => vm.IconValidationKey = "ProgressQuestion"))
						{
							ItemToEdit.ForceStatus(newStatus);
						}
					}
					break;
				case StockMovementStatus.Awaited:
					// Confirming the move to awaited resets every line's received quantity to 0.
					if (await UI.ConfirmAsync<ValidationDialogView>("Passer le mouvement dans l'état 'En attente'?\nCela réinitialisera les quantités reçues.", vm => vm.IconValidationKey = "ProgressQuestion"))
					{
						ItemToEdit.ForceStatus(StockMovementStatus.Awaited);
						if (ItemToEdit.Lines != null)
						{
							foreach (var line in ItemToEdit.Lines)
							{
								line.QuantityReceived = 0;
							}
						}
					}
					else
					{
						// On refusal, the item's current Status is re-applied through ForceStatus
						// instead of the requested one.
						ItemToEdit.ForceStatus(ItemToEdit.Status);
					}
					break;
			}
		}
	}

	private void ItemToEdit_PropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
	}

	protected override async Task InitializeAsync()
	{
		await base.InitializeAsync();
		// Locations are loaded before the entity so the lists exist when the movement is shown.
		await LoadLocationsAsync();
		await LoadEntityAsync();

		if (ItemToEdit != null)
		{
			// Only a MovementType change re-runs the rules. The direct call below applies them to
			// the type that was just loaded.
			ItemToEdit.PropertyChanged += (s, e) =>
			{
				if (e.PropertyName == nameof(BStockMovementToEdit.MovementType))
				{
					UpdateRequiredFields();
				}
			};
			UpdateRequiredFields();
		}
	}

	private async Task LoadLocationsAsync()
	{
		// Falls back to account id 0 when no current company is set.
		var accountId = _accountStore.CurrentCompany?.Id ?? 0;
		var result = await _service.StockLocation_GetListAsync(accountId);
		if (HandleApiResult(result) && result.Data is not null)
		{
			// Inactive locations are dropped. If the call fails, Locations keeps its previous
			// content.
			Locations = new ObservableCollection<StockLocationToList>(result.Data.Where(l => l.IsActive));
		}
	}

	protected override async Task<BStockMovementToEdit> LoadEntityCoreAsync()
	{
		if (ItemToEdit?.Id > 0)
		{
			// If the fetch fails, this falls through and returns the in-memory item.
			var result = await _service.StockMovement_GetForEditAsync(ItemToEdit.Id!.Value);
			if (result != null && HandleApiResult(result) && result.Data != null)
			{
				return result.Data;
			}
		}
		return ItemToEdit ?? new BStockMovementToEdit();
	}

	private void UpdateRequiredFields()
	{
		if (ItemToEdit == null) return;

		// Entry and Adjustment clear the source, Exit clears the destination, and Transfer keeps
		// both. Exit and Adjustment also force Validated and disallow awaited. Any other type
		// leaves the flags unchanged.
		switch (ItemToEdit.MovementType)
		{
			case StockMovementType.Entry:
				IsSourceRequired = false;
				IsDestinationRequired = true;
				IsAwaitedAllowed = true;
				ItemToEdit.SourceLocationId = null;
				break;
			case StockMovementType.Exit:
				IsSourceRequired = true;
				IsDestinationRequired = false;
				IsAwaitedAllowed = false;
				ItemToEdit.DestinationLocationId = null;
				ItemToEdit.ForceStatus(StockMovementStatus.Validated);
				break;
			case StockMovementType.Transfer:
				IsSourceRequired = true;
				IsDestinationRequired = true;
				IsAwaitedAllowed = true; // Souvent les transferts attendent la réception
				break;
			case StockMovementType.Adjustment:
				IsSourceRequired = false;
				IsDestinationRequired = true;
				IsAwaitedAllowed = false;
				ItemToEdit.SourceLocationId = null;
				ItemToEdit.ForceStatus(StockMovementStatus.Validated);
				break;
		}
	}

	private bool CanAddLine() => IsEditable;

	[RelayCommand(CanExecute = nameof(CanAddLine))]
	private async Task AddLineAsync()
	{
		var selectViewModel = ActivatorUtilities.CreateInstance<ArticleSelectViewModel>(App.CurrentApp.Services);
		var article = await UI.ShowDialogAsync<ArticleSelectView, ArticleToList>(selectViewModel, (ArticleSelectView)null!);

		// An Id of -1 is treated as no article chosen.
		if (article is not null && article.Id != -1)
		{
			if (ItemToEdit == null) ItemToEdit = new BStockMovementToEdit();
			if (ItemToEdit.Lines == null) ItemToEdit.Lines = new ObservableCollection<BStockMovementLineToEdit>();

			// Each article may appear only once among the lines.
			if (ItemToEdit.Lines.Any(l => l.ArticleId == article.Id))
			{
				NotifyError("Cet article figure déjà dans la liste.");
				return;
			}

			// The caption falls back to DescomClear when Caption is blank. A new line starts with
			// 1 ordered and 0 received.
			var line = new BStockMovementLineToEdit
			{
				ArticleId = article.Id,
				ArticleCaption = !string.IsNullOrWhiteSpace(article.Caption) ? article.Caption : article.DescomClear,
				ArticleCode = article.CodeArticle,
				QuantityOrdered = 1,
				QuantityReceived = 0
			};
			ItemToEdit.Lines.Add(line);
		}
	}

	private bool CanRemoveLine() => IsEditable && SelectedLine != null;

	[RelayCommand(CanExecute = nameof(CanRemoveLine))]
	private void RemoveLine()
	{
		if (SelectedLine != null)
		{
			// Clearing the selection disables RemoveLine until another line is chosen.
			ItemToEdit?.Lines?.Remove(SelectedLine);
			SelectedLine = null;
		}
	}

	protected override async Task<object?> SaveCoreAsync()
	{
		if (ItemToEdit == null) return null;

		// Checks run in order, and the first failure shows an error and returns null without
		// calling the service.
		if (IsSourceRequired && ItemToEdit.SourceLocationId == null)
		{
			NotifyError("Le lieu de stockage source est obligatoire pour ce type de mouvement.");
			return null;
		}
		if (IsDestinationRequired && ItemToEdit.DestinationLocationId == null)
		{
			NotifyError("Le lieu de stockage destination est obligatoire pour ce type de mouvement.");
			return null;
		}

		// A source and destination with the same id, such as 4 and 4, are rejected.
		if (ItemToEdit.SourceLocationId != null && ItemToEdit.DestinationLocationId != null &&
			ItemToEdit.SourceLocationId == ItemToEdit.DestinationLocationId)
		{
			NotifyError("Les lieux source et destination doivent être différents.");
			return null;
		}

		if (ItemToEdit.Lines.Count == 0)
		{
			NotifyError("Le mouvement doit contenir au moins un article.");
			return null;
		}

		// Any line with an ordered quantity of zero or less blocks the save.
		if (ItemToEdit.Lines.Any(l => l.QuantityOrdered <= 0))
		{
			NotifyError("Les quantités doivent être strictement supérieures à 0.");
			return null;
		}

		// For types that disallow awaited, such as Exit and Adjustment, the status is forced to
		// Validated before saving.
		if (!IsAwaitedAllowed)
		{
			ItemToEdit.ForceStatus(StockMovementStatus.Validated);
		}

		var result = await _service.StockMovement_EditAsync(ItemToEdit);
		// Returns the service data on success and null otherwise.
		if (result != null && HandleApiResult(result))
		{
			return result.Data;
		}
		return null;
	}
}
