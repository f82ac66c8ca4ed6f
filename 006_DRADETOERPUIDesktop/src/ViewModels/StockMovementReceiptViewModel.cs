/*
 * Backs a popup for receiving the items of a pending stock movement. Loading fetches the movement
 * for editing, sets a missing movement date to now, and builds one editable receipt line per
 * movement line, prefilled with the quantity still expected. The user adjusts those quantities and
 * may choose to close the remainder. Saving checks the date and the quantities, then sends only
 * the lines with a positive quantity in a single receive request. Loading has to run first,
 * because saving reads ReceiptItems and ItemToEdit as loading left them.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// Ligne d'article à réceptionner puis sérialisée vers StockMovement_Receive.
    /// </summary>
    public partial class StockMovementLineReceiptItem : ObservableObject
    {
        public int    LineId                  { get; set; }
        public string ArticleCaption          { get; set; }
        public string ArticleCode             { get; set; }
        public decimal QuantityOrdered        { get; set; }
        public decimal QuantityAlreadyReceived { get; set; }
        /// <summary>
        /// Computed on each read, so it never goes stale: ordered 10 and already received 4 gives
        /// 6. If more was received than ordered, the result is negative.
        /// </summary>
        public decimal QuantityRemaining      => QuantityOrdered - QuantityAlreadyReceived;

        /// <summary>
        /// Only QtyToReceive raises change notifications, so only the user's edits to it refresh
        /// the bindings; the properties above are set once at load.
        /// </summary>
        [ObservableProperty]
        private decimal _qtyToReceive;
    }

    /// <summary>
    /// ViewModel du popup de réception des articles pour un bon de mouvement en attente.
    /// </summary>
    internal partial class StockMovementReceiptViewModel : ERPFormViewModelBase<BStockMovementToEdit>
    {
        #region Titre & Icône

        /// <summary>
        /// If ItemToEdit is null, the title is just the prefix, because concatenating a null
        /// reference adds nothing.
        /// </summary>
        public override string Title    => "Réception : " + ItemToEdit?.Reference;
        public override string IconKey  => "CheckBold";
        public override string Subtitle =>
            "Saisie de la réception d'articles pour le mouvement en attente";

        #endregion

        #region Propriétés bindables

        /// <summary>
        /// Tampon de saisie : une ligne par article du bon, avec la quantité à réceptionner.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<StockMovementLineReceiptItem> _receiptItems = new();

        /// <summary>Clôture le reliquat après cette réception.</summary>
        [ObservableProperty]
        private bool _closeRemaining = false;

        #endregion

        #region Constructeur

        public StockMovementReceiptViewModel(
            IAppLogger<StockMovementReceiptViewModel> appLogger,
            IDesktopUIService     uiService,
            IERPService           service,
            ERPAccountStore       accountStore,
            BStockMovementToEdit  instance) : base(appLogger, uiService, service, accountStore, instance)
        {
        }

        #endregion

        #region Initialisation & Chargement

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await LoadEntityAsync();
        }

        protected override async Task<BStockMovementToEdit> LoadEntityCoreAsync()
        {
            // Only a positive Id is fetched. Otherwise the passed instance comes back unchanged
            // and ReceiptItems stays empty, so a later save stops at the "at least one quantity"
            // check.
            if (ItemToEdit?.Id > 0)
            {
                var result = await _service.StockMovement_GetForEditAsync(ItemToEdit.Id!.Value);
                if (result != null && HandleApiResult(result) && result.Data != null)
                {
                    // Defaulting the date here means the date check in SaveCoreAsync fails only if
                    // the user clears it.
                    if (!result.Data.MovementDate.HasValue)
                        result.Data.MovementDate = DateTime.Now;

                    // Prefill example: ordered 10 and received 4 gives 6, while received 12
                    // against 10 gives 0 instead of -2. A line with no Id gets LineId 0.
                    ReceiptItems = new ObservableCollection<StockMovementLineReceiptItem>(
                        result.Data.Lines.Select(l => new StockMovementLineReceiptItem
                        {
                            LineId                 = l.Id ?? 0,
                            ArticleCaption         = l.ArticleCaption,
                            ArticleCode            = l.ArticleCode,
                            QuantityOrdered        = l.QuantityOrdered,
                            QuantityAlreadyReceived = l.QuantityReceived,
                            QtyToReceive           = Math.Max(0, l.QuantityOrdered - l.QuantityReceived),
                        })
                    );
                    return result.Data;
                }
            }
            // Reached when there is no positive Id, or when the fetch fails or HandleApiResult
            // rejects the result.
            return ItemToEdit;
        }

        #endregion

        #region Sauvegarde

        protected override async Task<object?> SaveCoreAsync()
        {
            if (ItemToEdit?.Id == null)
                return null;

            if (ItemToEdit.MovementDate == null)
            {
                NotifyError("Veuillez saisir la date du mouvement.");
                return null;
            }

            // Lines left at zero are dropped here and never reach the request.
            var toReceive = ReceiptItems.Where(i => i.QtyToReceive > 0).ToList();

            if (toReceive.Count == 0)
            {
                NotifyError("Veuillez saisir au moins une quantité à réceptionner.");
                return null;
            }

            // This runs after the empty check, so when no quantity is positive the user sees the
            // "at least one" message rather than this one.
            if (ReceiptItems.Any(i => i.QtyToReceive < 0))
            {
                NotifyError("Les quantités à réceptionner ne peuvent pas être négatives.");
                return null;
            }

            // Example: with 6 remaining, entering 7 blocks the whole save, not just that line.
            if (ReceiptItems.Any(i => i.QtyToReceive > 0 && i.QtyToReceive > i.QuantityRemaining))
            {
                NotifyError("La quantité à réceptionner ne peut pas dépasser le reliquat attendu.");
                return null;
            }

            // The fallback to now on ReceiptDate cannot apply here, because a null date was
            // already rejected above.
            var request = new StockMovementReceiptRequest
            {
                MovementId    = ItemToEdit.Id.Value,
                ReceiptDate   = ItemToEdit.MovementDate ?? DateTime.Now,
                CloseRemaining = CloseRemaining,
                Receipts      = toReceive.Select(i => new StockMovementLineReceiptDto
                {
                    LineId           = i.LineId,
                    QuantityReceived = i.QtyToReceive,
                }).ToList(),
            };

            var result = await _service.StockMovement_ReceiveAsync(request);

            // True is returned only when HandleApiResult accepts the result and Data is true; any
            // other outcome returns null, as the validation failures do.
            if (result != null && HandleApiResult(result) && result.Data)
                return true;

            return null;
        }

        #endregion
    }
}
