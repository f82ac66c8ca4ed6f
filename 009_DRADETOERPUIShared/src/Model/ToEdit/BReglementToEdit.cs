/*
 * Editable record holding nullable link ids plus a date, an amount, a flag and text fields; the
 * toolkit turns each backing field into a public property that raises change notifications for
 * data binding.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BReglementToEdit : Fenvanex.Framework.Net.UI.Core.Model.BObjectWithId
    {

        [ObservableProperty]
        private int? companyId;
        [ObservableProperty]
        private int? factureId;
        [ObservableProperty]
        private int? avoirId;
        [ObservableProperty]
        private int? ribId;
        /// <summary>
        /// Starts at today's local date at midnight, so a new instance never shows an empty date.
        /// </summary>
        [ObservableProperty]
        private DateTime dateReglement = DateTime.Today;
        [ObservableProperty]
        private decimal montant;
        [ObservableProperty]
        private bool estAutomatique;
        [ObservableProperty]
        private string? reference;
        [ObservableProperty]
        private string? commentaire;
        [ObservableProperty]
        private string? modeReglement;
    }
}
