/*
 * Holds the editable values of one descent record as observable properties, which the toolkit's
 * source generator turns into public properties that raise change notifications for bound views,
 * and offers a JSON round-trip copy.
 */
using Fenvanex.Framework.Net.UI.Core.Model;

using DRADETO.ERP.Shared.Model.Enums;

using CommunityToolkit.Mvvm.ComponentModel;

using System.Collections.ObjectModel;
using System.Text.Json;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BParatonnerreDescenteToEdit : BObjectWithId
    {
        /// <summary>
        /// Starts true, so a freshly created instance counts as active until a caller clears it.
        /// </summary>
        [ObservableProperty]
        private bool isActive = true;

        [ObservableProperty]
        private int? paratonnerre_Id;

        [ObservableProperty]
        private int? ordre;

        [ObservableProperty]
        private string? numero;

        [ObservableProperty]
        private Enums.Index_Descente? index_Descente;

        /// <summary>
        /// May stay null; nothing here creates the collection.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<BConducteur_Nature_ToSelect>? conducteurNaturesList;

        [ObservableProperty]
        private bool joint_Controle;

        [ObservableProperty]
        private bool gaine_Protection;

        [ObservableProperty]
        private bool prise_Terre;

        [ObservableProperty]
        private decimal? prise_Terre_Valeur;

        [ObservableProperty]
        private bool regard_Visite;

        [ObservableProperty]
        private DateOnly? date_Valeur;

        [ObservableProperty]
        private bool descente_Presente;

        [ObservableProperty]
        private bool descente_A_Prevoir;

        [ObservableProperty]
        private Enums.Nature_Sol? nature_Sol;

        public BParatonnerreDescenteToEdit Clone()
        {
            // The serialize-then-deserialize round trip yields an independent copy, including a
            // new collection; a null result falls back to a default instance, so callers never
            // receive null.
            return JsonSerializer.Deserialize<BParatonnerreDescenteToEdit>(JsonSerializer.Serialize(this)) ?? new BParatonnerreDescenteToEdit();
        }
    }
}
