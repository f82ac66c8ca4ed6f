/*
 * Turns the combo box into an editable search box. Each text change cancels any pending search,
 * waits Delay milliseconds, asks Provider for suggestions, and shows them as the items, opening
 * the drop-down when there is at least one. _cts ties these steps together so that only the latest
 * text change updates the list.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Fenvanex.Framework.Net.UI.WPF.Controls.Providers
{
  /// <summary>
  /// Liste déroulante éditable dont les éléments viennent d'un <see cref="IAsyncSuggestionProvider"/> :
  /// chaque saisie (après un court délai) relance la recherche et ouvre la liste des suggestions.
  /// </summary>
  public class AutoCompleteComboBox : ComboBox
  {
    public static readonly DependencyProperty ProviderProperty = DependencyProperty.Register(
        nameof(Provider), typeof(IAsyncSuggestionProvider), typeof(AutoCompleteComboBox));

    public static readonly DependencyProperty MinimumPrefixLengthProperty = DependencyProperty.Register(
        nameof(MinimumPrefixLength), typeof(int), typeof(AutoCompleteComboBox), new PropertyMetadata(1));

    public static readonly DependencyProperty DelayProperty = DependencyProperty.Register(
        nameof(Delay), typeof(int), typeof(AutoCompleteComboBox), new PropertyMetadata(300));

    public IAsyncSuggestionProvider? Provider
    {
      get => (IAsyncSuggestionProvider?)GetValue(ProviderProperty);
      set => SetValue(ProviderProperty, value);
    }

    public int MinimumPrefixLength
    {
      get => (int)GetValue(MinimumPrefixLengthProperty);
      set => SetValue(MinimumPrefixLengthProperty, value);
    }

    /// <summary>Délai en millisecondes entre la dernière frappe et la recherche.</summary>
    public int Delay
    {
      get => (int)GetValue(DelayProperty);
      set => SetValue(DelayProperty, value);
    }

    /// <summary>
    /// Token source of the pending search. Every text change cancels it, and it is replaced only
    /// when the text passes the checks.
    /// </summary>
    private CancellationTokenSource? _cts;

    public AutoCompleteComboBox()
    {
      IsEditable = true;
      // Built-in text search is turned off so that typing does not select existing items by
      // prefix.
      IsTextSearchEnabled = false;
      StaysOpenOnEdit = true;
      // TextChanged of the inner editable TextBox bubbles up to the combo box, so AddHandler
      // catches it without reaching into the template.
      AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnTextChanged));
    }

    private async void OnTextChanged(object sender, TextChangedEventArgs e)
    {
      _cts?.Cancel();
      var text = Text ?? string.Empty;
      // Le texte d'un élément choisi ne relance pas de recherche.
      if (Provider == null || text.Length < MinimumPrefixLength
          || (SelectedItem != null && text == GetItemText(SelectedItem)))
        return;

      // Cancelling during the delay throws TaskCanceledException, which is caught below.
      // Cancelling during the provider call is checked only after it returns, because the provider
      // gets no token.
      var cts = _cts = new CancellationTokenSource();
      try
      {
        await Task.Delay(Delay, cts.Token);
        IEnumerable? items = await Provider.GetSuggestionsAsync(text);
        if (cts.IsCancellationRequested) return;
        ItemsSource = items;
        // MoveNext on a fresh enumerator tells whether at least one suggestion exists, so a null
        // or empty result keeps the list closed.
        IsDropDownOpen = items?.GetEnumerator().MoveNext() == true;
      }
      catch (TaskCanceledException)
      {
      }
    }

    /// <summary>
    /// DisplayMemberPath is read by reflection as a single property name, and a name that is not
    /// found gives an empty string.
    /// </summary>
    private string GetItemText(object item)
    {
      if (string.IsNullOrEmpty(DisplayMemberPath)) return item?.ToString() ?? string.Empty;
      return item?.GetType().GetProperty(DisplayMemberPath)?.GetValue(item)?.ToString() ?? string.Empty;
    }
  }
}
