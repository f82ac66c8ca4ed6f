/*
 * Handles a client being picked as the contracting or billing party of the quote being edited.
 * Clearing the pick nulls that side's ids, header and selection. Otherwise it loads the client's
 * addresses through the service and picks one without UI when there is a single address or a
 * single default for that role, asking the user in a dialog otherwise. It then stores the ids and
 * rebuilds that side's client info, fills the other side the same way if it is still empty, and
 * auto-selects a site. A guard flag blocks re-entry while it runs.
 */
using System.Windows;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Controls;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.Print;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Service;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class DevisEditViewModel : ERPFormViewModelBase<BDevisToEdit>
{
	/// <summary>
	/// The clientInfoType argument decides which side of the quote, contracting or billing,
	/// receives the client and its address.
	/// </summary>
	private async Task OnSelectedClientChanged(
		ClientToList? selectedClient,
		BDevisToEdit.ClientInfoType clientInfoType)
	{
		// Calls arriving while a previous selection is still running, for example while awaiting
		// the service or the address dialog, are ignored.
		if (_isSelectingAdresse)
			return;
		if (ItemToEdit is null)
			return;

		// The clearing path returns before the guard flag is set, so it needs no finally.
		if (selectedClient is null)
		{
			switch (clientInfoType)
			{
				case BDevisToEdit.ClientInfoType.Contractant:
					ItemToEdit.ClientId_Contractant = null;
					ItemToEdit.AdresseId_Contractant = null;
					ItemToEdit.ClientEntete_Contractant = null;
					ItemToEdit.SelectedClient_Contractant = null;
					break;
				case BDevisToEdit.ClientInfoType.Facturation:
					ItemToEdit.ClientId_Facture = null;
					ItemToEdit.AdresseId_Facture = null;
					ItemToEdit.ClientEntete_Facture = null;
					ItemToEdit.SelectedClient_Facture = null;
					break;
			}
			RefreshCommandsState();
			return;
		}

		// The flag is set before the first await, and the finally block resets it even when the
		// service call or the dialog throws.
		_isSelectingAdresse = true;
		try
		{

		BClientAdresseToEdit? selectedAdresse = null;

		// Get client adresses
		var clientApiResult = await _service.Client_GetForEditAsync(selectedClient.Id);
		// A null result or null Data leaves listAdresses null, so no address is chosen and the
		// client is stored with no address id.
		BClientToEdit? clientToEdit = clientApiResult?.Data;
		List<BClientAdresseToEdit>? listAdresses = null;
		if (clientToEdit is not null) listAdresses = clientToEdit.Adresses;

		if ((listAdresses is not null) && (listAdresses.Any()))
		{
			if (listAdresses.Count() == 1) // Si il n'y a qu'une adresses pour le client -> not UI
			{
				selectedAdresse = listAdresses.First();
			}
			else
			{
				// A default is used only when exactly one address carries the flag. With three
				// addresses of which two are flagged IsDefautContractant, the dialog is shown
				// instead.
				if ((clientInfoType == BDevisToEdit.ClientInfoType.Contractant) &&
					(listAdresses.Count(o => (o.IsDefautContractant)) == 1))
				{
					selectedAdresse = listAdresses.FirstOrDefault(o => o.IsDefautContractant);
				}
				else if ((clientInfoType == BDevisToEdit.ClientInfoType.Facturation) &&
						 (listAdresses.Count(o => (o.IsDefautFacture)) == 1))
				{
					selectedAdresse = listAdresses.FirstOrDefault(o => o.IsDefautFacture);
				}
				else
				{
					var adresseSelectViewModel = ActivatorUtilities.CreateInstance<AdresseSelectViewModel>(App.CurrentApp!.Services, listAdresses.Select(o => o.Adresse).ToList());
					BAdresseToEdit? chosenAddr = await UI.ShowDialogAsync<AdresseSelectView, BAdresseToEdit>(adresseSelectViewModel);
					// Cancelling the dialog gives null and therefore no address; otherwise the
					// returned address is mapped back to the client address wrapping it.
					selectedAdresse = chosenAddr is null ? null : listAdresses.FirstOrDefault(o => o.Adresse == chosenAddr);
				}
			}
		}

		// Update contractant infos
		if (clientInfoType == BDevisToEdit.ClientInfoType.Contractant)
		{
			// Unset ids compare as -1. With a previous ClientId of null and a new id of 12, 12 !=
			// -1 makes this true. When no address is selected, the null left side also differs
			// from -1, so the header is rebuilt.
			var isUpdateClientAdresse = (selectedClient.Id != ItemToEdit.ClientId_Contractant.GetValueOrDefault(-1) ||
										 selectedAdresse?.Id != ItemToEdit.AdresseId_Contractant.GetValueOrDefault(-1));

			ItemToEdit.ClientId_Contractant = selectedClient.Id;
			ItemToEdit.AdresseId_Contractant = selectedAdresse?.Id;
			ItemToEdit.SelectedClient_Contractant = selectedClient;
			if (isUpdateClientAdresse)
			{
				// The stored header is dropped before SetClientInfos fills the side from the new
				// client and address.
				ItemToEdit.ClientEntete_Contractant = null;
				ItemToEdit.SetClientInfos(BDevisToEdit.ClientInfoType.Contractant, selectedClient, selectedAdresse);
			}

			// Update facturation infos
			if ((ItemToEdit.ClientId_Facture is null) &&
				(ItemToEdit.AdresseId_Facture is null))
			{
				ItemToEdit.ClientId_Facture = selectedClient.Id;
				ItemToEdit.SelectedClient_Facture = selectedClient;

				BClientAdresseToEdit? selectedFactureAdresse = null;
				if (listAdresses is not null)
				{
					if (listAdresses.Count() == 1) // Si il n'y a qu'une adresses pour le client -> not UI
					{
						selectedFactureAdresse = listAdresses.First();
					}
					else
					{
						if ((listAdresses.Count(o => (o.IsDefautFacture)) == 1))
						{
							selectedFactureAdresse = listAdresses.FirstOrDefault(o => (o.IsDefautFacture));
						}
						else
						{
							var adresseSelectViewModel = ActivatorUtilities.CreateInstance<AdresseSelectViewModel>(App.CurrentApp!.Services, listAdresses.Select(o => o.Adresse).ToList());
							BAdresseToEdit? chosenAddr = await UI.ShowDialogAsync<AdresseSelectView, BAdresseToEdit>(adresseSelectViewModel);
							selectedFactureAdresse = chosenAddr is null ? null : listAdresses.FirstOrDefault(o => o.Adresse == chosenAddr);
						}
					}
				}

				ItemToEdit.AdresseId_Facture = selectedFactureAdresse?.Id;
				ItemToEdit.SetClientInfos(BDevisToEdit.ClientInfoType.Facturation, selectedClient, selectedFactureAdresse);
			}
		}
		// Update facturation infos
		else if (clientInfoType == BDevisToEdit.ClientInfoType.Facturation)
		{
			// This is the same change check as for the contracting side, applied to the billing
			// ids.
			var isUpdateClientAdresse = (selectedClient.Id != ItemToEdit.ClientId_Facture.GetValueOrDefault(-1) ||
										 selectedAdresse?.Id != ItemToEdit.AdresseId_Facture.GetValueOrDefault(-1));

			ItemToEdit.ClientId_Facture = selectedClient.Id;
			ItemToEdit.AdresseId_Facture = selectedAdresse?.Id;
			ItemToEdit.SelectedClient_Facture = selectedClient;
			if (isUpdateClientAdresse)
			{
				ItemToEdit.ClientEntete_Facture = null;
				ItemToEdit.SetClientInfos(BDevisToEdit.ClientInfoType.Facturation, selectedClient, selectedAdresse);
			}

			// Update contractant infos
			if ((ItemToEdit.ClientId_Contractant is null) &&
				(ItemToEdit.AdresseId_Contractant is null))
			{
				ItemToEdit.ClientId_Contractant = selectedClient.Id;
				ItemToEdit.SelectedClient_Contractant = selectedClient;

				BClientAdresseToEdit? selectedContractantAdresse = null;
				if (listAdresses is not null)
				{
					if (listAdresses.Count() == 1) // Si il n'y a qu'une adresses pour le client -> not UI
					{
						selectedContractantAdresse = listAdresses.First();
					}
					else
					{
						if ((listAdresses.Count(o => (o.IsDefautContractant)) == 1))
						{
							selectedContractantAdresse = listAdresses.FirstOrDefault(o => (o.IsDefautContractant));
						}
						else
						{
							var adresseSelectViewModel = ActivatorUtilities.CreateInstance<AdresseSelectViewModel>(App.CurrentApp!.Services, listAdresses.Select(o => o.Adresse).ToList());
							BAdresseToEdit? chosenAddr = await UI.ShowDialogAsync<AdresseSelectView, BAdresseToEdit>(adresseSelectViewModel);
							selectedContractantAdresse = chosenAddr is null ? null : listAdresses.FirstOrDefault(o => o.Adresse == chosenAddr);
						}
					}
				}

				ItemToEdit.AdresseId_Contractant = selectedContractantAdresse?.Id;
				ItemToEdit.SetClientInfos(BDevisToEdit.ClientInfoType.Contractant, selectedClient, selectedContractantAdresse);
			}
		}

		// Site (Auto Select if only 1)
		if ((clientInfoType == BDevisToEdit.ClientInfoType.Contractant ||
			 clientInfoType == BDevisToEdit.ClientInfoType.Facturation) &&
			(ItemToEdit.SiteId is null))
		{
			var sitesResponse = await _service.Sites_SearchByClientIdAsync(new SiteSearchByClientIdRequest() { ClientId = selectedClient.Id });
			List<SiteToList>? listSites = sitesResponse.Data?.Items;

			SiteToList? selectedSite = null;
			// Exactly one site is auto-selected. With zero or several sites, SiteId stays null and
			// SetSiteInfos receives null.
			if (listSites is not null)
				if (listSites.Count() == 1)
					selectedSite = listSites.First();

			ItemToEdit.SiteId = selectedSite?.Id;
			ItemToEdit.SelectedSite = selectedSite;
			ItemToEdit.SetSiteInfos(selectedSite);
		}

		// Commands are refreshed first. The selected client is then reloaded before its displayed
		// name is updated from it.
		RefreshCommandsState();
		await LoadSelectedClientAsync(ItemToEdit);
		UpdateSelectedClientName();
		}
		finally
		{
		_isSelectingAdresse = false;
		}
	}

}
