using System.Collections;

namespace Fenvanex.Framework.Net.UI.WPF.Controls.Providers
{
  /// <summary>
  /// Source de suggestions d'une zone d'autocomplétion : renvoie les éléments correspondant au texte saisi.
  /// </summary>
  public interface IAsyncSuggestionProvider
  {
    Task<IEnumerable?> GetSuggestionsAsync(string filter);
  }

  /// <summary>
  /// Fournisseur de suggestions construit sur une fonction de recherche asynchrone.
  /// </summary>
  public class AsyncSuggestionProvider : IAsyncSuggestionProvider
  {
    private readonly Func<string, Task<IEnumerable?>> _search;

    public AsyncSuggestionProvider(Func<string, Task<IEnumerable?>> search)
    {
      _search = search;
    }

    public Task<IEnumerable?> GetSuggestionsAsync(string filter) => _search(filter);
  }
}
