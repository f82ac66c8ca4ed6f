/*
 * Adds no members; it reuses ArticleCompteProduitBase as its own type, which
 * ArticleToList.ComptesProduit holds.
 */
namespace DRADETO.ERP.Shared.Model;

public class ArticleCompteProduitToList : ArticleCompteProduitBase
{
}
