/*
 * A single test of the paging helper on an in-memory list of users.
 */
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Xunit;

namespace Tests.Core;

public class SearchPagingTests
{
    // Recherches du serveur : tri demandé, puis la page voulue ; le total compte toutes les lignes.
    [Fact]
    public void FillFromQuery_TrieEtRendLaPageDemandee()
    {
        var users = "ACEBD".Select((c, i) => new AppUserToList { Id = i + 1, LastName = c.ToString() });
        var response = new UserSearchResponse();

        // The names A, C, E, B, D sorted descending give E, D, C, B, A. With a page size of 2,
        // page 2 skips E and D and holds C and B, while the total stays 5.
        response.FillFromQuery(new UserSearchRequest { SortMember = "LastName", IsAscending = false, PageNumber = 2, PageSize = 2 }, users);

        Assert.Equal(["C", "B"], response.Items.Select(u => u.LastName));
        Assert.Equal((5, 2, 2), (response.TotalItemsCount, response.PageNumber, response.PageSize));
    }
}
