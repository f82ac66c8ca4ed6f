/*
 * Holds one intervention piece placed in the planner grid at a row, column and column span, with
 * flags telling whether it continues from a previous piece or into a next one. From those flags
 * the constructor derives rounded corners only on the piece's free ends.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// Modèle de vue pour une intervention positionnée dans le planning
    /// </summary>
    public class PlannerInterventionViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        public BInterventionToPlan Intervention { get; }
        public SiteToList Site => Intervention.Site;
        public int Column { get; }
        public int ColumnSpan { get; }
        public int Row { get; }
        public bool ContinuesFromPrevious { get; }
        public bool ContinuesToNext { get; }

        public CornerRadius CornerRadius { get; }

        /// <summary>
        /// Starts true, so a new piece shows highlighted; SetProperty raises a change notification
        /// only when the value differs.
        /// </summary>
        private bool _isHighlighted = true;
        public bool IsHighlighted
        {
            get => _isHighlighted;
            set => SetProperty(ref _isHighlighted, value);
        }

        public PlannerInterventionViewModel(BInterventionToPlan intervention, int column, int columnSpan, int row,
            bool continuesFromPrev, bool continuesToNext)
        {
            Intervention = intervention;
            Column = column;
            ColumnSpan = columnSpan;
            Row = row;
            ContinuesFromPrevious = continuesFromPrev;
            ContinuesToNext = continuesToNext;

            double leftRadius = continuesFromPrev ? 0 : 4;
            double rightRadius = continuesToNext ? 0 : 4;
            // WPF order is top-left, top-right, bottom-right, bottom-left: a piece continuing from
            // the previous one gets (0,4,4,0), square on its left side where it joins its
            // neighbour.
            CornerRadius = new CornerRadius(leftRadius, rightRadius, rightRadius, leftRadius);
        }
    }
}
