/*
 * Edits one contact linked to a site. Initialization runs the base setup, then LoadEntityAsync.
 * LoadEntityCoreAsync fills the civility and function lists, then either fetches the stored link
 * from the service or keeps the given instance. SaveCoreAsync sends the edited item and returns
 * the id the service gives back, or null. The title and subtitle treat a contact with an id as
 * existing and one without as new.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.UI.Core.Services;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.Core.Logging;
using DRADETO.ERP.UI.Desktop.Views;
using HandyControl.Data;
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
	internal partial class SiteContactEditViewModel : ERPFormViewModelBase<BSiteContactToEdit>
	{
		[ObservableProperty]
		private List<string> civilites;

		[ObservableProperty]
		private List<string> fonctions;

		public override string Title
		{
			get
			{
				if (ItemToEdit?.Contact?.Id.HasValue == true)
				{
					// The trimmed full name is shown only when at least one part is filled;
					// otherwise the bare label is returned.
					string nomComplet = $"{ItemToEdit.Contact.Nom} {ItemToEdit.Contact.Prenom}".Trim();
					return string.IsNullOrWhiteSpace(nomComplet)
						? "Contact site"
						: "Contact site : " + nomComplet;
				}

				return "Nouveau contact site";
			}
		}

		public override string Subtitle
		{
			get
			{
				return ItemToEdit?.Contact?.Id == null
					? "Renseigner les coordonnées du nouveau contact site"
					: "Modifier les coordonnées du contact site";
			}
		}

		public override string IconKey => "Account";

		public string ViewTitle => Title;
		public string ViewSubtitle => Subtitle;
		public string ViewIcon => IconKey;

		[ObservableProperty]
		private bool? isReadOnly = false;

		public SiteContactEditViewModel(
			IAppLogger appLogger,
			IDesktopUIService uiService,
			IERPService service,
			ERPAccountStore accountStore,
			BSiteContactToEdit instance)
			: base(appLogger, uiService, service, accountStore, instance)
		{
		}

		protected override async Task InitializeAsync()
		{
			await base.InitializeAsync();
			// Loading comes after the base setup, which must finish first.
			await LoadEntityAsync();
		}

        protected override async Task<BSiteContactToEdit?> LoadEntityCoreAsync()
        {
            var civilitesResult = await _service.Civilites_GetList();
            Civilites = civilitesResult.Data;

            var fonctionsResult = await _service.Fonctions_GetList();
            Fonctions = fonctionsResult.Data;

            // The stored link is fetched only when both the site id and the contact id are set;
            // otherwise the passed instance is kept, or a blank one is made if it is null.
            if (ItemToEdit?.Site_Id.HasValue == true &&
                ItemToEdit.Contact?.Id.HasValue == true)
            {
                var result = await _service.SiteContact_GetForEditAsync(ItemToEdit.Site_Id.Value,ItemToEdit.Contact.Id.Value);

				if(result != null && HandleApiResult(result) && result.Data != null)
				{
					return result.Data;
				}

				// A failed call or a response with no data gives null rather than the partial
				// instance.
				return null;
            }

            return ItemToEdit ?? new BSiteContactToEdit();
        }

        protected override async Task<object?> SaveCoreAsync()
		{
			int? resultId = null;
			if (this.ItemToEdit != null)
			{
				var result = await _service.SiteContact_EditAsync(this.ItemToEdit);
				if (result != null && this.HandleApiResult(result))
				{
					// resultId stays null when there is no item, the call fails or no id comes
					// back.
					if(result.Data.HasValue) resultId = result.Data.Value;
				}
			}
			return resultId;
		}
	}
}
