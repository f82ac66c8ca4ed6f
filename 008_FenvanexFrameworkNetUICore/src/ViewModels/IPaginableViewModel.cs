/*
 * Holds paging state: the current page, the page count, the page size, and the selectable sizes as
 * int/string pairs.
 */
using System;
using System.Collections.Generic;

namespace Fenvanex.Framework.Net.UI.Core.ViewModels;

public interface IPaginableViewModel
{
    public int PageNumber { get; set; }
    public int PageTotal { get; set; }
    public int PageSize { get; set; }
    IReadOnlyList<Tuple<int, string>> AvailablePageSizes { get; }
}
