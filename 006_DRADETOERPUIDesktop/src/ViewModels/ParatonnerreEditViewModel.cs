/*
 * Backs the edit form for one paratonnerre record. The form also edits the record's two ordered
 * lists of descentes, ParatonnerreDescentes and ParatonnerreDescentes_APrevoir, and hosts a files
 * panel. The constructor stores the duplicate flag, copies the edit permission into the files
 * panel and subscribes to each list's selection collection. InitializeAsync runs the base setup
 * and then loads the record, and the load core points the files panel at it and fetches it. Each
 * list has a selection collection and commands to move, add, duplicate and remove entries, which
 * are enabled by the Sites_Edit permission and, except add, by a single selected entry.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model.Enums;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    partial class ParatonnerreEditViewModel : ERPFormViewModelBase<BParatonnerreToEdit>
    {
        /// <summary>
        /// Set once in the constructor; when true, the loaded record's Id is reset to default and
        /// the files panel gets no link id.
        /// </summary>
        bool _duplicate = false;

        #region Properties

        /// <summary>
        /// Chosen by the same test as Subtitle: no item, or an item whose Id is null, counts as a
        /// new record; any Id gives the editing text.
        /// </summary>
        public override string Title
        {
            get
            {
                if (ItemToEdit is null || ItemToEdit.Id is null)
                {
                    return "Nouveau paratonnerre";
                }
                else
                {
                    return "Modification d'un paratonnerre";
                }
            }
        }

        public override string IconKey
        {
            get
            {
                return "Pencil";
            }
        }

        public override string Subtitle
        {
            get
            {
                if (ItemToEdit is null || ItemToEdit.Id is null)
                {
                    return "Renseignez les informations du nouveau paratonnerre";
                }
                else
                {
                    return "Modifiez les informations du paratonnerre";
                }
            }
        }

        /// <summary>
        /// Liste des types de pointes
        /// </summary>
        public List<Tuple<Pointe_PDA_Type, string>> Liste_Pointe_PDA_Type
        {
            // Evaluated on each get by calling the helper, with no value stored in this view
            // model; the other Liste_ properties below work the same way.
            get => Pointe_PDA_Type_GetAll();
        }

        /// <summary>
        /// Liste des marques de pointes
        /// </summary>
        public List<Tuple<Pointe_Marque, string>> Liste_Pointe_Marque
        {
            get => Pointe_Marque_GetAll();
        }

        /// <summary>
        /// Liste des types d'alimentation
        /// </summary>
        public List<Tuple<Alimentation, string>> Liste_Alimentation
        {
            get => Alimentation_GetAll();
        }

        /// <summary>
        /// Liste des types de couverture de clocher
        /// </summary>
        public List<Tuple<Couverture_Clocher, string>> Liste_Couverture_Clocher
        {
            get => Couverture_Clocher_GetAll();
        }

        /// <summary>
        /// Liste des types X NEF
        /// </summary>
        public List<Tuple<Nef, string>> Liste_Nef
        {
            get => Nef_GetAll();
        }

        /// <summary>
        /// Liste des types de pointes ionisantes
        /// </summary>
        public List<Tuple<Pointe_Ionisante_Type, string>> Liste_Pointe_Ionisante_Type
        {
            get => Pointe_Ionisante_Type_GetAll();
        }

        /// <summary>
        /// Liste des natures du sol
        /// </summary>
        public List<Tuple<Nature_Sol, string>> Liste_Nature_Sol
        {
            get => Nature_Sol_GetAll();
        }

        /// <summary>
        /// The permission is read once here and copied as plain bools into the files panel, so
        /// those three rights keep the value they had at construction.
        /// </summary>
        public ParatonnerreEditViewModel(IAppLogger appLogger, IDesktopUIService uiService, IERPService service, ERPAccountStore accountStore, FilesViewModel paratonnerreFilesViewModel, BParatonnerreToEdit instance, bool duplicate = false) : base(appLogger, uiService, service, accountStore, instance)
        {
            _duplicate = duplicate;
            paratonnerreFilesViewModel.RightsCanAdd = CanUserEditSite;
            paratonnerreFilesViewModel.RightsCanEdit = CanUserEditSite;
            paratonnerreFilesViewModel.RightsCanDelete = CanUserEditSite;

            ParatonnerreFilesVM = paratonnerreFilesViewModel;

            // Selection changes drive command availability; without these handlers the list
            // buttons would keep the enabled state of the previous selection.
            SelectedDescentes.CollectionChanged += OnSelectedDescentesChanged;
            SelectedDescentes_APrevoir.CollectionChanged += OnSelectedDescentes_APrevoirChanged;
        }

        /// <summary>
        /// SelectedDescente is computed from SelectedDescentes, so it is raised here for bindings
        /// to refresh; notifying each command then re-runs its CanExecute method, which reads that
        /// computed value.
        /// </summary>
        protected virtual void OnSelectedDescentesChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(SelectedDescentes));
            OnPropertyChanged(nameof(SelectedDescente));

            DescenteMoveUpCommand.NotifyCanExecuteChanged();
            DescenteMoveDownCommand.NotifyCanExecuteChanged();
            DescenteAddCommand.NotifyCanExecuteChanged();
            DescenteDuplicateCommand.NotifyCanExecuteChanged();
            DescenteRemoveCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Same role as OnSelectedDescentesChanged, for the second list and its five commands.
        /// </summary>
        protected virtual void OnSelectedDescentes_APrevoirChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(SelectedDescentes_APrevoir));
            OnPropertyChanged(nameof(SelectedDescente_APrevoir));

            DescenteAPrevoirMoveUpCommand.NotifyCanExecuteChanged();
            DescenteAPrevoirMoveDownCommand.NotifyCanExecuteChanged();
            DescenteAPrevoirAddCommand.NotifyCanExecuteChanged();
            DescenteAPrevoirDuplicateCommand.NotifyCanExecuteChanged();
            DescenteAPrevoirRemoveCommand.NotifyCanExecuteChanged();
        }

        #endregion

        #region Data Loading

        protected override async Task InitializeAsync()
        {
            // Base setup runs first so it is finished before the record is fetched.
            await base.InitializeAsync();

            await LoadEntityAsync();
        }


        /// <summary>
        /// The files panel is pointed at this record before the fetch, using the Id the view model
        /// was given; a copy has no file link until it is saved.
        /// </summary>
        protected override async Task<BParatonnerreToEdit?> LoadEntityCoreAsync()
        {
            ParatonnerreFilesVM.FileLinkType = FileLinkType.Paratonnerre;
            // For example, editing record 42 links files to 42, while duplicating record 42 gives
            // a null link, so files are not attached to the source record.
            ParatonnerreFilesVM.FileLinkId = _duplicate ? null : ItemToEdit?.Id;

            // A fetch happens only when the item carries an Id; otherwise the instance passed in,
            // or a fresh empty one, is used as is.
            if (ItemToEdit is not null && ItemToEdit.Id.HasValue)
            {
                var result = await _service.Paratonnerre_GetForEditAsync(ItemToEdit.Id.Value);
                // A null result or null Data returns null without calling HandleApiResult; a
                // result that HandleApiResult rejects also ends in null.
                if (result is not null && result.Data is not null)
                {
                    if (HandleApiResult(result))
                    {
                        if (_duplicate)
                        {
                            // The nullable Id becomes null, the same state as a record never
                            // saved, while every other fetched value is kept for the copy.
                            result.Data.Id = default;
                        }

                        return result.Data;
                    }
                }

                return null;
            }

            return ItemToEdit ?? new BParatonnerreToEdit();
        }

        [ObservableProperty]
        private bool? isReadOnly = false;

        /// <summary>
        /// Rights.
        /// </summary>
        private bool CanUserEditSite
        {
            // True only when the account store, its current user and the Sites_Edit permission are
            // all present; every CanExecute method and CanSave depend on it.
            get
            {
                if (_accountStore is not null
                    && _accountStore.CurrentUser is not null
                    && _accountStore.CurrentUser.HasPermission(AccessRights.Sites_Edit))
                {
                    return true;
                }

                return false;
            }
        }

        protected override bool CanSave()
        {
            // The permission is tested first, so the base check is not evaluated for a user
            // without edit rights.
            return CanUserEditSite && base.CanSave();
        }

        /// <summary>
        /// Returns the saved Id boxed as object, or null when there is no item, no result,
        /// HandleApiResult rejects it or Data has no value; for example Data 17 gives 17.
        /// </summary>
        protected override async Task<object?> SaveCoreAsync()
        {
            int? resultId = default;
            if (ItemToEdit is not null)
            {
                var result = await _service.Paratonnerre_EditAsync(ItemToEdit);
                if (result is not null)
                {
                    if (HandleApiResult(result))
                    {
                        if (result.Data.HasValue)
                        {
                            resultId = result.Data.Value;
                        }
                    }
                }
            }

            return resultId;
        }

        #endregion

        #region Descente Collection Editing

        /// <summary>
        /// The descentes list selected items collection
        /// </summary>
        public ObservableCollection<BParatonnerreDescenteToEdit> SelectedDescentes { get; } = new();

        /// <summary>
        /// Only an exact single selection counts: with zero or two selected entries this returns
        /// null, which disables move, duplicate and remove.
        /// </summary>
        public BParatonnerreDescenteToEdit? SelectedDescente
        {
            get
            {
                if (SelectedDescentes == null || SelectedDescentes.Count != 1)
                {
                    return null;
                }

                return SelectedDescentes[0];
            }
        }

        [RelayCommand(CanExecute = nameof(CanDescenteMoveUp))]
        private void DescenteMoveUp()
        {
            // The Contains check guarantees IndexOf finds the item, and the first-item check keeps
            // index - 1 at zero or above.
            if (ItemToEdit is not null
                && ItemToEdit.ParatonnerreDescentes is not null
                && SelectedDescente is not null
                && SelectedDescente is not null
                && ItemToEdit.ParatonnerreDescentes.Contains(SelectedDescente)
                && ItemToEdit.ParatonnerreDescentes.FirstOrDefault() != SelectedDescente)
            {
                // Example: list A, B, C with B selected at index 1; after Remove the list is A, C,
                // and Insert at 0 gives B, A, C. B is then added back to the selection collection.
                var item = SelectedDescente;
                var index = ItemToEdit.ParatonnerreDescentes.IndexOf(item);
                ItemToEdit.ParatonnerreDescentes.Remove(item);
                ItemToEdit.ParatonnerreDescentes.Insert(index - 1, item);
                SelectedDescentes.Add(item);
            }
        }

        /// <summary>
        /// Same conditions as the guard in DescenteMoveUp plus the edit permission, so the button
        /// state and the action agree.
        /// </summary>
        private bool CanDescenteMoveUp()
        {
            if (CanUserEditSite
                && ItemToEdit is not null
                && ItemToEdit.ParatonnerreDescentes is not null
                && SelectedDescente is not null
                && SelectedDescente is not null
                && ItemToEdit.ParatonnerreDescentes.Contains(SelectedDescente)
                && ItemToEdit.ParatonnerreDescentes.FirstOrDefault() != SelectedDescente)
            {
                return true;
            }

            return false;
        }

        [RelayCommand(CanExecute = nameof(CanDescenteMoveDown))]
        private void DescenteMoveDown()
        {
            // Contains is evaluated before Last, so Last only runs on a list holding the selected
            // item and therefore not empty.
            if (ItemToEdit is not null
                && ItemToEdit.ParatonnerreDescentes is not null
                && SelectedDescente is not null
                && SelectedDescente is not null
                && ItemToEdit.ParatonnerreDescentes.Contains(SelectedDescente)
                && ItemToEdit.ParatonnerreDescentes.Last() != SelectedDescente)
            {
                // Example: list A, B, C with A at index 0; after Remove it is B, C, and Insert at
                // 1 gives B, A, C. The first-from-last check keeps index + 1 within the shortened
                // list.
                var item = SelectedDescente;
                var index = ItemToEdit.ParatonnerreDescentes.IndexOf(item);
                ItemToEdit.ParatonnerreDescentes.Remove(item);
                ItemToEdit.ParatonnerreDescentes.Insert(index + 1, item);
                SelectedDescentes.Add(item);
            }
        }

        private bool CanDescenteMoveDown()
        {
            if (CanUserEditSite
                && ItemToEdit is not null
                && ItemToEdit.ParatonnerreDescentes is not null
                && SelectedDescente is not null
                && SelectedDescente is not null
                && ItemToEdit.ParatonnerreDescentes.Contains(SelectedDescente)
                && ItemToEdit.ParatonnerreDescentes.LastOrDefault() != SelectedDescente)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Enabled by permission alone, because adding needs no selection.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanDescenteAdd))]
        private void DescenteAdd()
        {
            if (ItemToEdit is not null)
            {
                // The list is created on first use, so a record loaded without descentes can still
                // receive one.
                if (ItemToEdit.ParatonnerreDescentes is null)
                {
                    ItemToEdit.ParatonnerreDescentes = new ObservableCollection<BParatonnerreDescenteToEdit>();
                }

                var item = new BParatonnerreDescenteToEdit();
                ItemToEdit.ParatonnerreDescentes.Add(item);
                // Clearing and then adding makes the new entry the only selection, so
                // SelectedDescente points at it and the handler refreshes each command.
                SelectedDescentes.Clear();
                SelectedDescentes.Add(item);
            }
        }

        private bool CanDescenteAdd()
        {
            return CanUserEditSite;
        }

        [RelayCommand(CanExecute = nameof(CanDescenteDuplicate))]
        private void DescenteDuplicate()
        {
            if (ItemToEdit is not null
                && ItemToEdit.ParatonnerreDescentes is not null
                && SelectedDescente is not null)
            {
                // The clone gets a default Id so it is not tied to the source entry's Id; it is
                // appended at the end of the list, not next to the source.
                var item = SelectedDescente.Clone();
                item.Id = default;
                ItemToEdit.ParatonnerreDescentes.Add(item);
                SelectedDescentes.Clear();
                SelectedDescentes.Add(item);
            }
        }

        private bool CanDescenteDuplicate()
        {
            if (CanUserEditSite
                && ItemToEdit is not null
                && ItemToEdit.ParatonnerreDescentes is not null
                && SelectedDescente is not null)
            {
                return true;
            }

            return false;
        }

        [RelayCommand(CanExecute = nameof(CanDescenteRemove))]
        private void DescenteRemove()
        {
            if (ItemToEdit is not null
                && ItemToEdit.ParatonnerreDescentes is not null
                && SelectedDescente is not null)
            {
                // Only the record's list is changed here; SelectedDescentes is not touched by this
                // method.
                ItemToEdit.ParatonnerreDescentes.Remove(SelectedDescente);
            }
        }

        private bool CanDescenteRemove()
        {
            if (CanUserEditSite
                && ItemToEdit is not null
                && ItemToEdit.ParatonnerreDescentes is not null
                && SelectedDescente is not null)
            {
                return true;
            }

            return false;
        }

        #endregion Descente Collection Editing

        #region Descente_APrevoir Collection Editing

        /// <summary>
        /// The descentes list selected items collection
        /// </summary>
        public ObservableCollection<BParatonnerreDescenteToEdit> SelectedDescentes_APrevoir { get; } = new();

        /// <summary>
        /// Same single-selection rule as SelectedDescente, applied to the second list.
        /// </summary>
        public BParatonnerreDescenteToEdit? SelectedDescente_APrevoir
        {
            get
            {
                if (SelectedDescentes_APrevoir == null || SelectedDescentes_APrevoir.Count != 1)
                {
                    return null;
                }

                return SelectedDescentes_APrevoir[0];
            }
        }

        [RelayCommand(CanExecute = nameof(CanDescenteAPrevoirMoveUp))]
        private void DescenteAPrevoirMoveUp()
        {
            // Mirrors DescenteMoveUp for the second list: the first-item check keeps the insert
            // index at zero or above.
            if (ItemToEdit is not null
                && ItemToEdit.ParatonnerreDescentes_APrevoir is not null
                && SelectedDescente_APrevoir is not null
                && SelectedDescente_APrevoir is not null
                && ItemToEdit.ParatonnerreDescentes_APrevoir.Contains(SelectedDescente_APrevoir)
                && ItemToEdit.ParatonnerreDescentes_APrevoir.FirstOrDefault() != SelectedDescente_APrevoir)
            {
                var item = SelectedDescente_APrevoir;
                var index = ItemToEdit.ParatonnerreDescentes_APrevoir.IndexOf(item);
                ItemToEdit.ParatonnerreDescentes_APrevoir.Remove(item);
                ItemToEdit.ParatonnerreDescentes_APrevoir.Insert(index - 1, item);
                SelectedDescentes_APrevoir.Add(item);
            }
        }

        private bool CanDescenteAPrevoirMoveUp()
        {
            // This guard also checks that the selection collection itself is not null, a check the
            // other guards here do not make.
            if (CanUserEditSite
                && ItemToEdit is not null
                && ItemToEdit.ParatonnerreDescentes_APrevoir is not null
                && SelectedDescentes_APrevoir is not null
                && SelectedDescente_APrevoir is not null
                && ItemToEdit.ParatonnerreDescentes_APrevoir.Contains(SelectedDescente_APrevoir)
                && ItemToEdit.ParatonnerreDescentes_APrevoir.FirstOrDefault() != SelectedDescente_APrevoir)
            {
                return true;
            }

            return false;
        }

        [RelayCommand(CanExecute = nameof(CanDescenteAPrevoirMoveDown))]
        private void DescenteAPrevoirMoveDown()
        {
            // Mirrors DescenteMoveDown: Contains runs before Last, and excluding the last item
            // keeps index + 1 within the list after removal.
            if (ItemToEdit is not null
                && ItemToEdit.ParatonnerreDescentes_APrevoir is not null
                && SelectedDescente_APrevoir is not null
                && SelectedDescente_APrevoir is not null
                && ItemToEdit.ParatonnerreDescentes_APrevoir.Contains(SelectedDescente_APrevoir)
                && ItemToEdit.ParatonnerreDescentes_APrevoir.Last() != SelectedDescente_APrevoir)
            {
                var item = SelectedDescente_APrevoir;
                var index = ItemToEdit.ParatonnerreDescentes_APrevoir.IndexOf(item);
                ItemToEdit.ParatonnerreDescentes_APrevoir.Remove(item);
                ItemToEdit.ParatonnerreDescentes_APrevoir.Insert(index + 1, item);
                SelectedDescentes_APrevoir.Add(item);
            }
        }

        private bool CanDescenteAPrevoirMoveDown()
        {
            if (CanUserEditSite
                && ItemToEdit is not null
                && ItemToEdit.ParatonnerreDescentes_APrevoir is not null
                && SelectedDescente_APrevoir is not null
                && SelectedDescente_APrevoir is not null
                && ItemToEdit.ParatonnerreDescentes_APrevoir.Contains(SelectedDescente_APrevoir)
                && ItemToEdit.ParatonnerreDescentes_APrevoir.LastOrDefault() != SelectedDescente_APrevoir)
            {
                return true;
            }

            return false;
        }

        [RelayCommand(CanExecute = nameof(CanDescenteAPrevoirAdd))]
        private void DescenteAPrevoirAdd()
        {
            // As in DescenteAdd, the list is created on first use and the new entry becomes the
            // only selection.
            if (ItemToEdit is not null)
            {
                if (ItemToEdit.ParatonnerreDescentes_APrevoir is null)
                {
                    ItemToEdit.ParatonnerreDescentes_APrevoir = new ObservableCollection<BParatonnerreDescenteToEdit>();
                }

                var item = new BParatonnerreDescenteToEdit();
                ItemToEdit.ParatonnerreDescentes_APrevoir.Add(item);
                SelectedDescentes_APrevoir.Clear();
                SelectedDescentes_APrevoir.Add(item);
            }
        }

        private bool CanDescenteAPrevoirAdd()
        {
            return CanUserEditSite;
        }

        [RelayCommand(CanExecute = nameof(CanDescenteAPrevoirDuplicate))]
        private void DescenteAPrevoirDuplicate()
        {
            if (ItemToEdit is not null
                && ItemToEdit.ParatonnerreDescentes_APrevoir is not null
                && SelectedDescente_APrevoir is not null)
            {
                // The clone's Id is reset to default and it is appended at the end of the second
                // list.
                var item = SelectedDescente_APrevoir.Clone();
                item.Id = default;
                ItemToEdit.ParatonnerreDescentes_APrevoir.Add(item);
                SelectedDescentes_APrevoir.Clear();
                SelectedDescentes_APrevoir.Add(item);
            }
        }

        private bool CanDescenteAPrevoirDuplicate()
        {
            if (CanUserEditSite
                && ItemToEdit is not null
                && ItemToEdit.ParatonnerreDescentes_APrevoir is not null
                && SelectedDescente_APrevoir is not null)
            {
                return true;
            }

            return false;
        }

        [RelayCommand(CanExecute = nameof(CanDescenteAPrevoirRemove))]
        private void DescenteAPrevoirRemove()
        {
            if (ItemToEdit is not null
                && ItemToEdit.ParatonnerreDescentes_APrevoir is not null
                && SelectedDescente_APrevoir is not null)
            {
                // Removes the entry from the record's second list only; the selection collection
                // is left as it is.
                ItemToEdit.ParatonnerreDescentes_APrevoir.Remove(SelectedDescente_APrevoir);
            }
        }

        private bool CanDescenteAPrevoirRemove()
        {
            if (CanUserEditSite
                && ItemToEdit is not null
                && ItemToEdit.ParatonnerreDescentes_APrevoir is not null
                && SelectedDescente_APrevoir is not null)
            {
                return true;
            }

            return false;
        }

        #endregion Descente_APrevoir Collection Editing

        /// <summary>
        /// The generated ParatonnerreFilesVM property is set in the constructor, and
        /// LoadEntityCoreAsync later sets its link type and link id for this record.
        /// </summary>
        [ObservableProperty]
        private FilesViewModel paratonnerreFilesVM;
    }
}
