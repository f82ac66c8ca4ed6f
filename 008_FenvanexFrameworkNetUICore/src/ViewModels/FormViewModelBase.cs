/*
 * Base for edit-form view models over one entity: it holds the item being edited, runs load and
 * save through abstract core methods that subclasses supply, and exposes Cancel, Save and
 * SaveAndStay commands. Setting ItemToEdit moves a change subscription onto the new item, so that
 * edits to the entity and changes of IsBusy re-evaluate whether the commands can run. A save
 * stores its outcome in Result and copies an int result into the entity's Id. It then either
 * closes through CloseAction or, when StayOnSuccess is set, reloads the entity.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.ComponentModel;

namespace Fenvanex.Framework.Net.UI.Core.ViewModels
{
    public abstract partial class FormViewModelBase<TEntity> : ViewModelBase
        where TEntity : BObjectWithId, new()
    {

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Title))]
        [NotifyPropertyChangedFor(nameof(Subtitle))]
        private TEntity? itemToEdit;

        [ObservableProperty]
        private bool stayOnSuccess;

        protected FormViewModelBase(IAppLogger logger, IUIService uiService, TEntity? instance = null) : base(logger, uiService)
        {
            CloseAction = () => { };
            ItemToEdit = instance;
        }

        /// <summary>
        /// With an item, the key is the runtime type name plus the Id, e.g.
        /// "OrderFormViewModel_12", or "_0" as the suffix while Id is null; without an item it
        /// falls back to MessageToken, then to the base key.
        /// </summary>
        public override string ViewModelKey
            => ItemToEdit == null
                ? MessageToken ?? base.ViewModelKey
                : $"{GetType().Name}_{ItemToEdit.Id ?? 0}";

        /// <summary>
        /// The lifted comparison yields false while the item or its Id is null, and also when the
        /// Id is zero or negative.
        /// </summary>
        public bool CanEditLinkedItems => ItemToEdit?.Id > 0;

        public override string Title => "Formulaire " + typeof(TEntity).Name;

        public Action CloseAction { get; set; }

        protected override async Task InitializeAsync() => await base.InitializeAsync();

        /// <summary>
        /// Moves the PropertyChanged handler from the old item to the new one, so only the current
        /// item triggers command refreshes and the replaced item is no longer listened to.
        /// </summary>
        partial void OnItemToEditChanging(TEntity? oldValue, TEntity? newValue)
        {
            if (oldValue is INotifyPropertyChanged oldItem)
                oldItem.PropertyChanged -= ItemToEdit_PropertyChanged;
            if (newValue is INotifyPropertyChanged newItem)
                newItem.PropertyChanged += ItemToEdit_PropertyChanged;
        }

        partial void OnItemToEditChanged(TEntity? value)
        {
            OnPropertyChanged(nameof(CanEditLinkedItems));
            OnItemToEditChanged();
        }

        private void ItemToEdit_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            OnItemToEditPropertyChanged(e);
            OnPropertyChanged(nameof(CanEditLinkedItems));
        }

        protected virtual void OnItemToEditPropertyChanged(PropertyChangedEventArgs e)
        {
            RefreshCommandsState();
            OnPropertyChanged(nameof(CanEditLinkedItems));
        }

        /// <summary>
        /// Reacting to IsBusy here is what disables Cancel, Save and SaveAndStay during a load or
        /// save, because their can-execute checks read IsBusy.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(IsBusy))
                RefreshCommandsState();
        }

        protected virtual void OnItemToEditChanged()
        {
            OnPropertyChanged(nameof(Title));
            RefreshCommandsState();
        }

        protected override void RefreshCommandsState()
        {
            CancelCommand.NotifyCanExecuteChanged();
            SaveCommand.NotifyCanExecuteChanged();
            SaveAndStayCommand.NotifyCanExecuteChanged();
        }

        protected virtual bool CanCancel() => !IsBusy;

        [RelayCommand(CanExecute = nameof(CanCancel))]
        protected virtual void Cancel()
        {
            Result = null;
            CloseAction?.Invoke();
        }

        [RelayCommand(CanExecute = nameof(CanSave))]
        protected virtual async Task SaveAndStayAsync()
        {
            // StayOnSuccess is forced to true only for this call and restored afterwards;
            // SaveAsync catches its own exceptions, so the restore also runs after a failed save.
            bool previousValue = StayOnSuccess;
            StayOnSuccess = true;
            await SaveAsync();
            StayOnSuccess = previousValue;
        }

        protected virtual bool CanSave() => !IsBusy;

        [RelayCommand(CanExecute = nameof(CanSave))]
        protected virtual async Task SaveAsync()
        {
            IsBusy = true;
            Status = "Enregistrement en cours...";
            try
            {
                var result = await SaveCoreAsync();
                Result = result;

                // A null result leaves the form open and reloads nothing.
                if (Result != null)
                {
                    if (ItemToEdit != null && Result is int newId)
                    {
                        ItemToEdit.Id = newId;
                    }

                    if (!StayOnSuccess)
                    {
                        CloseAction?.Invoke();
                    }
                    else
                    {
                        // The reload runs inside this save, so its own finally clears IsBusy and
                        // Status before this method's finally does.
                        await LoadEntityAsync();
                        OnPropertyChanged(nameof(CanEditLinkedItems));
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, and Result ends as null, the same
                // value a cancel leaves.
                Log.Error(ex, null);
                Result = null;
            }
            finally
            {
                IsBusy = false;
                Status = null;
            }
        }

        protected abstract Task<object?> SaveCoreAsync();

        [RelayCommand]
        protected virtual async Task LoadEntityAsync()
        {
            IsBusy = true;
            Status = "Chargement de l'entité en cours...";
            try
            {
                // If loading throws, the assignment never happens and ItemToEdit keeps its
                // previous value.
                ItemToEdit = await LoadEntityCoreAsync();
            }
            catch (Exception ex)
            {
                Log.Error(ex, null);
            }
            finally
            {
                IsBusy = false;
                Status = null;
            }
        }

        protected abstract Task<TEntity> LoadEntityCoreAsync();

        public object? Result { get; set; }
    }
}
