using static DRADETO.ERP.Shared.Enums;
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BStockMovementToEdit : BObjectWithId
    {
        public int CompanyId { get; set; }
        [ObservableProperty]
        private StockMovementType movementType;

        [ObservableProperty]
        private int? sourceLocationId;
        [ObservableProperty]
        private int? destinationLocationId;
        [ObservableProperty]
        private DateTime? movementDate;
        [ObservableProperty]
        private int? createdByUserId;
        [ObservableProperty]
        private string? createdByUserName;
        [ObservableProperty]
        private string? reference;
        [ObservableProperty]
        private DateTime referenceDate = DateTime.Now;
        [ObservableProperty]
        private string? description;
        private StockMovementStatus _status;
        /// <summary>
        /// Moving to Awaited or Validated from another status, while a screen handles
        /// ChangeStatusConfirmationRequired, does not store the value; it only raises the event, and
        /// the handler must call ForceStatus to apply it. Without a handler (mapping, a movement
        /// built in code), and for any other new status, the value is stored directly.
        /// </summary>
        public StockMovementStatus Status
        {
            get => _status;
            set
            {
                if (_status != value)
                {
                    if (value == StockMovementStatus.Awaited && _status != StockMovementStatus.Awaited && ChangeStatusConfirmationRequired != null)
                    {
                        ChangeStatusConfirmationRequired?.Invoke(this, value);
                    }
                    else if (value == StockMovementStatus.Validated && _status != StockMovementStatus.Validated && ChangeStatusConfirmationRequired != null)
                    {
                        ChangeStatusConfirmationRequired?.Invoke(this, value);
                    }
                    else
                        SetProperty(ref _status, value);
                }
            }
        }
        /// <summary>
        /// Sets the status without the confirmation check and always raises a change for Status,
        /// even if the value is the same.
        /// </summary>
        public void ForceStatus(StockMovementStatus status)
        {
            _status = status;
            OnPropertyChanged(nameof(Status));
        }
        private ObservableCollection<BStockMovementLineToEdit> _lines = default!;
        public ObservableCollection<BStockMovementLineToEdit> Lines
        {
            get => _lines;
            set
            {
                // Handlers are moved from the old collection and its lines to the new one so that
                // lines of a replaced collection no longer drive this movement's status.
                if (_lines != value)
                {
                    if (_lines != null)
                    {
                        _lines.CollectionChanged -= Lines_CollectionChanged;
                        foreach (var line in _lines)
                            line.PropertyChanged -= Lines_PropertyChanged;
                    }
                    SetProperty(ref _lines, value);
                    if (_lines != null)
                    {
                        _lines.CollectionChanged += Lines_CollectionChanged;
                        foreach (var line in _lines)
                            line.PropertyChanged += Lines_PropertyChanged;
                    }
                    // A newly assigned collection may already hold received quantities, so the
                    // status is re-evaluated at once.
                    CheckUpdateStatus();
                }
            }
        }
        private void Lines_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove rewire line handlers; a Reset clears the collection without
            // unhooking the old lines.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null)
                {
                    foreach (BStockMovementLineToEdit line in e.OldItems)
                        line.PropertyChanged -= Lines_PropertyChanged;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems != null)
                {
                    foreach (BStockMovementLineToEdit line in e.NewItems)
                        line.PropertyChanged += Lines_PropertyChanged;
                }
            }
            CheckUpdateStatus();
        }
        private void Lines_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            CheckUpdateStatus();
        }
        public delegate void ChangeStatusConfirmationEventHandler(object sender, StockMovementStatus newStatus);
        public event ChangeStatusConfirmationEventHandler? ChangeStatusConfirmationRequired;
        /// <summary>
        /// Keeps the status in step with receipt progress for movements that are received (entries
        /// and transfers); nothing changes while there are no lines, and exits and adjustments keep
        /// their status. From Awaited, any received quantity gives PartiallyReceived, or
        /// Validated if every line is complete, e.g. ordered 10 and 5 with received 10 and 5. From
        /// Validated or PartiallyReceived, receiving nothing on any line goes back to Awaited.
        /// ForceStatus is used so these automatic changes skip the confirmation prompt.
        /// </summary>
        private void CheckUpdateStatus()
        {
            if (Lines != null && Lines.Any() && (MovementType == StockMovementType.Entry || MovementType == StockMovementType.Transfer))
            {
                if (Status == StockMovementStatus.Awaited)
                {
                    if (Lines.Any(o => o.QuantityReceived > 0))
                    {
                        if (Lines.Any(o => o.QuantityReceived < o.QuantityOrdered))
                            ForceStatus(StockMovementStatus.PartiallyReceived);
                        else
                            ForceStatus(StockMovementStatus.Validated);
                    }
                }
                else if (Status == StockMovementStatus.Validated)
                {
                    if (Lines.Any(o => o.QuantityReceived > 0) == false)
                    {
                        ForceStatus(StockMovementStatus.Awaited);
                    }
                }
                else if (Status == StockMovementStatus.PartiallyReceived)
                {
                    if (Lines.Any(o => o.QuantityReceived > 0) == false)
                    {
                        ForceStatus(StockMovementStatus.Awaited);
                    }
                    else if (Lines.Any(o => o.QuantityReceived < o.QuantityOrdered) == false)
                    {
                        ForceStatus(StockMovementStatus.Validated);
                    }
                }
            }
        }
    }
}
