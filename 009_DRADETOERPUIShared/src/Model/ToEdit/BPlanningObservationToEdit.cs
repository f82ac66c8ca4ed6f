/*
 * Editable model of a dated planning observation for a company; the toolkit turns each field into
 * a public property that raises change notifications for binding, and ToList turns the current
 * values into a list-row object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Fenvanex.Framework.Net.UI.Core.Model;
using DRADETO.ERP.Shared.Model;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BPlanningObservationToEdit : Fenvanex.Framework.Net.UI.Core.Model.BObjectWithId
    {
        [ObservableProperty]
        private int? companyId;
        [ObservableProperty]
        private DateOnly? dateObservation;
        [ObservableProperty]
        private string? observations;

        /// <summary>
        /// Copies the current values; an Id without a value becomes its default, 0 for an int?.
        /// </summary>
        public PlanningObservationToList ToList()
        {
            return new PlanningObservationToList()
            {
                Id = this.Id.GetValueOrDefault(),
                CompanyId = CompanyId,
                DateObservation = DateObservation,
                Observations = Observations
            };
        }
    }
}
