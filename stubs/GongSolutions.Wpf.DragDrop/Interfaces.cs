// Stand-in for GongSolutions.Wpf.DragDrop: what a drag source and a drop target handler receive.
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>Marker drawn on the drop target while dragging over it.</summary>
    public enum DropTargetAdorners
    {
        /// <summary>Nothing drawn.</summary>
        None,
        /// <summary>A frame around the target item (or the whole target).</summary>
        Highlight,
        /// <summary>A line where the data would be inserted, before or after the target item.</summary>
        Insert
    }

    /// <summary>A drag started on a drag source.</summary>
    public interface IDragInfo
    {
        /// <summary>The item the drag started on (the item of the container under the pointer, or the element's data context).</summary>
        object SourceItem { get; }
        /// <summary>What is dragged; null cancels the drag.</summary>
        object Data { get; set; }
    }

    /// <summary>A drag over (or a drop on) a drop target.</summary>
    public interface IDropInfo
    {
        /// <summary>The dragged data: that of a drag started here, or the raw data object of a drag from elsewhere (files...).</summary>
        object Data { get; }
        /// <summary>The drag started by a drag source of this application, or null.</summary>
        IDragInfo DragInfo { get; }
        /// <summary>The item of the target's container under the pointer, or null.</summary>
        object TargetItem { get; }
        /// <summary>The data context of the innermost element under the pointer.</summary>
        object VisualTargetItem { get; }
        /// <summary>The items of the target items control, or null.</summary>
        IEnumerable TargetCollection { get; }
        /// <summary>Effects allowed for the drop (None by default: the handler sets them in DragOver).</summary>
        DragDropEffects Effects { get; set; }
        DropTargetAdorners DropTargetAdorner { get; set; }
        /// <summary>Set by the handler to leave the event to the elements above.</summary>
        bool NotHandled { get; set; }
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    public interface IDragSource
    {
        /// <summary>Decides what is dragged; by default the source item itself (already in Data).</summary>
        void StartDrag(IDragInfo dragInfo) { }
    }

    internal sealed class DragInfo : IDragInfo
    {
        public object SourceItem { get; init; }
        public object Data { get; set; }
    }

    internal sealed class DropInfo : IDropInfo
    {
        public object Data { get; init; }
        public IDragInfo DragInfo { get; init; }
        public object TargetItem { get; init; }
        public object VisualTargetItem { get; init; }
        public IEnumerable TargetCollection { get; init; }
        public DragDropEffects Effects { get; set; } = DragDropEffects.None;
        public DropTargetAdorners DropTargetAdorner { get; set; }
        public bool NotHandled { get; set; }
        /// <summary>The container of TargetItem, where the adorner is drawn.</summary>
        public FrameworkElement TargetContainer { get; init; }
        public bool InsertAfter { get; init; }
    }
}
