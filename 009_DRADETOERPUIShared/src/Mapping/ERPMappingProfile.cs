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
