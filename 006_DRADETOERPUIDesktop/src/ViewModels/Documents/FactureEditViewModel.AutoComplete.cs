/*
 * Three async lookups feed the invoice editor's autocomplete lists. Each sends the typed filter
 * and the edited item's company id to a search service. Each returns the found items, or an empty
 * sequence when the response, its data or its items are null. Company id 0 is sent when no item is
 * being edited.
 */
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents;

internal partial class FactureEditViewModel : ERPFormViewModelBase<BFactureToEdit>
{
    private async Task<IEnumerable> AutoCompleteClientAsync(string filter)
    {
        // The client search sets the page size to int.MaxValue so that every match comes back in
        // one page. The site and article searches set no page size.
        var response = await _service.Clients_SearchAsync(new ClientSearchRequest { CompanyId = ItemToEdit?.CompanyId ?? 0 ,PageSize=int.MaxValue, SearchTerm = filter });
        return response?.Data?.Items ?? new List<ClientToList>();
    }

    private async Task<IEnumerable> AutoCompleteSiteAsync(string filter)
    {
        var response = await _service.Sites_SearchAsync(new SiteSearchRequest { CompanyId = ItemToEdit?.CompanyId ?? 0, SearchTerm = filter });
        var items = response?.Data?.Items;
        return items ?? Enumerable.Empty<SiteToList>();
    }

    private async Task<IEnumerable> AutoCompleteArticlesAsync(string filter)
    {
        var response = await _service.Article_SearchAsync(new ArticleSearchRequest { CompanyId = ItemToEdit?.CompanyId ?? 0, SearchTerm = filter });
        var items = response?.Data?.Items;
        return items ?? Enumerable.Empty<ArticleToList>();
    }
}
