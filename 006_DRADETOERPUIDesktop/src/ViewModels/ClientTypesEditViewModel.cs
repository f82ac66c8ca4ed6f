/*
 * Edits the whole list of client types in memory and sends it back in one ClientTypes_EditAll call
 * on Save, then sets Result to true and closes. The list is loaded in InitializeAsync. Add appends
 * a placeholder type. DeleteSelection removes an unused type or deactivates a used one.
 * DisplayedClientTypes hides inactive types unless ShowInactif is set, and it is re-notified by
 * hand after each in-place change, because changes to the collection's contents raise no property
 * change of their own.
 */
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class ClientTypesEditViewModel : ERPViewModelBase, IDialogResultable<object>
    {
        #region Private/Protected Properties

        private IERPService _service;

        #endregion

        #region Properties
        /// <summary>
        /// Replacing the collection notifies DisplayedClientTypes; adding or removing items does
        /// not, so those commands raise the notification themselves.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DisplayedClientTypes))]
        private ObservableCollection<BClientTypeToEdit>? clientTypes;

        [ObservableProperty]
        private BClientTypeToEdit? selectedClientType;

        [ObservableProperty]
        private bool showInactif;

        public override string IconKey => "AccountEditOutline";


        public object? Result { get; set; }

        /// <summary>
        /// Must be assigned by the host before Save or Cancel run, since it starts as null.
        /// </summary>
        public Action CloseAction { get; set; } = null!;

        /// <summary>
        /// With ShowInactif off, each read builds a new collection of the active items only,
        /// sharing the same item objects; with it on, the underlying ClientTypes collection itself
        /// is returned.
        /// </summary>
        public ObservableCollection<BClientTypeToEdit>? DisplayedClientTypes
        {
            get
            {
                if (ClientTypes != null)
                {
                    if (!ShowInactif) return new ObservableCollection<BClientTypeToEdit>(ClientTypes.Where(o => o.IsActive == true));
                    else return ClientTypes;
                }
                return null;
            }
        }

        #endregion

        #region Commands

        [RelayCommand]
        private async Task Save()
        {
            if (ClientTypes != null)
            {
                // The full list is sent, including inactive and newly added types, not just the
                // displayed ones.
                await _service.ClientTypes_EditAll(ClientTypes.ToList());
            }
            Result = true;
            CloseAction();
        }

        [RelayCommand]
        private void Cancel()
        {
            CloseAction();
        }

        [RelayCommand]
        private void Add()
        {
            if (ClientTypes != null)
            {
                // Marked active so the new type appears in the filtered view and can be selected
                // right away.
                BClientTypeToEdit newItem = new BClientTypeToEdit()
                {
                    TypeNom = "<Nouveau type>",
                    TypeImpression = "<Nouveau type>",
                    IsActive = true
                };
                ClientTypes.Add(newItem);
                SelectedClientType = newItem;
                OnPropertyChanged(nameof(DisplayedClientTypes));
            }
        }

        [RelayCommand]
        private void DeleteSelection()
        {
            if (ClientTypes != null && SelectedClientType != null)
            {
                // Only a type with NbUsage of exactly 0 is dropped from the list. Any other value,
                // including null, only deactivates it. For example, NbUsage 3 sets IsActive to
                // false, and the type then disappears from view unless ShowInactif is on.
                if ((SelectedClientType?.NbUsage ?? null) == 0)
                {
                    ClientTypes.Remove(SelectedClientType);
                }
                else
                {
                    SelectedClientType.IsActive = false;
                }
                OnPropertyChanged(nameof(DisplayedClientTypes));
            }
        }

        #endregion

        #region Constructors
        public ClientTypesEditViewModel(IAppLogger appLogger, ERPAccountStore accountStore, IDesktopUIService uiService, IERPService service) : base(appLogger, uiService)
        {
            _service = service;
        }

        #endregion

        #region Methods

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await LoadClientTypesAsync();
        }

        protected async Task LoadClientTypesAsync()
        {
            // If the service returns null, any list already loaded is kept; otherwise an empty
            // collection is created, so Add still works.
            var temp = await _service.ClientTypes_GetAllForEdit();
            if (temp != null)
            {
                ClientTypes = new ObservableCollection<BClientTypeToEdit>(temp);
            }
            if (ClientTypes == null)
            {
                ClientTypes = new ObservableCollection<BClientTypeToEdit>();
            }
        }

        /// <summary>
        /// Toggling the flag rebuilds the filtered view.
        /// </summary>
        partial void OnShowInactifChanged(bool value)
        {
            OnPropertyChanged(nameof(DisplayedClientTypes));
        }

        #endregion

    }
}
