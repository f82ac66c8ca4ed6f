using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.Shared.Model;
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

            // Membres calculés ou de sélection des modèles éditables, sans source dans les DTO : la desktop
            // exige une source pour chaque membre de destination (RequireDestinationMemberSource).
            config.NewConfig<AppUserMembershipToEdit, BAppUserMembershipToEdit>().Ignore(d => d.Parent);
            config.NewConfig<ClientAdresseToEdit, BClientAdresseToEdit>().Ignore(d => d.Id);
            config.NewConfig<ClientContactToEdit, BClientContactToEdit>().Ignore(d => d.Id);
            config.NewConfig<SiteContactToEdit, BSiteContactToEdit>().Ignore(d => d.Id);
            config.NewConfig<ClientToEdit, BClientToEdit>().Ignore(d => d.IsPro, d => d.IsParticulier);
            config.NewConfig<ContactToEdit, BContactToEdit>().Ignore(d => d.IsAutre);
            config.NewConfig<SiteToEdit, BSiteToEdit>().Ignore(d => d.SiteOrClientLatitude, d => d.SiteOrClientLongitude);
            config.NewConfig<DepartementConfigurationToEdit, BDepartementConfigurationToEdit>().Ignore(d => d.HexColorModified);
            config.NewConfig<DevisToEdit, BDevisToEdit>().Ignore(d => d.SelectedClient_Contractant, d => d.SelectedClient_Facture, d => d.SelectedSite,
                d => d.TotalHT_Options, d => d.TotalTVA_Options, d => d.TotalTTC_Options, d => d.TotalHT_SansOptions, d => d.TotalTVA_SansOptions, d => d.TotalTTC_SansOptions);
            config.NewConfig<DevisLigneToEdit, BDevisLigneToEdit>().Ignore(d => d.SelectedVatRate, d => d.IsIncludedInTotal, d => d.IsIncludedInOption, d => d.IsLineLevelTextOverridden);
            config.NewConfig<FactureToEdit, BFactureToEdit>().Ignore(d => d.SelectedClient, d => d.SelectedContract, d => d.SelectedSite);
            config.NewConfig<BFactureToEdit, FactureToEdit>().Ignore(d => d.EbpId, d => d.DealId, d => d.ChorusDateIntegration);
            config.NewConfig<FactureLigneToEdit, BFactureLigneToEdit>().Ignore(d => d.SelectedArticle, d => d.SelectedVatRate, d => d.IsLineLevelTextOverridden);
            config.NewConfig<InterventionToEdit, BInterventionToEdit>().Ignore(d => d.Intervention_Terminee);
            config.NewConfig<InterventionToPlan, BInterventionToPlan>().Ignore(d => d.Intervention_Terminee, d => d.HexColorSite, d => d.HexColorClient);
        }
    }
}
