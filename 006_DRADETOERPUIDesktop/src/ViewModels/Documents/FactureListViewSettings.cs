/*
 * Holds the invoice list's display state, meaning search text, date and due-date filter ranges,
 * status filters and page size.
 */
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.UI.Desktop.Controls;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents
{
    //L'état de l'affichage de la liste sera sauvegarder
    public class FactureListViewSettings : DesktopViewSettings
    {
        public string? SearchTerm { get; set; } = string.Empty;
        public DateTime? FiltreDateFrom { get; set; }
        public DateTime? FiltreDateTo { get; set; }

        public DateTime? FiltreEcheanceFrom { get; set; }
        public DateTime? FiltreEcheanceTo { get; set; }
        public List<Tuple<StatutFacture, bool>> AvailableStatuts { get; set; } = new();

        /// <summary>
        /// Nullable, so a value of null marks that no page size has been stored.
        /// </summary>
        public int? PageSize { get; set; }
    }
}
