/*
 * Supplies the line-editing and side actions of the invoice edit form. It opens an email with the
 * invoice attached, and it inserts, deletes, moves, indents and converts invoice lines. It also
 * opens the linked intervention or quote and can import a quote's lines. The line commands all
 * work on the shared Lignes collection and on SelectedLigne, and most of them end with
 * RecalculateTotals. Each command's CanExecute predicate reads IsReadOnly, SelectedLigne,
 * ItemToEdit or a line's state, so after changing a line's title flag, level or position the code
 * calls NotifyCanExecuteChanged and raises the Is...Visible properties itself, because the
 * generated relay commands do not re-query their predicates on their own.
 */
using Fenvanex.Framework.Net.Core.Helpers;
using Fenvanex.Framework.Net.UI.WPF.Controls.Providers;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Extensions;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using HandyControl.Tools.Extension;
using Microsoft.Extensions.DependencyInjection;
using Fenvanex.Framework.Net.UI.Core.Messages;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents
{
    internal partial class FactureEditViewModel : ERPFormViewModelBase<BFactureToEdit>
    {
        #region Mail
        /// <summary>
        /// Attaches the stored original invoice file, which is downloaded by its id. It also loads
        /// the company report settings for this document type and the client, and hands everything
        /// to MailHelper. The subject and body keep the [NUM_DOC] and [DATE_DOC] markers and are
        /// passed together with the document number and date.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanPrepareMail))]
        private async Task PrepareMailAsync()
        {
            // With no stored file id there is nothing to attach, so the command ends without any
            // message.
            if(ItemToEdit == null || !ItemToEdit.OriginalAppFileId.HasValue)
                return;

            var factureOriginalFile = await _service.AppFile_DownloadByIdAsync(ItemToEdit.OriginalAppFileId.Value);
            // A failed or empty download also ends the command silently; only a failure reported
            // by MailHelper is shown to the user.
            if(factureOriginalFile.IsSuccess && factureOriginalFile.Data != null)
            {
                BAppCompanyReportToEdit? reportResult = null;
                // Without a company no report settings are looked up, and reportResult is passed
                // on as null.
                if(ItemToEdit.CompanyId.HasValue)
                {
                    var reportTaskResult = await _service.CompanyReport_GetForEditAsync(ItemToEdit.CompanyId.Value, ItemToEdit.DocumentType);
                    reportResult = reportTaskResult?.Data;
                }

                // A missing ClientId is sent as 0, and the reply is read through ?. so a null
                // reply gives null client data rather than an exception.
                var client = await _service.Client_GetForEditAsync(ItemToEdit.ClientId ?? 0);
                var clientData = client?.Data;

                var (success, message) = await MailHelper.PrepareAndOpenEmailAsync(
                    _service,
                    factureOriginalFile.Data,
                    reportResult,
                    clientData,
                    ItemToEdit.NumeroDocument ?? "",
                    ItemToEdit.DateDocument ?? DateTime.Now,
                    ItemToEdit.SelectedSite,
                    $"Votre {ItemToEdit.DocumentType} [NUM_DOC]",
                    $"Veuillez trouver ci-joint votre {ItemToEdit.DocumentType} du [DATE_DOC].");

                // MailHelper reports failure as a flag and text instead of throwing, so the text
                // is shown in an error notification.
                if (!success)
                    NotifyError("Erreur lors de l'ouverture du mail : " + message);
            }
        }
        #endregion

        #region Extra Facture Actions
        /// <summary>
        /// Follows the same steps as PrepareMailAsync, but attaches the report bytes already held
        /// in data.OriginalReportData instead of downloading the file by OriginalAppFileId. With no
        /// report bytes it returns without notice.
        /// </summary>
        private async Task PrepareInvoiceEmailAsync(FactureGenerateResponse data)
        {
            if(ItemToEdit == null || data.OriginalReportData == null)
                return;

            BAppCompanyReportToEdit? reportResult = null;
            if(ItemToEdit.CompanyId.HasValue)
            {
                var reportTaskResult = await _service.CompanyReport_GetForEditAsync(ItemToEdit.CompanyId.Value, ItemToEdit.DocumentType);
                reportResult = reportTaskResult?.Data;
            }

                var client = await _service.Client_GetForEditAsync(ItemToEdit.ClientId ?? 0);
            var clientData = client?.Data;

            var (success, message) = await MailHelper.PrepareAndOpenEmailAsync(
                _service,
                data.OriginalReportData,
                reportResult,
                clientData,
                ItemToEdit.NumeroDocument ?? "",
                ItemToEdit.DateDocument ?? DateTime.Now,
                ItemToEdit.SelectedSite,
                $"Votre {ItemToEdit.DocumentType} [NUM_DOC]",
                $"Veuillez trouver ci-joint votre {ItemToEdit.DocumentType} du [DATE_DOC].");

            if (!success)
                NotifyError("Erreur lors de l'ouverture du mail : " + message);
        }
        private bool CanApplyGlobalAvancement => CanModify();

        /// <summary>
        /// Copies GlobalAvancementPrct to every non-title line, then recomputes the totals once
        /// after the loop. Example: with 50 and lines [title, A, B], A and B become 50 and the
        /// title keeps its own value. A null global value changes nothing and skips the
        /// recalculation.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanApplyGlobalAvancement))]
        private void ApplyGlobalAvancement()
        {
            if (GlobalAvancementPrct.HasValue)
            {
                foreach (var ligne in Lignes.Where(l => !l.IsTitle))
                {
                    ligne.AvancementPrct = GlobalAvancementPrct.Value;
                }
                RecalculateTotals();
            }
        }

        // Operations de lignes de facture
        private bool CanAddLigne()
        {
            // Also used as the predicate of AddTitleLine.
            return ItemToEdit != null && !IsReadOnly;
        }

        [RelayCommand(CanExecute = nameof(CanAddLigne))]
        private async Task AddLigneAsync()
        {
            // Quantity given to the new line.
            var @add = 1;

            var vm = ActivatorUtilities.CreateInstance<ArticleSelectViewModel>(App.CurrentApp.Services);
            // Opens the article picker as a modal dialog; a cancelled dialog yields null and no
            // line is added.
            var result = await this.UI.ShowDialogAsync<ArticleSelectView, ArticleToList>(vm);
             
            if(result != null)
            {
                // Prefers the VAT rate flagged IsDefault, then the first available one. With an
                // empty list this is null, so VatRateId stays null and TauxTva falls back to 20.
                var defaultVat = AvailableVats.FirstOrDefault(v => v.IsDefault) ?? AvailableVats.FirstOrDefault();

                // The sale price wins. Otherwise the purchase price is raised by the article's own
                // margin, or else by its family's margin; with neither, the price stays null.
                // Example: purchase 80 with TauxMarge 0.25 gives 80 + 80 × 0.25 = 100.
                decimal? puHt = null;
                if(result.SalePriceHt != null)
                {
                    puHt = result.SalePriceHt;
                }
                else if (result.PurchasePriceHt != null)
                {
                    if(result.TauxMarge != null)
                    {
                        puHt = result.PurchasePriceHt + (result.PurchasePriceHt * result.TauxMarge);
                    }
                    else if(result.ArticleFamilyTauxMarge != null)
                    {
                        puHt = result.PurchasePriceHt + (result.PurchasePriceHt * result.ArticleFamilyTauxMarge);
                    }
                }

                // The numbers are based on the count before insertion, so they do not reflect a
                // mid-list insertion point.
                // The article is set first: its setter fills price, unit and texts from the article,
                // so the values computed above (margin price, "U" unit, caption) are set after it.
                var newLigne = new BFactureLigneToEdit
                {
                    SelectedArticle = result,
                    ArticleId = result.Id,
                    FactureId = ItemToEdit?.Id,
                    NumeroLigne = Lignes.Count + 1,
                    LineIndex = Lignes.Count + 1,
                    Code = result.CodeArticle,
                    Descom = result.Descom,
                    DescomClear = result.DescomClear ?? result.Caption,
                    Quantite = (decimal)(@add),
                    Unite = result.UnitId ?? "U",
                    PrixUnitaireHT = puHt,
                    VatRateId = defaultVat?.Id,
                    TauxTva = defaultVat?.Rate ?? 20.0m,
                    SelectedVatRate = defaultVat,
                    HasSubTotal = false,
                    AvancementPrct = 100m
                };
                // Subscribed before the line enters the collection, so the form reacts to every
                // later edit of the line.
                newLigne.PropertyChanged += OnLignePropertyChanged;
                
                // Potentially logic clocate le paragraphe en fonction de la selection, sinon on ajoute à la fin.
                if (SelectedLigne != null)
                {
                    // The new line goes right after the selected one. If SelectedLigne is not in
                    // Lignes, IndexOf returns -1 and the line is inserted at position 0.
                    var index = Lignes.IndexOf(SelectedLigne);
                    Lignes.Insert(index + 1, newLigne);
                }
                else
                {
                    Lignes.Add(newLigne);
                }
                
                // Selecting the new line makes the next add land after it, so repeated adds keep
                // their order.
                SelectedLigne = newLigne;

                RecalculateTotals();
            }
        }
        private bool CanDeleteLigne()
        {
            return SelectedLigne != null && !IsReadOnly;
        }

        [RelayCommand(CanExecute = nameof(CanDeleteLigne))]
        private void DeleteLigne()
        {
            if (SelectedLigne != null)
            {
                // Unsubscribed before removal so the removed line no longer calls back into this
                // view model.
                SelectedLigne.PropertyChanged -= OnLignePropertyChanged;
                Lignes.Remove(SelectedLigne);
            }
        }
        /// <summary>
        /// Renumbers both NumeroLigne and LineIndex from 1 in the current collection order.
        /// Example: after the third of three lines is moved to the top, it becomes 1 and the other
        /// two become 2 and 3.
        /// </summary>
        private void ReorderLignes()
        {
            for (int i = 0; i < Lignes.Count; i++)
            {
                Lignes[i].NumeroLigne = i + 1;
                Lignes[i].LineIndex = i + 1; // Mise a jour pour l'ordre
            }
        }

        [RelayCommand(CanExecute = nameof(CanAddLigne))]
        private void AddTitleLine()
        {
            // A title line carries no quantity, price, unit, VAT or progress, and it starts with a
            // subtotal.
            var titleLigne = new BFactureLigneToEdit
            {
                IsTitle = true,
                FactureId = ItemToEdit?.Id,
                NumeroLigne = Lignes.Count + 1,
                LineIndex = Lignes.Count + 1,
                DescomClear = "Nouvelle ligne de commentaire",
                Descom = "Nouvelle ligne de commentaire",
                Quantite = default,
                PrixUnitaireHT = default,
                Unite = "",
                TauxTva = default,
                // Heriter du niveau hierarchique de la ligne precedente
                LineLevel = SelectedLigne?.LineLevel ?? 0,
                // Par defaut, c'est un sous-total en devis/factures
                HasSubTotal = true,
                AvancementPrct = default
            };

            // Subscribed like the lines from AddLigneAsync so that edits to the title text are
            // seen by the form.
            titleLigne.PropertyChanged += OnLignePropertyChanged;

            // Inserted after the selected line when there is one, otherwise appended, following
            // the same rule as AddLigneAsync.
            if (SelectedLigne != null)
            {
                var index = Lignes.IndexOf(SelectedLigne);
                Lignes.Insert(index + 1, titleLigne);
            }
            else
            {
                Lignes.Add(titleLigne);
            }

            SelectedLigne = titleLigne;
        }

        /// <summary>
        /// Plain computed property with no change tracking; TransformToTitleLine,
        /// TransformToNormalLine and NotifyHierarchyCommandsState raise it by hand.
        /// </summary>
        public bool IsTransformToTitleLineVisible => CanTransformToTitleLine();

        private bool CanTransformToTitleLine()
        {
            // Does not test IsTitle, so the command also stays available on a line that is already
            // a title.
            return SelectedLigne != null && !IsReadOnly;
        }

        [RelayCommand(CanExecute = nameof(CanTransformToTitleLine))]
        private void TransformToTitleLine()
        {
            // Clears every amount field, including both discounts, before flagging the line as a
            // title with a subtotal, so it no longer contributes to the totals recomputed next.
            if (SelectedLigne != null)
            {
                SelectedLigne.Quantite = default;
                SelectedLigne.PrixUnitaireHT = default;
                SelectedLigne.Unite = "";
                SelectedLigne.TauxTva = default;
                SelectedLigne.TauxRemise = default;
                SelectedLigne.RemiseMontant = default;
                SelectedLigne.HasSubTotal = true;
                SelectedLigne.IsTitle = true;
                SelectedLigne.AvancementPrct = default;
                RecalculateTotals();
                // Flipping IsTitle changes the result of CanTransformToNormalLine, so both
                // commands and both visibility flags are refreshed.
                TransformToTitleLineCommand.NotifyCanExecuteChanged();
                OnPropertyChanged(nameof(IsTransformToTitleLineVisible));
                TransformToNormalLineCommand.NotifyCanExecuteChanged();
                OnPropertyChanged(nameof(IsTransformToNormalLineVisible));
            }
        }

        public bool IsTransformToNormalLineVisible => CanTransformToNormalLine();

        private bool CanTransformToNormalLine()
        {
            // Only a title line can be turned back into a normal line.
            return SelectedLigne != null && SelectedLigne.IsTitle && !IsReadOnly;
        }

        [RelayCommand(CanExecute = nameof(CanTransformToNormalLine))]
        private void TransformToNormalLine()
        {
            if (SelectedLigne != null)
            {
                SelectedLigne.IsTitle = false;
                // Only a null progress becomes 100, and an existing value is kept. A line
                // converted by TransformToTitleLine had its progress reset to default (null), so
                // it comes back at 100. Its quantity, price and VAT cleared there are not
                // restored.
                SelectedLigne.AvancementPrct ??= 100;
                RecalculateTotals();
                TransformToTitleLineCommand.NotifyCanExecuteChanged();
                OnPropertyChanged(nameof(IsTransformToTitleLineVisible));
                TransformToNormalLineCommand.NotifyCanExecuteChanged();
                OnPropertyChanged(nameof(IsTransformToNormalLineVisible));
            }
        }

        private bool CanPromoteLine()
        {
            // Levels stay within 0 to 5: promotion needs a level above 0, and demotion
            // (CanDemoteLine) needs one below 5.
            return SelectedLigne != null && !IsReadOnly && SelectedLigne.LineLevel > 0;
        }

        [RelayCommand(CanExecute = nameof(CanPromoteLine))]
        private void PromoteLine()
        {
            // The bound is checked again in the body, so a direct call cannot push the level below
            // 0.
            if (SelectedLigne != null && SelectedLigne.LineLevel > 0)
            {
                SelectedLigne.LineLevel--;
                RecalculateTotals();
                // A level change moves the line toward or away from the 0 and 5 limits, so both
                // level commands and the title commands are refreshed.
                NotifyHierarchyCommandsState();
            }
        }

        private bool CanDemoteLine()
        {
            return SelectedLigne != null && !IsReadOnly && SelectedLigne.LineLevel < 5;
        }

        [RelayCommand(CanExecute = nameof(CanDemoteLine))]
        private void DemoteLine()
        {
            // Example: a line at level 4 goes to 5, after which DemoteLine is disabled and
            // PromoteLine can take it back to 4.
            if (SelectedLigne != null && SelectedLigne.LineLevel < 5)
            {
                SelectedLigne.LineLevel++;
                RecalculateTotals();
                NotifyHierarchyCommandsState();
            }
        }

        private bool CanToggleSubTotal()
        {
            return SelectedLigne != null && !IsReadOnly;
        }

        [RelayCommand(CanExecute = nameof(CanToggleSubTotal))]
        private void ToggleSubTotal()
        {
            if (SelectedLigne != null)
            {
                // Flips the subtotal flag on any line, title or not, and recomputes the totals.
                SelectedLigne.HasSubTotal = !SelectedLigne.HasSubTotal;
                RecalculateTotals();
            }
        }

        /// <summary>
        /// Refreshes every predicate that depends on the selected line's level or title flag.
        /// </summary>
        private void NotifyHierarchyCommandsState()
        {
            PromoteLineCommand.NotifyCanExecuteChanged();
            DemoteLineCommand.NotifyCanExecuteChanged();
            TransformToTitleLineCommand.NotifyCanExecuteChanged();
            OnPropertyChanged(nameof(IsTransformToTitleLineVisible));
            TransformToNormalLineCommand.NotifyCanExecuteChanged();
            OnPropertyChanged(nameof(IsTransformToNormalLineVisible));
        }

        private bool CanMoveLineUp()
        {
            // The first line cannot move up. A selection missing from the list gives -1 and also
            // disables the command.
            return SelectedLigne != null && !IsReadOnly && Lignes.IndexOf(SelectedLigne) > 0;
        }

        private bool CanMoveLineDown()
        {
            return SelectedLigne != null && !IsReadOnly && Lignes.IndexOf(SelectedLigne) < Lignes.Count - 1;
        }

        /// <summary>
        /// ObservableCollection.Move shifts the item without removing and re-adding it, so the same
        /// object stays selected. NumeroLigne and LineIndex keep their values here.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanMoveLineUp))]
        private void MoveLineUp()
        {
            if (SelectedLigne == null)
                return;

            var index = Lignes.IndexOf(SelectedLigne);
            if (index > 0)
            {
                Lignes.Move(index, index - 1);
                NotifyMoveCommandsState();
            }
        }

        [RelayCommand(CanExecute = nameof(CanMoveLineDown))]
        private void MoveLineDown()
        {
            if (SelectedLigne == null)
                return;

            var index = Lignes.IndexOf(SelectedLigne);
            if (index < Lignes.Count - 1)
            {
                Lignes.Move(index, index + 1);
                NotifyMoveCommandsState();
            }
        }

        /// <summary>
        /// Shares CanMoveLineUp, since any line that can move up one place can also move to the
        /// top.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanMoveLineUp))]
        private void MoveLineToTop()
        {
            if (SelectedLigne == null)
                return;

            var index = Lignes.IndexOf(SelectedLigne);
            if (index > 0)
            {
                Lignes.Move(index, 0);
                NotifyMoveCommandsState();
            }
        }

        /// <summary>
        /// Shares CanMoveLineDown; the target index is the last position, Lignes.Count - 1.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanMoveLineDown))]
        private void MoveLineToBottom()
        {
            if (SelectedLigne == null)
                return;

            var index = Lignes.IndexOf(SelectedLigne);
            if (index < Lignes.Count - 1)
            {
                Lignes.Move(index, Lignes.Count - 1);
                NotifyMoveCommandsState();
            }
        }

        /// <summary>
        /// A move changes whether the line is first or last, so all four move commands re-query
        /// their predicates.
        /// </summary>
        private void NotifyMoveCommandsState()
        {
            MoveLineUpCommand.NotifyCanExecuteChanged();
            MoveLineDownCommand.NotifyCanExecuteChanged();
            MoveLineToTopCommand.NotifyCanExecuteChanged();
            MoveLineToBottomCommand.NotifyCanExecuteChanged();
        }
        #endregion
        public string GetRtfUnicodeEscapedString(string s)
        {
            var sb = new System.Text.StringBuilder();
            foreach (var c in s)
            {
                if (c == '\\' || c == '{' || c == '}')
                    sb.Append(@"\" + c);
                else if (c <= 0x7f)
                    sb.Append(c);
                else
                    sb.Append("\\u" + Convert.ToUInt32(c) + "?");
            }
            return sb.ToString();
        }

        private async Task ApplyAcompteTemplateAsync()
        {
            // Only an explicit yes (true) goes on; any other answer leaves the lines untouched.
            var result = await this.UI.ConfirmAsync<ValidationDialogView>("Voulez-vous remplacer les lignes actuelles par le modéle de facture d'acompte ?\n(Cette action videra les lignes actuelles)");
            if(result == true)
            {
                // Asked before the lines are cleared. Any answer other than true leaves out the
                // "paid at signing" line.
                var payed = await this.UI.ConfirmAsync<ValidationDialogView>("S'agit-il d'un acompte payé à la signature ?\n(Sélectionnez OUI pour mentionner le paiement, ou NON pour une simple demande à l'avancement)");

                // The current lines are dropped before the template is built.
                Lignes.Clear();

                // 1ere ligne : Objet
                var objText = $"Objet : {ItemToEdit?.Objet}";
                // Descom receives the RTF-escaped text and DescomClear the plain text. Each
                // template line has no quantity, price or VAT and has its own values refreshed
                // before being added.
                var objLine = new BFactureLigneToEdit
                {
                    NumeroLigne = 2,
                    LineIndex = 2,
                    LineLevel = 0,
                    Descom = GetRtfUnicodeEscapedString(objText),
                    DescomClear = objText,
                    Quantite = default,
                    PrixUnitaireHT = default,
                    TauxTva = default
                };
                objLine.RefreshLineCalculs();
                Lignes.Add(objLine);

                // 3e ligne : Payé à la signature (si acompte payé à la signature)
                if (payed == true)
                {
                    var paidText = "Acompte réglé à la signature.";
                    var paidLine = new BFactureLigneToEdit
                    {
                        NumeroLigne = 3,
                        LineIndex = 3,
                        LineLevel = 0,
                        Descom = GetRtfUnicodeEscapedString(paidText),
                        DescomClear = paidText,
                        Quantite = default,
                        PrixUnitaireHT = default,
                        TauxTva = default
                    };
                    paidLine.RefreshLineCalculs();
                    Lignes.Add(paidLine);
                }

                // Totals are recomputed once, after the template lines are in place.
                RecalculateTotals();
            }
        }
        /// <summary>
        /// Receives the command parameter, so a null line or a title line disables the command for
        /// that row.
        /// </summary>
        private bool CanSelectArticle(BFactureLigneToEdit? line)
        {
            return line != null && !line.IsTitle;
        }

        [RelayCommand(CanExecute = nameof(CanSelectArticle))]
        private async Task SelectArticleAsync(BFactureLigneToEdit? line)
        {
            if (line != null && !line.IsTitle)
            {
                var vm = ActivatorUtilities.CreateInstance<ArticleSelectViewModel>(App.CurrentApp.Services);

                var result = await this.UI.ShowDialogAsync<ArticleSelectView, ArticleToList>(vm);
                if (result != null)
                {
                    // The article is assigned first, then its texts overwrite the line's
                    // descriptions. Unlike AddLigneAsync, DescomClear here does not fall back to
                    // the article's Caption.
                    line.SelectedArticle = result;
                    line.Descom = result.Descom;
                    line.DescomClear = result.DescomClear;
                }
            }
        }

        private bool CanShowIntervention()
        {
            return ItemToEdit != null && ItemToEdit.InterventionId.HasValue;
        }

        [RelayCommand(CanExecute = nameof(CanShowIntervention))]
        private void ShowIntervention()
        {
            if(ItemToEdit != null)
            {
                if(ItemToEdit.InterventionId.HasValue)
                {
                    // The edit window is given an entity that holds only the intervention id.
                    var vmParams = new BInterventionToEdit
                    {
                        Id = ItemToEdit.InterventionId
                    };

                    var viewModel = ActivatorUtilities.CreateInstance<InterventionEditViewModel>(App.CurrentApp.Services, vmParams);

                    // The callback passed here broadcasts an EntityChangedMessage for
                    // interventions through the weak-reference messenger, so views listening for
                    // that entity type can reload.
                    this.UI.OpenWindow<InterventionEditView, object>(
                        viewModel,
                        null,
                        false,
                    () =>
                    {
                        WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BInterventionToEdit>());
                    });
                }
            }
        }

        private bool CanShowDevis()
        {
            return ItemToEdit != null && ItemToEdit.SourceDevisId.HasValue;
        }

        [RelayCommand(CanExecute = nameof(CanShowDevis))]
        private void ShowDevis()
        {
            if(ItemToEdit != null)
            {
                if(ItemToEdit.SourceDevisId.HasValue)
                {
                    // The quote window is given an entity that holds only the id of the source
                    // quote.
                    var vmParams = new BDevisToEdit
                    {
                        Id = ItemToEdit.SourceDevisId
                    };

                    var viewModel = ActivatorUtilities.CreateInstance<DevisEditViewModel>(App.CurrentApp.Services, vmParams);

                    // Mirrors ShowIntervention, with the broadcast message typed for quotes.
                    this.UI.OpenWindow<DevisEditView, object>(
                        viewModel,
                        null,
                        false,
                    () =>
                    {
                        WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BDevisToEdit>());
                    });
                }
            }
        }

        private bool CanSelectDevis()
        {
            // A quote can be imported only while none is linked. Once SourceDevisId is set, this
            // command is disabled, so a quote is imported at most once per invoice.
            return !IsReadOnly && ItemToEdit != null && !ItemToEdit.SourceDevisId.HasValue;
        }

        [RelayCommand(CanExecute = nameof(CanSelectDevis))]
        private async Task SelectDevis()
        {
            // The body repeats the predicate's checks because the command can also run without
            // CanExecute being consulted.
            if(IsReadOnly || ItemToEdit == null)
                return;
                    
            if(!ItemToEdit.SourceDevisId.HasValue)
            {
                // The quote picker is scoped by the invoice's ClientId, which may be null.
                var vmParams = new DevisSelectViewModel.DevisSelectViewModelParams
                {
                    ClientId = ItemToEdit.ClientId
                };

                var viewModel = ActivatorUtilities.CreateInstance<DevisSelectViewModel>(App.CurrentApp.Services, vmParams);

                var result = await this.UI.ShowDialogAsync<DevisSelectView, DevisToList>(viewModel);
                if(result != null)
                {
                    // The lines on screen (added or deleted since the load) are taken first, so
                    // the quote's follow them.
                    ItemToEdit.Lignes = Lignes.ToList();
                    // RefreshSubLists runs after this block whether or not the fetch succeeds. On
                    // failure, the screen is rebuilt from the copy of the current lines alone.
                    var devisResult = await _service.Devis_GetForEditAsync(result.Id);
                    if(devisResult != null && devisResult.IsSuccess && devisResult.Data != null)
                    {
                        var sourceDevis = devisResult.Data;
                        // Linking the quote here is what disables this command afterwards.
                        ItemToEdit.SourceDevisId = sourceDevis.Id;

                        // Auto-remplissage des infos du CLIENT
                        if(!ItemToEdit.ClientId.HasValue)
                        {
                            // The client is filled from the quote's billing client only when the
                            // invoice has none, so a client already chosen is kept.
                            if(sourceDevis.ClientId_Facture.HasValue)
                            {
                                ItemToEdit.ClientId = sourceDevis.ClientId_Facture;
                                ItemToEdit.ClientEntete = sourceDevis.ClientEntete_Facture;
                            }
                        }
                        // Auto-remplissage des infos du site / adresse
                        if(!ItemToEdit.SiteId.HasValue)
                        {
                            // The site, its header and the billing address are taken from the
                            // quote only when the invoice has no site yet.
                            if(sourceDevis.SiteId.HasValue)
                            {
                                ItemToEdit.SiteId = sourceDevis.SiteId;
                                ItemToEdit.SiteEntete = sourceDevis.SiteEntete;
                                ItemToEdit.AdresseId = sourceDevis.AdresseId_Facture;
                            }
                        }

                        // On overwrite? Yes, overwrite
                        ItemToEdit.Objet = sourceDevis.Objet;

                        // On ajoute TOUTES les lignes (copie)
                        if(sourceDevis.Lignes != null)
                        {
                            // Each quote line is converted by ToFactureLigne and appended after
                            // the existing invoice lines; none are merged or replaced.
                            foreach(var lDevis in sourceDevis.Lignes)
                            {
                                var newFactureLine = lDevis.ToFactureLigne();
                                ItemToEdit.Lignes.Add(newFactureLine);
                            }
                        }
                    }

                    // Pour mettre a jour facilement l'INDEX, on appel cette ligne
                    RefreshSubLists(ItemToEdit);
                }
            }
        }
    }
}
