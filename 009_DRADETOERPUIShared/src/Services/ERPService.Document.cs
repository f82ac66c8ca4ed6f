using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Fenvanex.Framework.Net.UI.Core.Model;
using Mapster;
using static DRADETO.ERP.Shared.Enums;
using R = DRADETO.ERP.Shared.ERPRoutes;

namespace DRADETO.ERP.UI.Shared.Services
{
    public partial class ERPService
    {
        // ---- Devis ----

        public Task<ApiResult<DevisSearchResponse?>> Devis_SearchAsync(DevisSearchRequest request, CancellationToken cancelToken)
            => Post<DevisSearchResponse?>(R.DevisController, R.Devis_Search, request, cancelToken);

        public Task<ApiResult<BDevisToEdit?>> Devis_GetForEditAsync(int devisId)
            => GetForEdit<DevisToEdit, BDevisToEdit>(R.DevisController, R.Devis_GetForEdit, new() { [nameof(devisId)] = devisId });

        public Task<ApiResult<int?>> Devis_EditAsync(BDevisToEdit devis)
            => Post<int?>(R.DevisController, R.Devis_Edit, devis.Adapt<DevisToEdit>());

        public Task<ApiResult<bool>> Devis_SetStatutAsync(int devisId, StatutDevis statut, DateTime statutDate)
            => Post<bool>(R.DevisController, R.Devis_SetStatut, new DevisSetStatutRequest(devisId, statut, statutDate));

        public Task<ApiResult<DevisGetInterventionsIdsResponse?>> Devis_GetInterventionsIds(DevisGetInterventionsIdsRequest request, CancellationToken cancelToken)
            => Post<DevisGetInterventionsIdsResponse?>(R.DevisController, R.Devis_GetInterventionsIds, request, cancelToken);

        public Task<ApiResult<DevisGenerateResponse?>> Devis_GenerateAsync(BDevisToEdit devis)
            => Post<DevisGenerateResponse?>(R.DevisController, R.Devis_Generate, new DevisGenerateRequest { ItemToSave = devis.Adapt<DevisToEdit>() });

        public Task<ApiResult<DevisPrintPreviewResponse?>> Devis_PrintPreviewAsync(BDevisToEdit devis, bool isDuplicata = false, bool sansPrix = false)
            => Post<DevisPrintPreviewResponse?>(R.DevisController, R.Devis_PrintPreview,
                new DevisPrintPreviewRequest { ItemToPrint = devis.Adapt<DevisToEdit>(), IsDuplicata = isDuplicata, SansPrix = sansPrix });

        public Task<ApiResult<ERPAppFileToList?>> Devis_GetMainPdfAsync(int devisId, string numeroDoc)
            => Get<ERPAppFileToList?>(R.DevisController, R.Devis_GetOriginalPdf, new() { [nameof(devisId)] = devisId, [nameof(numeroDoc)] = numeroDoc });

        // ---- Commandes fournisseur ----

        public Task<ApiResult<DevisCommandsSearchResponse?>> DevisCommands_SearchAsync(DevisCommandsSearchRequest request, CancellationToken cancelToken)
            => Post<DevisCommandsSearchResponse?>(R.DevisController, R.DevisCommands_Search, request, cancelToken);

        // ---- Facture ----

        public Task<ApiResult<FactureSearchResponse?>> Facture_SearchAsync(FactureSearchRequest request, CancellationToken cancelToken)
            => Post<FactureSearchResponse?>(R.FactureController, R.Facture_Search, request, cancelToken);

        public Task<ApiResult<BFactureToEdit?>> Facture_GetForEditAsync(int factureId)
            => GetForEdit<FactureToEdit, BFactureToEdit>(R.FactureController, R.Facture_GetForEdit, new() { [nameof(factureId)] = factureId });

        public Task<ApiResult<int?>> Facture_EditAsync(BFactureToEdit facture)
            => Post<int?>(R.FactureController, R.Facture_Edit, facture.Adapt<FactureToEdit>());

        public Task<ApiResult<bool>> Facture_LinkFileAsync(int factureId, int appFileId)
            => PostQuery<bool>(R.FactureController, R.Facture_LinkFile, new() { [nameof(factureId)] = factureId, [nameof(appFileId)] = appFileId });

        public Task<ApiResult<bool>> Facture_UnlinkFileAsync(int factureId, int appFileId)
            => PostQuery<bool>(R.FactureController, R.Facture_UnlinkFile, new() { [nameof(factureId)] = factureId, [nameof(appFileId)] = appFileId });

        public Task<ApiResult<FactureGenerateResponse?>> Facture_GenerateAsync(BFactureToEdit facture)
            => Post<FactureGenerateResponse?>(R.FactureController, R.Facture_Generate, new FactureGenerateRequest { ItemToSave = facture.Adapt<FactureToEdit>() });

        public Task<ApiResult<bool>> Facture_SubmitChorusAsync(int factureId)
            => PostQuery<bool>(R.FactureController, R.Facture_SubmitChorus, new() { [nameof(factureId)] = factureId });

        public Task<ApiResult<string?>> Facture_UpdateChorusStatusAsync(int factureId)
            => PostQuery<string?>(R.FactureController, R.Facture_UpdateChorusStatus, new() { [nameof(factureId)] = factureId });

        public Task<ApiResult<FacturePrintPreviewResponse?>> Facture_PrintPreviewAsync(BFactureToEdit facture)
            => Post<FacturePrintPreviewResponse?>(R.FactureController, R.Facture_PrintPreview, new FacturePrintPreviewRequest { ItemToPrint = facture.Adapt<FactureToEdit>() });

        public Task<ApiResult<ERPAppFileToList?>> Facture_GetMainPdfAsync(int factureId, string numeroDoc)
            => Get<ERPAppFileToList?>(R.FactureController, R.Facture_GetOriginalPdf, new() { [nameof(factureId)] = factureId, [nameof(numeroDoc)] = numeroDoc });

        // ---- Règlement ----

        public Task<ApiResult<ReglementSearchResponse>> Reglement_SearchAsync(ReglementSearchRequest request, CancellationToken cancelToken)
            => Post<ReglementSearchResponse>(R.ReglementController, R.Reglement_Search, request, cancelToken);

        public Task<ApiResult<BReglementToEdit>> Reglement_GetForEditAsync(int reglementId)
            => GetForEdit<ReglementToEdit, BReglementToEdit>(R.ReglementController, R.Reglement_GetForEdit, new() { [nameof(reglementId)] = reglementId });

        public Task<ApiResult<int?>> Reglement_EditAsync(BReglementToEdit reglement)
            => Post<int?>(R.ReglementController, R.Reglement_Edit, reglement.Adapt<ReglementToEdit>());

        // ---- Relances et leurs paramètres ----

        public async Task<ApiResult<List<BRelanceToEdit>?>> Relance_SearchByFactureAsync(int factureId)
            => Select(await Get<List<RelanceToEdit>>(R.RelanceController, R.Relance_SearchByFacture, new() { [nameof(factureId)] = factureId }),
                d => d.Adapt<List<BRelanceToEdit>>());

        public Task<ApiResult<BRelanceToEdit?>> Relance_GetForEditAsync(int factureId, int relanceParametresId)
            => GetForEdit<RelanceToEdit, BRelanceToEdit>(R.RelanceController, R.Relance_GetForEdit,
                new() { [nameof(factureId)] = factureId, [nameof(relanceParametresId)] = relanceParametresId });

        public Task<ApiResult<int?>> Relance_EditAsync(BRelanceToEdit relance)
            => Post<int?>(R.RelanceController, R.Relance_Edit, relance.Adapt<RelanceToEdit>());

        public Task<ApiResult<RelanceGenerateResponse?>> Relance_GeneratePdfAsync(RelanceGenerateRequest request)
            => Post<RelanceGenerateResponse?>(R.RelanceController, R.Relance_GeneratePdf, request);

        public async Task<ApiResult<List<BRelanceParametresToEdit>?>> RelanceParametres_GetAllAsync()
            => Select(await Get<List<RelanceParametresToEdit>>(R.RelanceController, R.RelanceParametres_GetAll), d => d.Adapt<List<BRelanceParametresToEdit>>());

        public Task<ApiResult<int?>> RelanceParametres_EditAsync(BRelanceParametresToEdit parametres)
            => Post<int?>(R.RelanceController, R.RelanceParametres_Edit, parametres.Adapt<RelanceParametresToEdit>());

        // ---- Export comptable ----

        public Task<ApiResult<ExportComptaSearchResponse?>> ExportCompta_SearchAsync(ExportComptaSearchRequest request, CancellationToken cancelToken)
            => Post<ExportComptaSearchResponse?>(R.ExportComptaController, R.ExportCompta_Search, request, cancelToken);

        public Task<ApiResult<int?>> ExportCompta_ExportFacturesAsync(ExportComptaExportFacturesRequest request)
            => Post<int?>(R.ExportComptaController, R.ExportCompta_ExportFactures, request);

        public Task<ApiResult<List<ExportComptaDocumentToList>?>> ExportCompta_GetDocumentsAsync(int exportId)
            => Get<List<ExportComptaDocumentToList>?>(R.ExportComptaController, R.ExportCompta_GetDocuments, new() { [nameof(exportId)] = exportId });
    }
}
