/*
 * Carries one stock movement for a list view: its type and status, source and destination
 * locations as id plus name, dates, reference, creator name and a text summary of articles.
 */
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.Shared.Model;

public class StockMovementToList
{
      public int Id { get; set; }
      public StockMovementType MovementType { get; set; }
      public StockMovementStatus Status { get; set; }

      public int? SourceLocationId { get; set; }
      public string? SourceLocationName { get; set; }

      public int? DestinationLocationId { get; set; }
      public string? DestinationLocationName { get; set; }

      public DateTime? MovementDate { get; set; }
      public string? Reference { get; set; }
      /// <summary>
      /// ReferenceDate is always present, unlike MovementDate, which may be null.
      /// </summary>
      public DateTime ReferenceDate { get; set; }

      public string? CreatedByUserName { get; set; }

      // ex: "2 × Article A, 5 × Article B"
      public string? ArticlesSummary { get; set; }

     
}
