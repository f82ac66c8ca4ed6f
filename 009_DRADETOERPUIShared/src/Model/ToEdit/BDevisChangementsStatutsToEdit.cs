/*
 * Wraps a replaceable collection of status-change entries and keeps AllItemsValid current: the
 * setter moves event subscriptions from the old collection to the new one, the collection handler
 * subscribes added entries and unsubscribes removed ones, and each collection or entry change
 * raises AllItemsValid. The constructor assigns an empty collection through the setter, so
 * subscriptions are in place from the start.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

public class BDevisChangementsStatutsToEdit : BObjectWithId
{
    #region On Property Changed
    public ObservableCollection<BDevisChangementStatut> Items
    {
        get => _items;
        set
        {
            if (_items != value)
            {
                //UnSub
                if (_items != null)
                {
                    // Detach from the outgoing collection and its entries first, so a dropped
                    // collection no longer raises AllItemsValid on this object.
                    _items.CollectionChanged -= Items_CollectionChanged;
                    foreach (var item in _items)
                        item.PropertyChanged -= Items_PropertyChanged;
                }

                SetProperty(ref _items, value);

                //Sub
                if (_items != null)
                {
                    _items.CollectionChanged += Items_CollectionChanged;
                    foreach (var item in _items)
                        item.PropertyChanged += Items_PropertyChanged;
                }

                OnPropertyChanged(nameof(AllItemsValid));
            }
        }
    }
    ObservableCollection<BDevisChangementStatut> _items;

    void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Only Add and Remove change entry subscriptions; every action still raises AllItemsValid
        // below.
        if (e.Action == NotifyCollectionChangedAction.Remove)
        {
            if (e.OldItems != null)
                foreach (BDevisChangementStatut item in e.OldItems)
                    item.PropertyChanged -= Items_PropertyChanged;
        }
        else if (e.Action == NotifyCollectionChangedAction.Add)
        {
            if (e.NewItems != null)
                foreach (BDevisChangementStatut item in e.NewItems)
                    item.PropertyChanged += Items_PropertyChanged;
        }

        OnPropertyChanged(nameof(AllItemsValid));
    }

    void Items_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(AllItemsValid));
    }
    #endregion

    #region Custom
    /// <summary>
    /// False when Items is null; true for an empty collection, since All over no entries yields
    /// true.
    /// </summary>
    public bool AllItemsValid => Items != null && Items.All(i => i.IsChangeValid);
    #endregion

    #region Initialization
    public BDevisChangementsStatutsToEdit()
    {
        Items = [];
    }
    #endregion
}
