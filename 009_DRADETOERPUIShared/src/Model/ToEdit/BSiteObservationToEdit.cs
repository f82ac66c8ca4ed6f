using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Fenvanex.Framework.Net.UI.Core.Model;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BSiteObservationToEdit : BObjectWithId
    {
        /// <summary>
        /// Site to what observartion is related
        /// </summary>
        [ObservableProperty]
        private int? siteId;

        /// <summary>
        /// User that made the observation
        /// </summary>
        [ObservableProperty]
        private int? userId;

        /// <summary>
        /// User's full name that made the observation (de-normalization for help to filter)
        /// </summary>
        [ObservableProperty]
        private string? userFullName;

        /// <summary>
        /// possible observation applied to the order
        /// </summary>
        [ObservableProperty]
        private string observation = string.Empty;

        /// <summary>
        /// Observation date
        /// </summary>
        [ObservableProperty]
        private DateTime dateObs = DateTime.Now;
    }
}
