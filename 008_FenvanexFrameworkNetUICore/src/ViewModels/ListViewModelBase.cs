using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Fenvanex.Framework.Net.UI.Core.ViewModels
{
    /// <summary>
    /// Classe de base abstraite pour les ViewModels de liste avec recherche et pagination cohérente.
    /// </summary>
    public abstract partial class ListViewModelBase<TEntity> : ViewModelBase, ISortableViewModel, IPaginableViewModel, IDirectoryControlViewModel where TEntity : class
    {
        private CancellationTokenSource? _searchCts;
        private const int SearchDelayMilliseconds = 500;
        protected bool _isInitializing;
        private DirectoryEntryItem? _directoryItemBeforeSearch;

        [ObservableProperty] private string? _searchTerm;
        [ObservableProperty] private string? _excludeTerm;
        [ObservableProperty] private int _pageNumber;
        [ObservableProperty] private int _pageTotal;
        [ObservableProperty] private int _pageSize;
        [ObservableProperty] protected ListSortDirection _sortDirection;
        [ObservableProperty] private List<DirectoryEntryItem>? _directoryItems;
        [ObservableProperty] private DirectoryEntryItem? _selectedDirectoryItem;
        [ObservableProperty] private int _totalItemsCount;

        protected abstract Task<BaseSearchResponse<TEntity>> SearchCoreAsync(CancellationToken token);

        [ObservableProperty] private string _summaryDisplay = "Aucun résultat";
        [ObservableProperty] protected string _sortMemberPath = string.Empty;

        public ObservableCollection<SortMemberValue> SortMembers { get; } = new ObservableCollection<SortMemberValue>();

        public ObservableCollection<TEntity> CurrentItems { get; } = new ObservableCollection<TEntity>();

        public ObservableCollection<TEntity> SelectedItems { get; } = new ObservableCollection<TEntity>();

        protected ListViewModelBase(IAppLogger appLogger, IUIService uiService): base(appLogger, uiService)
        {
            // On souscrit aux événements du multi-select natif de WPF pour synchroniser la propriété SelectedItem métier
            SelectedItems.CollectionChanged += (s, e) =>
            {
                // SelectedItem is computed from SelectedItems, so its change has to be raised by
                // hand.
                OnPropertyChanged(nameof(SelectedItem));
                OnSelectionChanged();
            };
            // These setters raise the change handlers below (PageSize changing from 0 does), so
            // building the instance already schedules a debounced search. Overrides run before the
            // derived constructor body.
            InitSort();
            InitPaging();
            InitDirectoryItems();
        }

        #region DEBOUNCEMENT ET GÉNÉRATION DE LA REQUÊTE MÉTIER

        /// <summary>
        /// Each call cancels the pending delay of the previous call, so a burst of triggers within
        /// 500 ms runs only one search. This method is async void, so every exception must be
        /// caught here.
        /// </summary>
        protected async void TriggerDebouncedSearch()
        {
            // Cancelling here only stops a pending delay. A search that is already running uses
            // the command's own token and is cancelled once the delay has elapsed.
            _searchCts?.Cancel();
            _searchCts = new CancellationTokenSource();
            var token = _searchCts.Token;

            try
            {
                await Task.Delay(SearchDelayMilliseconds, _searchCts.Token);
                // By default the async command reports CanExecute false while a search is running,
                // so a running search is cancelled and awaited before the new one starts.
                while (SearchCommand.IsRunning)
                {
                    SearchCommand.Cancel();
                    try
                    {
                        if (SearchCommand.ExecutionTask != null) await SearchCommand.ExecutionTask;
                    }
                    catch (Exception) { }
                    token.ThrowIfCancellationRequested();
                }
                if (SearchCommand.CanExecute(null))
                {
                    await SearchCommand.ExecuteAsync(null);
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                Log.Error(ex, "Erreur lors de la recherche dégroupée");
            }
        }

        #endregion

        #region PAGINATION

        public virtual IReadOnlyList<Tuple<int, string>> AvailablePageSizes
        {
            get
            {
                return new[]
                {
                    new Tuple<int, string>(20, "20"),
                    new Tuple<int, string>(50, "50"),
                    new Tuple<int, string>(100, "100"),
                    new Tuple<int, string>(int.MaxValue, "(Tous)")
                };
            }
        }

        protected virtual void InitPaging(int? defaultPageSize = null)
        {
            // Only a size listed in AvailablePageSizes is accepted. Any other value falls back to
            // 50.
            if (defaultPageSize.HasValue && AvailablePageSizes.Any(x => x.Item1 == defaultPageSize.Value))
            {
                PageSize = defaultPageSize.Value;
            }
            else
            {
                PageSize = 50;
            }
            PageNumber = 1;
        }

        protected internal virtual void UpdatePaginatedResult(int totalItemsCount, int? suggestedPageIndex = null)
        {
            if (PageSize <= 0)
            {
                PageTotal = 1;
            }
            else
            {
                // Example: 101 items at 50 per page gives 3 pages.
                PageTotal = (int)Math.Ceiling((double)totalItemsCount / PageSize);
                // An empty result still counts as one page, which keeps PageNumber at 1 or more.
                if (PageTotal == 0)
                {
                    PageTotal = 1;
                }
            }

            int targetPageNumber = PageNumber;

            // A suggested page replaces the current one only when it does not exceed PageTotal.
            if (suggestedPageIndex.HasValue && suggestedPageIndex.Value <= PageTotal)
            {
                targetPageNumber = suggestedPageIndex.Value;
            }

            if (targetPageNumber > PageTotal)
            {
                targetPageNumber = PageTotal;
            }

            if (PageNumber != targetPageNumber)
            {
                // The flag stops OnPageNumberChanged from triggering too, and a single reload is
                // requested explicitly. The summary is left alone because the shown items belong
                // to the old page.
                _isInitializing = true;
                PageNumber = targetPageNumber;
                _isInitializing = false;
                TriggerDebouncedSearch();
            }
            else
            {
                int currentItemsCount = CurrentItems.Count;
                // Example: page 3, size 50, 20 items gives "101 à 120".
                int firstIndex = (PageNumber - 1) * PageSize + (currentItemsCount > 0 ? 1 : 0);
                int firstIndexByPageSize = firstIndex > 0 ? firstIndex - 1 : 0;
                int lastIndex = firstIndexByPageSize + currentItemsCount;
                SummaryDisplay = currentItemsCount > 0 ? $"Affichage {firstIndex} à {lastIndex} sur {totalItemsCount} élément(s)" : "Aucun résultat";
                RefreshCommandsState();
            }
        }

        #endregion

        /// <summary>
        /// Both setters trigger a search, and the debounce merges them into one.
        /// </summary>
        public virtual void ApplySort(string propertyName, ListSortDirection direction)
        {
            SortMemberPath = propertyName;
            SortDirection = direction;
        }

        protected virtual void InitSort(string? defaultSortPath = null, ListSortDirection defaultDirection = ListSortDirection.Ascending)
        {
            SortDirection = defaultDirection;
            if (!string.IsNullOrWhiteSpace(defaultSortPath))
            {
                SortMemberPath = defaultSortPath;
                return;
            }

            if (SortMembers.Any())
            {
                SortMemberPath = SortMembers[0].SortMemberPath;
            }
        }

        #region FILTRES DE RÉPERTOIRE (A-Z)

        protected virtual void InitDirectoryItems()
        {
            // ToList gives this instance its own list. The list needs at least two entries,
            // because index 1 is read below.
            DirectoryItems = DirectoryEntryItem.DefaultAlphabeticalList.ToList();

            // Index 0 is the entry forced while a search term is active, and index 1 is the
            // default without one.
            int defaultIndex = string.IsNullOrEmpty(SearchTerm) ? 1 : 0;
            SelectedDirectoryItem = DirectoryItems.ElementAt(defaultIndex);
        }

        #endregion

        #region GESTION DE LA SÉLECTION MULTIPLE

        /// <summary>
        /// Affiche un résumé de la sélection actuelle (ex: "2 éléments sélectionnés").
        /// </summary>
        public string SelectedItemsSummary
        {
            get
            {
                int count = SelectedItems?.Count ?? 0;
                string counter = count > 1 ? "s" : string.Empty;
                // Gives "Aucun élément sélectionné" for 0, no plural for 1, and "2 éléments
                // sélectionnés" for 2.
                return $"{(count == 0 ? "Aucun" : count.ToString())} élément{counter} sélectionné{counter}";
            }
        }

        /// <summary>
        /// Accesseur de compatibilité : Retourne l'élément si et seulement si un seul est coché, sinon null.
        /// </summary>
        public TEntity? SelectedItem
        {
            get
            {
                if (SelectedItems.Count == 1)
                {
                    return SelectedItems[0];
                }
                return null;
            }
        }

        /// <summary>
        /// Méthode appelée lors du changement de sélection natif de la grille.
        /// </summary>
        public virtual void OnSelectionChanged()
        {
            RefreshCommandsState(); // 🎯 Crucial : Rafraîchit l'état des boutons (ex: Voir, Modifier)
            OnPropertyChanged(nameof(SelectedItemsSummary));
        }

        #endregion


        /// <summary>
        /// Accesseur dynamique au dernier élément sélectionné de la grille de l'UI.
        /// </summary>
        public TEntity? LastSelectedItem { get; set; }


        #region RECHERCHE ET CHARGEMENT DES DONNÉES

        [RelayCommand(IncludeCancelCommand = true)]
        protected virtual async Task SearchAsync(CancellationToken token)
        {
            try
            {
                IsBusy = true;
                // The query runs before CurrentItems is cleared, so a cancelled or failed search
                // leaves the previous page on screen.
                BaseSearchResponse<TEntity>? response = await SearchCoreAsync(token);

                // 1. L'ÉLÉMENT COCHÉ AVANT ÉCRASEMENT DE LA COLLECTION
                LastSelectedItem = SelectedItem;
                CurrentItems.Clear();

                if (response?.Items != null)
                {
                    foreach (TEntity item in response.Items)
                    {
                        CurrentItems.Add(item);
                    }
                }

                TotalItemsCount = response?.TotalItemsCount ?? 0;

                // La mise à jour de la pagination déclenchera la recherche debouncée si la page change par ex
                UpdatePaginatedResult(TotalItemsCount, response?.PageNumberSuggested);

                // TOUJOURS se baser sur la mémoire globale de l'éditeur pour savoir si on avait une sélection à récupérer
                bool recovered = false;
                // Recovery only happens when exactly one item was selected, because SelectedItem
                // is null otherwise.
                if (LastSelectedItem != null)
                {
                    recovered = TryRecoverLastSelectedItem(LastSelectedItem);
                }

                OnSearchCompleted(recovered);
            }
            // Si la tâche est annulée par le Debounce, on ressort tout simplement proprement.
            // Le bloc 'finally' garantit que le verrou IsBusy = false sera levé dans tous les cas.
            catch (OperationCanceledException)
            {
                // Any other exception propagates to the command. IsBusy is reset either way.
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Méthode appelée en fin de recherche pour rafraîchir l'affichage de manière optimisée.
        /// </summary>
        protected virtual void OnSearchCompleted(bool selectionRecovered) { }

        /// <summary>
        /// Tente de retrouver et de réinjecter l'élément précédemment coché via la propriété publique dans la collection multiple.
        /// </summary>
        protected virtual bool TryRecoverLastSelectedItem(TEntity lastSelected)
        {
            // Matching uses TEntity.Equals. Without an override this is reference equality, so
            // reloaded instances match only if Equals is overridden.
            TEntity? itemToReselect = CurrentItems.FirstOrDefault(x => x.Equals(lastSelected));

            if (itemToReselect != null)
            {
                // On nettoie la collection de sélection métier avant de réinjecter
                SelectedItems.Clear();
                SelectedItems.Add(itemToReselect);
                return true;
            }

            return false;
        }

        protected TRequest BuildBaseRequest<TRequest>() where TRequest : BaseSearchRequest, new()
        {
            return new TRequest
            {
                SearchTerm = SearchTerm,
                SortMember = SortMemberPath,
                IsAscending = SortDirection == ListSortDirection.Ascending,
                PageNumber = PageNumber,
                PageSize = PageSize,
                AlphaGroup = SelectedDirectoryItem?.Letters
            };
        }

        #endregion

        #region OBSERVATEURS (CASCADE DE DECLENCHEMENTS ET PROTECTIONS)

        partial void OnSearchTermChanged(string? value)
        {
            if (_isInitializing) return;

            // Synchronise le curseur du répertoire sur le premier item du tableau
            if (DirectoryItems != null && DirectoryItems.Count > 0)
            {
                // While a term is typed, the first entry is forced and the previous one is
                // remembered. Clearing the term restores it.
                DirectoryEntryItem firstItem = DirectoryItems[0];

                if (!string.IsNullOrWhiteSpace(value))
                {
                    // The entry is saved only when leaving a different one, so further typing does
                    // not overwrite it with the first entry.
                    if (SelectedDirectoryItem != firstItem)
                    {
                        _directoryItemBeforeSearch = SelectedDirectoryItem;
                        // This raises OnSelectedDirectoryItemChanged, which resets the page and
                        // triggers again. The debounce merges these calls.
                        SelectedDirectoryItem = firstItem;
                    }
                }

                else if (_directoryItemBeforeSearch != null)
                {
                    SelectedDirectoryItem = _directoryItemBeforeSearch;
                    _directoryItemBeforeSearch = null;
                }
            }

            TriggerDebouncedSearch();
        }

        partial void OnPageNumberChanged(int value)
        {
            if (_isInitializing) return;
            TriggerDebouncedSearch();
        }

        partial void OnPageSizeChanged(int value)
        {
            // Any size change restarts at page 1. The search triggers from both handlers merge
            // into one.
            PageNumber = 1;
            TriggerDebouncedSearch();
        }

        partial void OnSortMemberPathChanged(string value)
        {
            if (_isInitializing) return;
            TriggerDebouncedSearch();
        }

        partial void OnSortDirectionChanged(ListSortDirection value)
        {
            if (_isInitializing) return;
            TriggerDebouncedSearch();
        }

        partial void OnSelectedDirectoryItemChanged(DirectoryEntryItem? value)
        {
            // A different letter group changes the result set, so paging restarts at 1.
            PageNumber = 1;
            TriggerDebouncedSearch();
        }

        #endregion

    }
}
