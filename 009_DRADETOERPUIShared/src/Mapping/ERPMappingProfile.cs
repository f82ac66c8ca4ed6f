using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.UI.Core.Mapping;
using Mapster;
using static DRADETO.ERP.Shared.Enums;

namespace DRADETO.ERP.UI.Shared.Mapping
{
    /// <summary>
    /// Mappings Mapster de l'ERP entre les DTO partagés et les modèles éditables B* ;
    /// seuls les couples dont les noms diffèrent sont déclarés, les autres suivent la convention.
    /// </summary>
    public class ERPMappingProfile : BaseMappingProfile
    {
        public override void Register(TypeAdapterConfig config)
        {
            base.Register(config);

            // Membres propres à l'écran (calculés ou sélections) : aucune source côté serveur.
            config.NewConfig<ClientContactToEdit, BClientContactToEdit>().Ignore(dest => dest.Id);
            config.NewConfig<SiteContactToEdit, BSiteContactToEdit>().Ignore(dest => dest.Id);
            config.NewConfig<ClientToEdit, BClientToEdit>().Ignore(dest => dest.IsPro, dest => dest.IsParticulier);
            config.NewConfig<ContactToEdit, BContactToEdit>().Ignore(dest => dest.IsAutre);
            config.NewConfig<DepartementConfigurationToEdit, BDepartementConfigurationToEdit>().Ignore(dest => dest.HexColorModified);
            config.NewConfig<DevisToEdit, BDevisToEdit>().Ignore(dest => dest.SelectedClient_Contractant, dest => dest.SelectedClient_Facture, dest => dest.SelectedSite,
                dest => dest.TotalHT_Options, dest => dest.TotalTVA_Options, dest => dest.TotalTTC_Options,
                dest => dest.TotalHT_SansOptions, dest => dest.TotalTVA_SansOptions, dest => dest.TotalTTC_SansOptions);
            config.NewConfig<FactureToEdit, BFactureToEdit>().Ignore(dest => dest.SelectedClient, dest => dest.SelectedContract, dest => dest.SelectedSite);
            config.NewConfig<BFactureToEdit, FactureToEdit>().Ignore(dest => dest.EbpId, dest => dest.DealId, dest => dest.ChorusDateIntegration);
            config.NewConfig<InterventionToEdit, BInterventionToEdit>().Ignore(dest => dest.Intervention_Terminee);
            config.NewConfig<InterventionToPlan, BInterventionToPlan>().Ignore(dest => dest.Intervention_Terminee, dest => dest.HexColorSite, dest => dest.HexColorClient);
            config.NewConfig<SiteToEdit, BSiteToEdit>().Ignore(dest => dest.SiteOrClientLatitude, dest => dest.SiteOrClientLongitude);
            // Couples imbriqués (adresses d'un client, lignes de devis et de facture, appartenances d'un utilisateur).
            config.NewConfig<ClientAdresseToEdit, BClientAdresseToEdit>().Ignore(dest => dest.Id);
            config.NewConfig<DevisLigneToEdit, BDevisLigneToEdit>().Ignore(dest => dest.SelectedVatRate, dest => dest.IsIncludedInTotal, dest => dest.IsIncludedInOption, dest => dest.IsLineLevelTextOverridden);
            config.NewConfig<FactureLigneToEdit, BFactureLigneToEdit>().Ignore(dest => dest.SelectedArticle, dest => dest.SelectedVatRate, dest => dest.IsLineLevelTextOverridden);
            config.NewConfig<AppUserMembershipToEdit, BAppUserMembershipToEdit>().Ignore(dest => dest.Parent);
            // Mouvement de stock : le statut du serveur est remis en dernier, les lignes mappées avant le type l'ayant recalculé.
            config.NewConfig<StockMovementToEdit, BStockMovementToEdit>().AfterMapping((src, dest) => dest.ForceStatus(src.Status));

            // Groupes : le masque de droits du serveur devient l'arbre de catégories éditable, et inversement.
            config.NewConfig<AppUserGroupToEdit, BAppUserGroupToEdit>()
                .Map(dest => dest.RightCategories, src => RightCategoriesFromLong(src.AccessRights));
            config.NewConfig<BAppUserGroupToEdit, AppUserGroupToEdit>()
                .Map(dest => dest.AccessRights, src => RightCategoriesToLong(src.RightCategories));

            // Une ligne de liste (recherche) n'a pas le contenu de l'état ; la fiche complète l'a.
            config.NewConfig<AppCompanyReportToList, BAppCompanyReportToEdit>()
                .Map(dest => dest.Report_Data, src => src is AppCompanyReportToEdit ? ((AppCompanyReportToEdit)src).ReportData : null);
            config.NewConfig<BAppCompanyReportToEdit, AppCompanyReportToEdit>()
                .Map(dest => dest.ReportData, src => src.Report_Data);
        }
    }
}
