/*
 * Editable link between a site, referenced only by Site_Id, and a contact held as a nested
 * editable object, with two flags and an active switch exposed as change-notifying properties for
 * binding.
 */
using System.ComponentModel.DataAnnotations;
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared;
using DRADETO.ERP.Shared.Model;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BSiteContactToEdit : Fenvanex.Framework.Net.UI.Core.Model.BObjectWithId
    {
        [ObservableProperty]
        private int? site_Id;
        [ObservableProperty]
        private BContactToEdit? contact;
        [ObservableProperty]
        private bool par_Defaut;
        [ObservableProperty]
        private bool a_Les_Clefs;

        [ObservableProperty]
        private bool isActive;
    }
}
