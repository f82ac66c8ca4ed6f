/*
 * Drives the dialog that generates a payment reminder PDF for one invoice and prepares an e-mail
 * that carries it. The caller supplies the reminder entity ready-made, and the invoice comes in
 * through the constructor. Initialization then looks up the company's report templates and
 * preselects the one that matches the reminder's report type. PreviewAsync and SaveCoreAsync both
 * require that entity and a selected template, build a RelanceGenerateRequest from the same
 * fields, and ask the service for the PDF bytes. Preview opens the bytes directly, while save
 * gathers the invoice's client and optional site and hands everything to MailHelper to open the
 * e-mail.
 */
using DRADETO.ERP.Shared;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Extensions;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Core.Tools;
using Fenvanex.Framework.Net.UI.Core.Extensions;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents;

internal partial class RelanceEditViewModel : ERPFormViewModelBase<BRelanceToEdit>
{
    /// <summary>
    /// Invoice the reminder concerns. Its CompanyId, ClientId, SiteId and NumeroDocument feed the
    /// report search, the mail data and the generated file names.
    /// </summary>
    [ObservableProperty]
    private FactureToList facture;

    /// <summary>
    /// Template chosen for generation. Its AppCompanyId becomes the request's CompanyId, and in
    /// SaveCoreOLDAsync its e-mail subject and body take precedence over the built-in defaults.
    /// Preview and save both stop with an error while it is null.
    /// </summary>
    [ObservableProperty]
    private BAppCompanyReportToEdit selectedReport;

    public override string IconKey => "EmailOutline";
    public override string Title => "Génération de relance";
    /// <summary>
    /// Null-conditional, so the header still renders as "Facture n° " with nothing after it if no
    /// invoice is set.
    /// </summary>
    public override string Subtitle => $"Facture n° {Facture?.NumeroDocument}";

    public RelanceEditViewModel(
        IAppLogger logger,
        IDesktopUIService ui,
        IERPService service,
        ERPAccountStore accountStore,
        BRelanceToEdit item,
        FactureToList facture)
        : base(logger, ui, service, accountStore, item)
    {
        // Must be set here because LoadReportsAsync, run from InitializeAsync, reads
        // Facture.CompanyId without a null check.
        Facture = facture;
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        // Awaited in sequence, so an exception from the base step skips the report lookup.
        await LoadReportsAsync();
    }

    /// <summary>
    /// La relance est préparée par l'appelant (Relance_GetForEdit) : l'entité n'est pas rechargée.
    /// </summary>
    protected override Task<BRelanceToEdit> LoadEntityCoreAsync() => Task.FromResult(ItemToEdit);

    private async Task LoadReportsAsync()
    {
        // The finally block clears IsBusy even when the search throws.
        IsBusy = true;
        try
        {
            var res = await _service.CompanyReports_SearchAsync(new CompanyReportSearchRequest
            {
                CompanyId = Facture.CompanyId
            });
            if (HandleApiResult(res) && res.Data != null)
            {
                // Preselects the first template whose ReportType equals the reminder parameters'
                // type. When none matches, SelectedReport is null, and preview and save reject
                // with the template message until one is set.
                SelectedReport = res.Data.FirstOrDefault(r => r.ReportType == ItemToEdit?.RelanceParametres?.ReportType);
            }
        }
        finally { IsBusy = false; }
    }

    [RelayCommand]
    public async Task PreviewAsync()
    {
        if (ItemToEdit == null || SelectedReport == null)
        {
            NotifyError("Veuillez sélectionner un modèle d'impression.");
            return;
        }

        IsBusy = true;
        try
        {
            // The preview passes DateEnvoi through unchanged, which may be null, while save falls
            // back to DateTime.Now. A missing report type defaults to DocumentType.Relance1, as in save.
            var request = new RelanceGenerateRequest
            {
                ItemToSave = new RelanceToEdit
                {
                    FactureId = ItemToEdit.FactureId,
                    RelanceParametresId = ItemToEdit.RelanceParametresId,
                    AppFileId = ItemToEdit.AppFileId,
                    DateEnvoi = ItemToEdit.DateEnvoi
                },
                ReportType = ItemToEdit.RelanceParametres?.ReportType ?? DocumentType.Relance1,
                IsPreview = true,
                CompanyId = SelectedReport.AppCompanyId
            };

            // Same generation call as save, but with IsPreview set; nothing is mailed here.
            var pdfRes = await _service.Relance_GeneratePdfAsync(request);
            if (!HandleApiResult(pdfRes) || pdfRes.Data?.OriginalReportData == null)
            {
                NotifyError("Erreur lors de la génération du PDF de relance.");
                return;
            }

            // The bytes go straight to the PDF viewer under a name built from the invoice number,
            // e.g. Preview_Relance_F123.pdf for invoice F123.
            _service.OpenByteArrayAsPdf($"Preview_Relance_{Facture.NumeroDocument}.pdf", pdfRes.Data.OriginalReportData);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Save path that writes the PDF to a temporary file and builds the e-mail itself with
    /// MailHelper.OpenCleanEml. It returns null when validation or PDF generation fails, and
    /// ItemToEdit in every other case, including mail errors.
    /// </summary>
    protected async Task<object> SaveCoreOLDAsync()
    {
        if (ItemToEdit == null || SelectedReport == null)
        {
            NotifyError("Veuillez sélectionner un modèle d'impression.");
            return (null);
        }

        var request = new RelanceGenerateRequest
        {
            ItemToSave = new RelanceToEdit
            {
                FactureId = ItemToEdit.FactureId,
                RelanceParametresId = ItemToEdit.RelanceParametresId,
                AppFileId = ItemToEdit.AppFileId,
                DateEnvoi = ItemToEdit.DateEnvoi ?? DateTime.Now
            },
            ReportType = ItemToEdit.RelanceParametres?.ReportType ?? DocumentType.Relance1,
            CompanyId = SelectedReport.AppCompanyId
        };

        var pdfRes = await _service.Relance_GeneratePdfAsync(request);
        if (!HandleApiResult(pdfRes) || pdfRes.Data?.OriginalReportData == null)
        {
            NotifyError("Erreur lors de la génération du PDF de relance.");
            return (null);
        }

        try
        {
            string tempPath;
            // NewFileInDirectory supplies a path in the system temp folder for a name like
            // Relance_F123.pdf. An empty path skips the whole e-mail step without any message and
            // still returns ItemToEdit.
            FileTools.NewFileInDirectory(Path.GetTempPath(), $"Relance_{Facture.NumeroDocument}", "pdf", out tempPath);
            if (!string.IsNullOrEmpty(tempPath))
            {
                await File.WriteAllBytesAsync(tempPath, pdfRes.Data.OriginalReportData);

                if (Facture.ClientId == null)
                {
                    NotifyError("Ce document n'est pas associé à un tiers.");
                    return (ItemToEdit);
                }

                var res = await _service.Client_GetForEditAsync(Facture.ClientId.Value);
                if (res?.Data == null)
                {
                    NotifyError("Impossible de charger les contacts du tiers.");
                    return (ItemToEdit);
                }

                // Recipient candidates are default contacts that have an e-mail; if none
                // qualifies, any contact with an e-mail is used.
                var defaultContacts = res.Data.Contacts?
                .Where(c => c.Par_Defaut && !string.IsNullOrEmpty(c.Contact?.Email))
                .ToList();

                if (defaultContacts == null || defaultContacts.Count == 0)
                {
                    defaultContacts = res.Data.Contacts?
                    .Where(c => !string.IsNullOrEmpty(c.Contact?.Email))
                    .ToList();
                }
                var toMails = new List<string>();

                // Only a single candidate becomes the recipient. With two or more, toMails stays
                // empty, so String.Join yields an empty recipient string and no warning is shown.
                if (defaultContacts == null || defaultContacts.Count == 0)
                {
                    NotifyWarning("Aucun contact avec une adresse email n'a été trouvé pour ce tiers.");
                }
                else if (defaultContacts.Count == 1)
                {
                    toMails.Add(defaultContacts[0].Contact?.Email);
                }

                // Préparation du mail avec placeholders
                var entityName = MailHelper.GetClientContactName(res?.Data);
                // The report's own subject and body are used when present; these literals apply
                // only when they are null. The invoice number, or an empty string, is passed for
                // placeholder replacement.
                var subject = MailHelper.ReplacePlaceholders(
                    SelectedReport.EmailSubject ?? "Relance - Facture [NUM_DOC]",
                    Facture.NumeroDocument ?? "", null, null, null, entityName);
                var body = MailHelper.ReplacePlaceholders(
                    SelectedReport.EmailBody ?? "Bonjour,\n\nVeuillez trouver ci-joint notre relance concernant la facture [NUM_DOC].\n\nCordialement,",
                    Facture.NumeroDocument ?? "", null, null, null, entityName);
                // The temporary PDF is the single attachment, and addresses are joined with
                // semicolons.
                MailHelper.OpenCleanEml(String.Join(";", toMails), subject, body, new List<string> { tempPath });

                NotifySuccess("Email de relance préparé avec succès.");
            }
        }
        catch (Exception ex)
        {
            NotifyError($"Erreur lors de la préparation de l'email : {ex.Message}");
        }

        return (ItemToEdit);
    }

    /// <summary>
    /// Generates the final PDF with DateEnvoi defaulting to now, then delegates mail preparation to
    /// MailHelper.PrepareAndOpenEmailAsync. It returns null on validation or PDF failure and
    /// ItemToEdit otherwise, even when the mail step reports an error.
    /// </summary>
    protected override async Task<object> SaveCoreAsync()
    {
        if (ItemToEdit == null || SelectedReport == null)
        {
            NotifyError("Veuillez sélectionner un modèle d'impression.");
            return (null);
        }

        var request = new RelanceGenerateRequest
        {
            ItemToSave = new RelanceToEdit
            {
                FactureId = ItemToEdit.FactureId,
                RelanceParametresId = ItemToEdit.RelanceParametresId,
                AppFileId = ItemToEdit.AppFileId,
                DateEnvoi = ItemToEdit.DateEnvoi ?? DateTime.Now
            },
            ReportType = ItemToEdit.RelanceParametres?.ReportType ?? DocumentType.Relance1,
            CompanyId = SelectedReport.AppCompanyId
        };

        var pdfRes = await _service.Relance_GeneratePdfAsync(request);
        if (!HandleApiResult(pdfRes) || pdfRes.Data?.OriginalReportData == null)
        {
            NotifyError("Erreur lors de la génération du PDF de relance.");
            return (null);
        }

        try
        {
            // A missing ClientId stops here, before any mail is prepared, unlike a failed client
            // lookup below.
            if (!Facture.ClientId.HasValue)
            {
                NotifyError("Ce document n'est pas associé à un tiers.");
                return (ItemToEdit);
            }

            BClientToEdit client = null;
            var clientRes = await _service.Client_GetForEditAsync(Facture.ClientId.Value);
            // A failed client lookup is not treated as an error: client stays null and the mail is
            // still prepared.
            if (clientRes.IsSuccess)
            {
                client = clientRes.Data;
            }

            SiteToList site = null;
            if (Facture.SiteId.HasValue)
            {
                // The site is optional: it is looked up only when the invoice has one, and the
                // first returned item is used.
                var siteRes = await _service.Sites_SearchByIdsAsync(new() { SitesIdsToSearch = new List<int> { Facture.SiteId.Value } }, default);
                if (siteRes.IsSuccess && siteRes.Data != null && siteRes.Data.Items != null && siteRes.Data.Items.Any())
                {
                    site = siteRes.Data.Items.First();
                }
            }

            // The reminder's send date, or now, is passed along. The last two literals are the
            // same default subject and body that SaveCoreOLDAsync uses.
            var (isSuccess, message) = await MailHelper.PrepareAndOpenEmailAsync(
                    _service,
                    pdfRes.Data.OriginalReportData,
                    SelectedReport,
                    client,
                    Facture.NumeroDocument ?? "",
                    ItemToEdit.DateEnvoi ?? DateTime.Now,
                    site,
                    "Relance - Facture [NUM_DOC]",
                    "Bonjour,\n\nVeuillez trouver ci-joint notre relance concernant la facture [NUM_DOC].\n\nCordialement,");

            // On failure, the helper's message is shown as it is.
            if (isSuccess)
                NotifySuccess("Email de relance préparé avec succès.");
            else
                NotifyError(message);
        }
        catch (Exception ex)
        {
            // Exceptions from the client, site or mail steps are reported here, and the method
            // still returns ItemToEdit.
            NotifyError($"Erreur lors de la préparation de l'email : {ex.Message}");
        }

        return (ItemToEdit);
    }
}
