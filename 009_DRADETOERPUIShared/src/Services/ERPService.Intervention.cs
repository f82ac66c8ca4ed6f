using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Fenvanex.Framework.Net.UI.Core.Model;
using Mapster;
using R = DRADETO.ERP.Shared.ERPRoutes;

namespace DRADETO.ERP.UI.Shared.Services
{
    public partial class ERPService
    {
        // ---- Intervention ----

        public Task<ApiResult<InterventionSearchResponse?>> Interventions_Search(InterventionSearchRequest searchRequest, CancellationToken cancelToken)
            => Post<InterventionSearchResponse?>(R.InterventionController, R.Interventions_Search, searchRequest, cancelToken);

        public Task<ApiResult<BInterventionToEdit?>> Intervention_GetForEditAsync(int interventionId)
            => GetForEdit<InterventionToEdit, BInterventionToEdit>(R.InterventionController, R.Intervention_GetForEdit, new() { [nameof(interventionId)] = interventionId });

        public Task<ApiResult<int?>> Intervention_EditAsync(BInterventionToEdit intervention)
            => Post<int?>(R.InterventionController, R.Intervention_Edit, intervention.Adapt<InterventionToEdit>());

        public Task<ApiResult<InterventionPrintResponse?>> Intervention_PrintAsync(BInterventionToEdit intervention, int companyId)
            => Post<InterventionPrintResponse?>(R.InterventionController, R.Intervention_Print,
                new InterventionPrintRequest { ItemToPrint = intervention.Adapt<InterventionToEdit>(), CompanyId = companyId });

        public Task<ApiResult<InterventionGenerateResponse?>> Intervention_GenerateAsync(BInterventionToEdit intervention, int companyId)
            => Post<InterventionGenerateResponse?>(R.InterventionController, R.Intervention_Generate,
                new InterventionGenerateRequest { ItemToSave = intervention.Adapt<InterventionToEdit>(), CompanyId = companyId });

        public Task<ApiResult<int?>> Intervention_CreateFactureAsync(int interventionId, int? companyId = null, CancellationToken cancelToken = default)
            => Post<int?>(R.InterventionController, R.Intervention_CreateFacture,
                new InterventionCreateFactureRequest { InterventionId = interventionId, CompanyId = companyId }, cancelToken);

        // ---- Interventions à planifier ----

        public async Task<ApiResult<BInterventionToPlanSearchResponse?>> InterventionsToPlan_Search(InterventionToPlanSearchRequest searchRequest, CancellationToken cancelToken)
            => Select(await Post<InterventionToPlanSearchResponse>(R.InterventionController, R.InterventionsToPlan_Search, searchRequest, cancelToken),
                d => d.Adapt<BInterventionToPlanSearchResponse>());

        public Task<ApiResult<BInterventionToPlan?>> InterventionToPlan_GetForEditAsync(int interventionId)
            => GetForEdit<InterventionToPlan, BInterventionToPlan>(R.InterventionController, R.InterventionToPlan_GetForEdit, new() { [nameof(interventionId)] = interventionId });

        public Task<ApiResult<int?>> InterventionToPlan_EditAsync(BInterventionToPlan intervention)
            => Post<int?>(R.InterventionController, R.InterventionToPlan_Edit, intervention.Adapt<InterventionToPlan>());

        // ---- Cloches et paratonnerres d'une intervention ----

        /// <summary>Liste vide si l'appel échoue (l'échec est journalisé).</summary>
        public async Task<List<BInterventionClocheToEdit?>> InterventionCloche_GetAllForEditAsync(int siteId, int? interventionId, CancellationToken cancelToken)
            => (await Post<InterventionCloche_GetAllForEditResponse>(R.InterventionController, R.InterventionCloche_GetAllForEdit,
                new InterventionCloche_GetAllForEditRequest { SiteId = siteId, InterventionId = interventionId }, cancelToken))
                .Data?.Items?.Select(c => TryMap<InterventionClocheToEdit, BInterventionClocheToEdit>(c, nameof(InterventionCloche_GetAllForEditAsync))).ToList() ?? [];

        public Task<ApiResult<int?>> InterventionCloche_EditAsync(BInterventionClocheToEdit interventionCloche)
            => Post<int?>(R.InterventionController, R.InterventionCloche_Edit, interventionCloche.Adapt<InterventionClocheToEdit>());

        public Task<ApiResult<BInterventionParatonnerreToEdit?>> InterventionParatonnerre_GetForEditAsync(int? interventionId, int paratonnerreId)
            => GetForEdit<InterventionParatonnerreToEdit, BInterventionParatonnerreToEdit>(R.InterventionController, R.InterventionParatonnerre_GetForEdit,
                new() { [nameof(interventionId)] = interventionId, [nameof(paratonnerreId)] = paratonnerreId });

        public Task<ApiResult<int?>> InterventionParatonnerre_EditAsync(BInterventionParatonnerreToEdit interventionParatonnerre)
            => Post<int?>(R.InterventionController, R.InterventionParatonnerre_Edit, interventionParatonnerre.Adapt<InterventionParatonnerreToEdit>());

        public Task<ApiResult<InterventionParatonnerrePrintResponse?>> InterventionParatonnerre_PrintAsync(BInterventionParatonnerreToEdit interventionParatonnerre, DateOnly? dateIntervention, int? utilisateurId, int companyId)
            => Post<InterventionParatonnerrePrintResponse?>(R.InterventionController, R.InterventionParatonnerre_Print, new InterventionParatonnerrePrintRequest
            { ItemToPrint = interventionParatonnerre.Adapt<InterventionParatonnerreToEdit>(), DateIntervention = dateIntervention, UtilisateurId = utilisateurId, CompanyId = companyId });

        public async Task<ApiResult<List<InterventionObservationToList>?>> InterventionsObservations_GetBySiteIdAsync(int siteId)
            => Select(await Get<InterventionsObservationSearchResponse>(R.InterventionController, R.InterventionsObservations_GetBySiteId, new() { [nameof(siteId)] = siteId }), d => d.Items);

        // ---- Observations de planning ----

        public Task<ApiResult<PlanningObservationSearchResponse?>> PlanningObservations_Search(PlanningObservationSearchRequest searchRequest, CancellationToken cancelToken)
            => Post<PlanningObservationSearchResponse?>(R.PlanningController, R.PlanningObservations_Search, searchRequest, cancelToken);

        public Task<ApiResult<BPlanningObservationToEdit?>> PlanningObservation_GetForEditAsync(int planningObservationId)
            => GetForEdit<PlanningObservationToEdit, BPlanningObservationToEdit>(R.PlanningController, R.PlanningObservation_GetForEdit,
                new() { [nameof(planningObservationId)] = planningObservationId });

        public Task<ApiResult<int?>> PlanningObservation_EditAsync(BPlanningObservationToEdit planningObservation)
            => Post<int?>(R.PlanningController, R.PlanningObservation_Edit, planningObservation.Adapt<PlanningObservationToEdit>());

        // ---- Contrats et types de contrat ----

        public Task<ApiResult<ContratSearchResponse?>> Contrats_Search(ContratSearchRequest searchRequest, CancellationToken cancelToken)
            => Post<ContratSearchResponse?>(R.ContratController, R.Contrats_Search, searchRequest, cancelToken);

        public Task<ApiResult<BContratToEdit?>> Contrat_GetForEditAsync(int contratId)
            => GetForEdit<ContratToEdit, BContratToEdit>(R.ContratController, R.Contrat_GetForEdit, new() { [nameof(contratId)] = contratId });

        public Task<ApiResult<int?>> Contrat_EditAsync(BContratToEdit contrat)
            => Post<int?>(R.ContratController, R.Contrat_Edit, contrat.Adapt<ContratToEdit>());

        public Task<ApiResult<TypeContratSearchResponse?>> TypesContrats_Search(TypeContratSearchRequest searchRequest, CancellationToken cancelToken)
            => Post<TypeContratSearchResponse?>(R.ContratController, R.TypesContrats_Search, searchRequest, cancelToken);

        public Task<ApiResult<BTypeContratToEdit?>> TypeContrat_GetForEditAsync(int typeContratId)
            => GetForEdit<TypeContratToEdit, BTypeContratToEdit>(R.ContratController, R.TypeContrat_GetForEdit, new() { [nameof(typeContratId)] = typeContratId });

        public Task<ApiResult<int?>> TypeContrat_EditAsync(BTypeContratToEdit typeContrat)
            => Post<int?>(R.ContratController, R.TypeContrat_Edit, typeContrat.Adapt<TypeContratToEdit>());

        public List<BTypeContratToEdit?> TryMapTypesContratsList(List<TypeContratToList> ribs)
            => ribs?.Select(t => TryMap<TypeContratToList, BTypeContratToEdit>(t, nameof(TryMapTypesContratsList))).ToList() ?? [];

        // ---- Statistiques ----

        public async Task<ApiResult<StatSiteToList>> StatsSitesAsync(StatsSitesRequest searchRequest, CancellationToken cancelToken)
            => Select(await Post<StatsSitesResponse>(R.StatsController, R.StatsSites, searchRequest, cancelToken), d => d.StatsSites);

        public async Task<ApiResult<StatInterventionCompanyToList>> StatsInterventionsCompanyAsync(StatsInterventionsCompanyRequest searchRequest, CancellationToken cancelToken)
            => Select(await Post<StatsInterventionsCompanyResponse>(R.StatsController, R.StatsInterventionsCompany, searchRequest, cancelToken), d => d.StatsInterventionsCompany);

        public async Task<ApiResult<StatInterventionUserToList>> StatsInterventionsUserAsync(StatsInterventionsUserRequest searchRequest, CancellationToken cancelToken)
            => Select(await Post<StatsInterventionsUserResponse>(R.StatsController, R.StatsInterventionsUser, searchRequest, cancelToken), d => d.StatsInterventionsUser);

        public async Task<ApiResult<StatFacturationToList>> StatsFacturationAsync(StatsFacturationRequest searchRequest, CancellationToken cancelToken)
            => Select(await Post<StatsFacturationResponse>(R.StatsController, R.StatsFacturation, searchRequest, cancelToken), d => d.StatsFacturation);
    }
}
