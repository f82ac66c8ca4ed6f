/*
 * Editable deal with observable caption, date, cost and sales fields, plus a list of actors.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared.Model;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

public partial class BDealToEdit : BObjectWithId
{

    [ObservableProperty]
    String caption;
    [ObservableProperty]
    DateTime? dealDate;

    /// <summary>
    /// CompanyId and EbpId are plain auto-properties, so changing them raises no change
    /// notification.
    /// </summary>
    public int CompanyId { get; set; }

    public String? EbpId { get; set; }

    [ObservableProperty]
    decimal? predictedCosts;

    [ObservableProperty]
    decimal? predictedSales;

#nullable enable
    /// <summary>
    /// Starts as an empty list rather than null; replacing the list notifies, but adding items to
    /// it does not.
    /// </summary>
    [ObservableProperty]
    List<DealActorToList> actors = [];
#nullable restore
        
}
