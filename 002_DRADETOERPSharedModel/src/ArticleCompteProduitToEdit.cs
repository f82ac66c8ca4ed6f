
/*
 * Adds nothing to its base; ArticleToEdit lists these as ComptesProduit.
 */
namespace DRADETO.ERP.Shared.Model
{
    public class ArticleCompteProduitToEdit : ArticleCompteProduitBase
    {
    }
}
