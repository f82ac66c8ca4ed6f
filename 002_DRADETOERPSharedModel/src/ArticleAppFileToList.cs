/*
 * Extends the ERPAppFileToList row with a nullable article identifier.
 */
namespace DRADETO.ERP.Shared.Model;

public class ArticleAppFileToList : ERPAppFileToList
{
    public Int32? ArticleId { get; set; }
}
