/*
 * Keeps a HandyControl CheckComboBox's SelectedItems in step with a bool "IsSelected" property on
 * each item of its ItemsSource, in both directions. Setting the attached flag builds three handler
 * closures for the control and stores them in private attached properties, so the same delegate
 * instances can be found and detached later. Item-side events (an item's IsSelected changing, the
 * Items collection changing, ItemsSource being replaced, Loaded) all lead to SynchronizeSelection,
 * which queues work on the dispatcher, reads IsSelected by reflection and rebuilds SelectedItems
 * only when the set differs. The SelectedItems handler goes the other way and writes IsSelected on
 * the added or removed items. An IsSynchronizing flag on the control stops each direction from
 * echoing the other's writes, and Unloaded tears down all wiring until the next Loaded restores
 * it.
 */
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using HandyControl.Controls;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Desktop.Behaviors;

public static class CheckComboBoxHelper
{
    /// <summary>
    /// Setting this to true wires up the Loaded and Unloaded handlers, the ItemsSource listener,
    /// both collection listeners and the items' IsSelected listener. Setting it to false removes all of them.
    /// </summary>
    public static readonly DependencyProperty SelectedItemsBindingFixProperty =
        DependencyProperty.RegisterAttached(
            "SelectedItemsBindingFix",
            typeof(bool),
            typeof(CheckComboBoxHelper),
            new PropertyMetadata(false, OnSelectedItemsBindingFixChanged));

    /// <summary>
    /// Slot for this control's Items CollectionChanged closure; the stored instance is what
    /// CleanUpEvents and OnItemsSourceChanged unsubscribe, because a new lambda would not match the
    /// subscribed delegate.
    /// </summary>
    private static readonly DependencyProperty CollectionChangedHandlerProperty =
        DependencyProperty.RegisterAttached(
            "CollectionChangedHandler",
            typeof(NotifyCollectionChangedEventHandler),
            typeof(CheckComboBoxHelper),
            new PropertyMetadata(null));

    /// <summary>
    /// Slot for this control's SelectedItems CollectionChanged closure, which pushes selection
    /// changes onto item IsSelected values; an empty slot is also what CheckComboBox_Loaded uses to
    /// detect that wiring was removed.
    /// </summary>
    private static readonly DependencyProperty SelectedItemsChangedHandlerProperty =
        DependencyProperty.RegisterAttached(
            "SelectedItemsChangedHandler",
            typeof(NotifyCollectionChangedEventHandler),
            typeof(CheckComboBoxHelper),
            new PropertyMetadata(null));

    /// <summary>
    /// Slot for the PropertyChanged closure that SynchronizeSelection attaches to every
    /// INotifyPropertyChanged item it visits.
    /// </summary>
    private static readonly DependencyProperty ItemPropertyChangedHandlerProperty =
        DependencyProperty.RegisterAttached(
            "ItemPropertyChangedHandler",
            typeof(System.ComponentModel.PropertyChangedEventHandler),
            typeof(CheckComboBoxHelper),
            new PropertyMetadata(null));

    public static bool GetSelectedItemsBindingFix(DependencyObject obj)
    {
        return (bool)obj.GetValue(SelectedItemsBindingFixProperty);
    }

    public static void SetSelectedItemsBindingFix(DependencyObject obj, bool value)
    {
        obj.SetValue(SelectedItemsBindingFixProperty, value);
    }

    private static bool GetIsSynchronizing(CheckComboBox obj) => (bool)obj.GetValue(IsSynchronizingProperty);
    private static void SetIsSynchronizing(CheckComboBox obj, bool value) => obj.SetValue(IsSynchronizingProperty, value);

    /// <summary>
    /// True while either direction is writing; the item handler and the SelectedItems handler both
    /// return early on it, which keeps one side's writes from being echoed back by the other.
    /// </summary>
    private static readonly DependencyProperty IsSynchronizingProperty =
        DependencyProperty.RegisterAttached(
            "IsSynchronizing",
            typeof(bool),
            typeof(CheckComboBoxHelper),
            new PropertyMetadata(false));

    /// <summary>
    /// Every subscription here is removed before it is added, so enabling more than once, or
    /// re-entering from CheckComboBox_Loaded, leaves one subscription per handler instead of
    /// stacking duplicates.
    /// </summary>
    private static void OnSelectedItemsBindingFixChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is CheckComboBox checkComboBox)
        {
            if ((bool)e.NewValue)
            {
                checkComboBox.Loaded -= CheckComboBox_Loaded;
                checkComboBox.Loaded += CheckComboBox_Loaded;
                checkComboBox.Unloaded -= CheckComboBox_Unloaded;
                checkComboBox.Unloaded += CheckComboBox_Unloaded; // Clean up events

                // Listen for property changes on ItemsSource
                var itemsSourceDescriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(CheckComboBox));
                // AddValueChanged calls OnItemsSourceChanged with the control as sender each time
                // ItemsSource is replaced, which is where the collection subscriptions are
                // renewed.
                if (itemsSourceDescriptor != null)
                {
                    itemsSourceDescriptor.AddValueChanged(checkComboBox, OnItemsSourceChanged);
                }

                // Listen for collection changes on Items
                var ccHandler = (NotifyCollectionChangedEventHandler?)checkComboBox.GetValue(CollectionChangedHandlerProperty);
                // The closure is created only when the slot is empty, so later calls reuse the
                // same instance and the -= below can match it.
                if (ccHandler == null)
                {
                    ccHandler = (s, args) => SynchronizeSelection(checkComboBox);
                    checkComboBox.SetValue(CollectionChangedHandlerProperty, ccHandler);
                }

                if (checkComboBox.Items is INotifyCollectionChanged ccItems)
                {
                    ccItems.CollectionChanged -= ccHandler;
                    ccItems.CollectionChanged += ccHandler;
                }

                // Listen for IsSelected changes on the items; SynchronizeSelection attaches it to each item
                if (checkComboBox.GetValue(ItemPropertyChangedHandlerProperty) == null)
                {
                    // Changes to other properties are ignored, as are IsSelected changes raised
                    // while the SelectedItems handler is writing, so pushing a selection down to
                    // items does not trigger a rebuild of SelectedItems.
                    System.ComponentModel.PropertyChangedEventHandler itemHandler = (s, args) =>
                    {
                        if (args.PropertyName == "IsSelected" && !GetIsSynchronizing(checkComboBox))
                            SynchronizeSelection(checkComboBox);
                    };
                    checkComboBox.SetValue(ItemPropertyChangedHandlerProperty, itemHandler);
                }

                // Listen for changes to the SelectedItems collection itself to keep item IsSelected properties updated
                var selectedItemsHandler = (NotifyCollectionChangedEventHandler?)checkComboBox.GetValue(SelectedItemsChangedHandlerProperty);
                if (selectedItemsHandler == null)
                {
                    // Example: the user checks item B, SelectedItems raises Add with NewItems [B],
                    // and B.IsSelected is set to true; unchecking raises Remove and sets it back
                    // to false.
                    selectedItemsHandler = (s, args) =>
                    {
                        if (GetIsSynchronizing(checkComboBox)) return;
                        // While hidden or detached no item is written, so the IsSelected values
                        // stay as they were and the next SynchronizeSelection, such as the one on
                        // Loaded, rebuilds SelectedItems from them.
                        if (!checkComboBox.IsLoaded || !checkComboBox.IsVisible) return;
                        if (PresentationSource.FromVisual(checkComboBox) == null) return;
                        
                        // Cleared in finally so that an exception from a property setter cannot
                        // leave the flag set, which would silence both directions for this
                        // control.
                        SetIsSynchronizing(checkComboBox, true);
                        try
                        {
                            // Items are matched by a property named "IsSelected" found by
                            // reflection; items without one, or with a read-only one, are skipped.
                            // A Move action falls through every branch and writes nothing.
                            if (args.Action == NotifyCollectionChangedAction.Remove && args.OldItems != null)
                            {
                                foreach (var item in args.OldItems)
                                {
                                    var prop = item.GetType().GetProperty("IsSelected");
                                    if (prop != null && prop.CanWrite)
                                    {
                                        prop.SetValue(item, false);
                                    }
                                }
                            }
                            else if (args.Action == NotifyCollectionChangedAction.Add && args.NewItems != null)
                            {
                                foreach (var item in args.NewItems)
                                {
                                    var prop = item.GetType().GetProperty("IsSelected");
                                    if (prop != null && prop.CanWrite)
                                    {
                                        prop.SetValue(item, true);
                                    }
                                }
                            }
                            else if (args.Action == NotifyCollectionChangedAction.Replace)
                            {
                                // Old items are cleared before new ones are set, so an item
                                // present in both lists ends up true.
                                if (args.OldItems != null)
                                {
                                    foreach (var item in args.OldItems)
                                    {
                                        var prop = item.GetType().GetProperty("IsSelected");
                                        if (prop != null && prop.CanWrite)
                                        {
                                            prop.SetValue(item, false);
                                        }
                                    }
                                }
                                if (args.NewItems != null)
                                {
                                    foreach (var item in args.NewItems)
                                    {
                                        var prop = item.GetType().GetProperty("IsSelected");
                                        if (prop != null && prop.CanWrite)
                                        {
                                            prop.SetValue(item, true);
                                        }
                                    }
                                }
                            }
                            else if (args.Action == NotifyCollectionChangedAction.Reset)
                            {
                                // Blank out all IsSelected, then set those currently in SelectedItems
                                if (checkComboBox.ItemsSource != null)
                                {
                                    // Each non-null item gets whether SelectedItems contains it;
                                    // after SelectedItems.Clear() nothing is contained, so every
                                    // writable item becomes false.
                                    foreach (var item in checkComboBox.ItemsSource)
                                    {
                                        if (item == null) continue;
                                        var isSelected = checkComboBox.SelectedItems.Contains(item);
                                        var prop = item.GetType().GetProperty("IsSelected");
                                        if (prop != null && prop.CanWrite)
                                        {
                                            prop.SetValue(item, isSelected);
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            SetIsSynchronizing(checkComboBox, false);
                        }
                    };
                    checkComboBox.SetValue(SelectedItemsChangedHandlerProperty, selectedItemsHandler);
                }

                // Subscribed only when SelectedItems raises collection notifications; otherwise
                // item values are updated only through SynchronizeSelection's item-to-selection
                // direction.
                if (checkComboBox.SelectedItems is INotifyCollectionChanged ccSelected)
                {
                    ccSelected.CollectionChanged -= selectedItemsHandler;
                    ccSelected.CollectionChanged += selectedItemsHandler;
                }

                // Pulls the items' current IsSelected values into SelectedItems; the work is
                // queued, so it runs after this callback returns.
                SynchronizeSelection(checkComboBox); // Initial sync
            }
            else
            {
                // Setting the flag to false removes all wiring at once, including the stored
                // closures.
                CleanUpEvents(checkComboBox);
            }
        }
    }

    private static void CheckComboBox_Loaded(object sender, RoutedEventArgs e)
    {
        if (sender is CheckComboBox checkComboBox)
        {
            // Flag still true but the handler slot empty means Unloaded's cleanup ran; the enable
            // path is replayed with a synthetic false-to-true change, which also ends in a sync,
            // so the extra sync below is skipped.
            if (GetSelectedItemsBindingFix(checkComboBox) && checkComboBox.GetValue(CollectionChangedHandlerProperty) == null)
            {
                OnSelectedItemsBindingFixChanged(checkComboBox, new DependencyPropertyChangedEventArgs(SelectedItemsBindingFixProperty, false, true));
                return;
            }
            SynchronizeSelection(checkComboBox);
        }
    }

    /// <summary>
    /// CleanUpEvents removes the wiring; the Loaded handler is attached again so the wiring
    /// returns when the control is loaded again.
    /// </summary>
    private static void CheckComboBox_Unloaded(object sender, RoutedEventArgs e)
    {
        if (sender is CheckComboBox checkComboBox)
        {
            CleanUpEvents(checkComboBox);
            // Only Loaded is attached here; Unloaded comes back when the Loaded handler replays
            // the enable path.
            checkComboBox.Loaded += CheckComboBox_Loaded;
        }
    }

    /// <summary>
    /// Raised by the ItemsSource descriptor; re-subscribes with the stored closures using -= then
    /// +=, so repeated replacements keep one subscription each, and then syncs SelectedItems from
    /// the new items.
    /// </summary>
    private static void OnItemsSourceChanged(object? sender, EventArgs e)
    {
        if (sender is CheckComboBox checkComboBox)
        {
            var ii = (NotifyCollectionChangedEventHandler?)checkComboBox.GetValue(CollectionChangedHandlerProperty);
            if (ii != null)
            {
                if (checkComboBox.Items is INotifyCollectionChanged ccItems)
                {
                    ccItems.CollectionChanged -= ii;
                    ccItems.CollectionChanged += ii;
                }
            }

            var sii = (NotifyCollectionChangedEventHandler?)checkComboBox.GetValue(SelectedItemsChangedHandlerProperty);
            if (sii != null)
            {
                if (checkComboBox.SelectedItems is INotifyCollectionChanged ccSelected)
                {
                    ccSelected.CollectionChanged -= sii;
                    ccSelected.CollectionChanged += sii;
                }
            }
            
            SynchronizeSelection(checkComboBox);
        }
    }

    /// <summary>
    /// Detaches each stored closure using the same instance that was subscribed and then clears its
    /// slot; the cleared slots are what CheckComboBox_Loaded checks to decide whether to rewire.
    /// </summary>
    private static void CleanUpEvents(CheckComboBox checkComboBox)
    {
        checkComboBox.Loaded -= CheckComboBox_Loaded;
        checkComboBox.Unloaded -= CheckComboBox_Unloaded;

        var itemsSourceDescriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(CheckComboBox));
        if (itemsSourceDescriptor != null)
        {
            itemsSourceDescriptor.RemoveValueChanged(checkComboBox, OnItemsSourceChanged);
        }

        var ccHandler = (NotifyCollectionChangedEventHandler?)checkComboBox.GetValue(CollectionChangedHandlerProperty);
        if (ccHandler != null)
        {
            if (checkComboBox.Items is INotifyCollectionChanged ccItems)
            {
                ccItems.CollectionChanged -= ccHandler;
            }
            checkComboBox.ClearValue(CollectionChangedHandlerProperty);
        }

        var selectedItemsHandler = (NotifyCollectionChangedEventHandler?)checkComboBox.GetValue(SelectedItemsChangedHandlerProperty);
        if (selectedItemsHandler != null)
        {
            if (checkComboBox.SelectedItems is INotifyCollectionChanged ccSelected)
            {
                ccSelected.CollectionChanged -= selectedItemsHandler;
            }
            checkComboBox.ClearValue(SelectedItemsChangedHandlerProperty);
        }

        var itemHandler = (System.ComponentModel.PropertyChangedEventHandler?)checkComboBox.GetValue(ItemPropertyChangedHandlerProperty);
        if (itemHandler != null)
        {
            // The item handler is removed only from items in the current ItemsSource; a null
            // ItemsSource gives an empty loop.
            foreach (var item in checkComboBox.ItemsSource ?? Array.Empty<object>())
            {
                if (item is System.ComponentModel.INotifyPropertyChanged npc) npc.PropertyChanged -= itemHandler;
            }
            checkComboBox.ClearValue(ItemPropertyChangedHandlerProperty);
        }
    }

    /// <summary>
    /// Returns at once for a null control or a null ItemsSource; otherwise queues the pass on the
    /// control's dispatcher at Loaded priority, so the caller returns first and several quick calls
    /// each queue their own pass.
    /// </summary>
    public static void SynchronizeSelection(CheckComboBox checkComboBox)
    {
        if (checkComboBox == null || checkComboBox.ItemsSource == null)
        {
            return;
        }

        checkComboBox.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
        {
            // Checked again because ItemsSource can become null between queuing and running.
            if (checkComboBox.ItemsSource == null) return;

            try
            {
                SetIsSynchronizing(checkComboBox, true);

                // 1. Determine foundational selected items from ItemsSource
                var selectedItems = new List<object>();
                var itemHandler = (System.ComponentModel.PropertyChangedEventHandler?)checkComboBox.GetValue(ItemPropertyChangedHandlerProperty);
                // Visiting every item also attaches the item handler, with -= first so each item
                // holds it once, and items added to ItemsSource later are picked up on the next
                // pass.
                foreach (var item in checkComboBox.ItemsSource)
                {
                    if (item == null) continue;
                    // Each item is listened to once, so a later IsSelected change from the view model syncs again.
                    if (itemHandler != null && item is System.ComponentModel.INotifyPropertyChanged npc)
                    {
                        npc.PropertyChanged -= itemHandler;
                        npc.PropertyChanged += itemHandler;
                    }
                    
                    var prop = item.GetType().GetProperty("IsSelected");
                    // Only a bool IsSelected counts; an item without the property, or with another
                    // type, is treated as not selected.
                    if (prop != null && prop.PropertyType == typeof(bool))
                    {
                        if (prop.GetValue(item) is bool isSelected && isSelected)
                        {
                            selectedItems.Add(item);
                        }
                    }
                }

                // 2. Compare and update collection
                bool needsUpdate = false;
                // Example: SelectedItems [A, B] and computed [B, A] have equal counts and every
                // item is contained, so nothing changes and order is ignored; computed [A, C]
                // misses C, so SelectedItems is rebuilt as A, C in ItemsSource order.
                if (checkComboBox.SelectedItems.Count != selectedItems.Count)
                {
                    needsUpdate = true;
                }
                else
                {
                    foreach (var item in selectedItems)
                    {
                        if (!checkComboBox.SelectedItems.Contains(item))
                        {
                            needsUpdate = true;
                            break; 
                        }
                    }
                }

                if (needsUpdate)
                {
                    // Any notifications from Clear and Add reach the SelectedItems handler while
                    // IsSynchronizing is true, so it returns without writing IsSelected back to
                    // the items.
                    checkComboBox.SelectedItems.Clear();
                    foreach (var item in selectedItems)
                    {
                        checkComboBox.SelectedItems.Add(item);
                    }
                }
            }
            catch
            {
                // Ignore if synchronization fails due to WPF thread validation limitations
            }
            finally
            {
                // Runs after the catch as well, so a failed pass still re-enables both directions.
                SetIsSynchronizing(checkComboBox, false);
            }
        }));
    }
}
