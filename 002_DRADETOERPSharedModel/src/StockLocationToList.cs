/*
 * Lists a stock location by id, with its name, optional address text and active flag.
 */
using Fenvanex.Framework.Net.Core.Model.Base;

namespace DRADETO.ERP.Shared.Model;

public class StockLocationToList : ObjectWithId
{
      #region Infos

      public string Name { get; set; } = string.Empty;

      public string? AddressText { get; set; }

      public bool IsActive { get; set; }

      #endregion
}
