/*
 * Edits a payment (règlement), either an existing one loaded by its Id or a new one prefilled from
 * the invoice given to the constructor. InitializeAsync runs the base setup, then loads the
 * entity, then loads the company's bank accounts (RIBs). SetCreditNote can turn a new payment into
 * a settlement by credit note. LoadEntityCoreAsync keeps the amount and comment that SetCreditNote
 * set, because it only fills them when AvoirId is null. A successful save broadcasts change
 * messages for payments and invoices, and ShowFacture opens the linked invoice in its own window.
 */
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Providers;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views.Documents;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.WPF.Services;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents
{
	internal partial class ReglementEditViewModel : ERPFormViewModelBase<BReglementToEdit>
	{
		#region Constructors

		public ReglementEditViewModel(
			IAppLogger logger,
			IDesktopUIService uiService,
			IERPService service,
			ERPAccountStore accountStore,
			BReglementToEdit instance,
			FactureToList? invoiceToRegulate = null)
			: base(logger, uiService, service, accountStore, instance)
		{
			_invoiceToRegulate = invoiceToRegulate;
		}

		#endregion

		#region Overrides

		public override string Title => "Règlement";

		public override string IconKey => "WalletOutline";

		/// <summary>
		/// A null Id fails the "&gt; 0" test, so a new payment shows the creation subtitle.
		/// </summary>
		public override string Subtitle => this.IsBusy ? this.Status : (this.ItemToEdit?.Id > 0 ? "Modification du règlement" : "Renseignez les informations du nouveau règlement");

		public List<Tuple<string, string>> ModesReglement => DRADETO.ERP.Shared.Providers.ModesReglement.Values;

		protected override void OnItemToEditChanged()
		{
			base.OnItemToEditChanged();
			// FactureId can change when the item is replaced or edited, so both overrides
			// re-evaluate CanShowFacture.
			ShowFactureCommand.NotifyCanExecuteChanged();
		}

		protected override void OnItemToEditPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnItemToEditPropertyChanged(e);
			ShowFactureCommand.NotifyCanExecuteChanged();
		}

		/// <summary>
		/// Définit l'avoir pour annuler la facture en cours
		/// </summary>
		/// <param name="creditNote">L'avoir sélectionné</param>
		public void SetCreditNote(FactureToList creditNote)
		{
			// Without an invoice to settle, or without an item to edit, the call does nothing.
			if (_invoiceToRegulate != null && ItemToEdit != null)
			{
				this.ItemToEdit.AvoirId = creditNote.Id;
				// Montant = le minimum entre le net à payer de la facture et de l'avoir
				this.ItemToEdit.Montant = Math.Min(_invoiceToRegulate.NetAPayer, creditNote.NetAPayer);
				this.ItemToEdit.DateReglement = DateTime.Today;
				this.ItemToEdit.Reference = creditNote.NumeroDocument;
				this.ItemToEdit.Commentaire = $"Annulation facture {_invoiceToRegulate.NumeroDocument} via avoir {creditNote.NumeroDocument}";
			}
		}

		protected override async Task InitializeAsync()
		{
			await base.InitializeAsync();
			// The entity is loaded before the RIBs because LoadRibsAsync reads
			// ItemToEdit.CompanyId.
			await this.LoadEntityAsync();
			await this.LoadRibsAsync();
		}

		protected override async Task<BReglementToEdit?> LoadEntityCoreAsync()
		{
			// Modification d'un règlement existant
			if (this.ItemToEdit != null && ItemToEdit.Id > 0)
			{
				Fenvanex.Framework.Net.UI.Core.Model.ApiResult<BReglementToEdit?> res = await _service.Reglement_GetForEditAsync(this.ItemToEdit.Id.Value);
				// If the fetch fails, control falls through and the item passed in is returned
				// unchanged.
				if (this.HandleApiResult(res) == true && res.Data != null)
				{
					return res.Data;
				}
			}
			// Création d'un règlement pour une facture
			else if (this.ItemToEdit != null && _invoiceToRegulate != null)
			{
				// Initialiser la facture de virement
				this.ItemToEdit.FactureId = this._invoiceToRegulate.Id;
				this.ItemToEdit.DateReglement = DateTime.Today;
				// A payment by credit note keeps the amount and comment SetCreditNote gave it.
				if (this.ItemToEdit.AvoirId == null)
				{
					this.ItemToEdit.Montant = this._invoiceToRegulate.NetAPayer;		
					// A NetAPayer of zero or below gets the overpayment-refund comment. For
					// example, -15 sets Montant to -15 with "Remboursement trop versé facture …".
					if (_invoiceToRegulate.NetAPayer > 0)
					{
						this.ItemToEdit.Commentaire = $"Paiement de la facture {_invoiceToRegulate.NumeroDocument}";
					}
					else 
					{
						this.ItemToEdit.Commentaire = $"Remboursement trop versé facture {_invoiceToRegulate.NumeroDocument}";
					}
				}
				// The invoice's RibId is copied whether or not a credit note is used.
				this.ItemToEdit.RibId = this._invoiceToRegulate.RibId;
			}

			return this.ItemToEdit;
		}

		[ObservableProperty]
		private System.Collections.ObjectModel.ObservableCollection<Fenvanex.Framework.Net.Core.Model.DTO.AppCompanyRIBToList>? ribs;

		private async Task LoadRibsAsync()
		{
			// A null CompanyId searches with 0.
			var res = await _service.Rib_SearchAsync(this.ItemToEdit?.CompanyId ?? 0);

			if (this.HandleApiResult(res) && res.Data != null)
			{
				// On a failed call or a missing item list, Ribs keeps its previous value.
				if (res.Data.Items != null)
				{
					this.Ribs = new System.Collections.ObjectModel.ObservableCollection<Fenvanex.Framework.Net.Core.Model.DTO.AppCompanyRIBToList>(res.Data.Items);
				}
			}
		}

		protected override async Task<object?> SaveCoreAsync()
		{
			if (this.ItemToEdit == null)
			{
				// Returning null here and on failure tells the caller nothing was saved.
				return null;
			}

			var res = await _service.Reglement_EditAsync(ItemToEdit);

			if (this.HandleApiResult(res))
			{
				if (res.Data != null)
				{
					// Both messages are sent only when the save succeeded and returned data, so
					// listeners on payments and on invoices reload.
					WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BReglementToEdit>());
					WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BFactureToEdit>());
					return res.Data;
				}
			}

			return null;
		}
		#endregion

		#region Properties
		private readonly FactureToList? _invoiceToRegulate;
		#endregion

		#region Commands
		private bool CanShowFacture()
		{
			// Afficher le bouton si c'est un règlement lié à une facture
			return this.ItemToEdit != null && this.ItemToEdit.FactureId != null;
		}

		[RelayCommand(CanExecute = nameof(CanShowFacture))]
		private void ShowFacture()
		{
			if (this.ItemToEdit != null)
			{
				if (this.ItemToEdit.FactureId != null)
				{
					// Rediriger vers la page de la facture liée au règlement
					BFactureToEdit bToEdit = new BFactureToEdit
					{
						Id = this.ItemToEdit.FactureId,
					};

					// ActivatorUtilities resolves the view model's services from the app container
					// and passes bToEdit, which carries only the invoice Id, as the extra
					// constructor argument.
					var viewModel = ActivatorUtilities.CreateInstance<FactureEditViewModel>(
						App.CurrentApp.Services,
						bToEdit);

					// The message in onSuccess is sent only when the invoice window reports
					// success, so screens showing that invoice refresh.
					this.UI.OpenWindow<FactureEditView, object>(
						viewModel,
						onSuccess: () =>
						{
							// Envoyer un message pour informer que la facture a pu être modifiée
							WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BFactureToEdit>());
						});
				}
			}
		}
		#endregion
	}
}
