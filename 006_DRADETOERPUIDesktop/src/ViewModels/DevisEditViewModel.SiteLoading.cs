/*
 * Before the quote's data loads, fetches the site linked to it by id, formats the site's address
 * into the quote's header text, and then loads the selected client and refreshes its name, keeping
 * the busy flag raised until the work ends or fails.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class DevisEditViewModel : ERPFormViewModelBase<BDevisToEdit>
    {
        /// <summary>Charge les infos de l'adresse du site</summary>
        public override async Task BeforeLoadDataAsync()
        {
            // With no item or no site id, nothing is loaded and the busy flag is left alone.
            if (ItemToEdit?.SiteId != null)
            {
                IsBusy = true;

                try
                {
                    // Charge les infos du site, et éventuellement l'adresse
                    ApiResult<BSiteToEdit> siteResult = await _service.Site_GetForEditAsync(ItemToEdit.SiteId.Value);
                    // A failed or empty result leaves the header and the client as they were,
                    // without raising an error.
                    if (siteResult?.IsSuccess == true && siteResult.Data != null)
                    {
                        BSiteToEdit site = siteResult.Data;

                        // Initialise le SiteEntete
                        if (site.Adresse != null)
                        {
                            // Built through the app's service container with an empty address
                            // list, only to use its formatting.
                            AdresseSelectViewModel adressVM = ActivatorUtilities.CreateInstance<AdresseSelectViewModel>(App.CurrentApp.Services, new List<BAdresseToEdit>());
                            ItemToEdit.SiteEntete = adressVM.GetFormattedAdresse(site.Adresse);
                        }

                        // Mettre à jour le nom du client sélectionné après le chargement
                        await LoadSelectedClientAsync(ItemToEdit);
                        // Runs only after the client load has been awaited.
                        UpdateSelectedClientName();
                    }
                }
                finally
                {
                    // Clears the busy flag even when a call throws, while the exception still
                    // propagates.
                    IsBusy = false;
                }
            }
        }
    }
}
