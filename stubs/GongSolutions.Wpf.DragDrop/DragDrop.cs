// Stand-in for GongSolutions.Wpf.DragDrop.DragDrop: attached properties making an element (an items control or any
// element) a drag source and/or a drop target, handled by the DragHandler/DropHandler set, or else by the element's
// data context when it implements IDragSource/IDropTarget.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        private const string DragInfoFormat = "GongSolutions.Wpf.DragDrop.DragInfo";

        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));
        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));
        public static readonly DependencyProperty DragHandlerProperty =
            DependencyProperty.RegisterAttached("DragHandler", typeof(IDragSource), typeof(DragDrop));
        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static bool GetIsDragSource(UIElement element) => (bool)element.GetValue(IsDragSourceProperty);
        public static void SetIsDragSource(UIElement element, bool value) => element.SetValue(IsDragSourceProperty, value);
        public static bool GetIsDropTarget(UIElement element) => (bool)element.GetValue(IsDropTargetProperty);
        public static void SetIsDropTarget(UIElement element, bool value) => element.SetValue(IsDropTargetProperty, value);
        public static IDragSource GetDragHandler(UIElement element) => (IDragSource)element.GetValue(DragHandlerProperty);
        public static void SetDragHandler(UIElement element, IDragSource value) => element.SetValue(DragHandlerProperty, value);
        public static IDropTarget GetDropHandler(UIElement element) => (IDropTarget)element.GetValue(DropHandlerProperty);
        public static void SetDropHandler(UIElement element, IDropTarget value) => element.SetValue(DropHandlerProperty, value);

        // Drag in preparation: where the mouse went down and on which item.
        private static Point _dragStart;
        private static DragInfo _pendingDrag;
        private static Adorner _dropAdorner;

        #region Drag source
        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement element) return;
            element.PreviewMouseLeftButtonDown -= Source_MouseDown;
            element.PreviewMouseMove -= Source_MouseMove;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += Source_MouseDown;
                element.PreviewMouseMove += Source_MouseMove;
            }
        }

        private static void Source_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var element = (UIElement)sender;
            _dragStart = e.GetPosition(element);
            var (item, _) = ItemUnder(element, e.OriginalSource as DependencyObject);
            _pendingDrag = item == null ? null : new DragInfo { SourceItem = item };
        }

        private static void Source_MouseMove(object sender, MouseEventArgs e)
        {
            var element = (UIElement)sender;
            if (_pendingDrag == null || e.LeftButton != MouseButtonState.Pressed) return;
            var delta = e.GetPosition(element) - _dragStart;
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance) return;

            var dragInfo = _pendingDrag;
            _pendingDrag = null;
            // Several selected items, the dragged one among them, are dragged together.
            var selected = (element as ListBox)?.SelectedItems ?? (element as DataGrid)?.SelectedItems;
            dragInfo.Data = selected != null && selected.Count > 1 && selected.Contains(dragInfo.SourceItem)
                ? selected.Cast<object>().ToList()
                : dragInfo.SourceItem;
            var handler = GetDragHandler(element) ?? (element as FrameworkElement)?.DataContext as IDragSource;
            handler?.StartDrag(dragInfo);
            if (dragInfo.Data == null) return;

            var data = new DataObject(DragInfoFormat, dragInfo);
            // The stub always offers Copy, Move and Link; in the library the drag info carries
            // Effects chosen by the drag handler, and the drag starts only when they are not None.
            System.Windows.DragDrop.DoDragDrop(element, data, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
        }
        #endregion

        #region Drop target
        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement element) return;
            element.DragEnter -= Target_DragEnter;
            element.DragOver -= Target_DragOver;
            element.DragLeave -= Target_DragLeave;
            element.Drop -= Target_Drop;
            element.AllowDrop = (bool)e.NewValue;
            if ((bool)e.NewValue)
            {
                element.DragEnter += Target_DragEnter;
                element.DragOver += Target_DragOver;
                element.DragLeave += Target_DragLeave;
                element.Drop += Target_Drop;
            }
        }

        private static IDropTarget DropHandler(UIElement element)
            => GetDropHandler(element) ?? (element as FrameworkElement)?.DataContext as IDropTarget;

        private static DropInfo CreateDropInfo(UIElement element, DragEventArgs e)
        {
            var dragInfo = e.Data.GetDataPresent(DragInfoFormat) ? e.Data.GetData(DragInfoFormat) as DragInfo : null;
            var (item, container) = ItemUnder(element, e.OriginalSource as DependencyObject, true);
            var itemsControl = element as ItemsControl;
            return new DropInfo
            {
                DragInfo = dragInfo,
                Data = dragInfo != null ? dragInfo.Data : e.Data,
                TargetItem = container != null ? item : null,
                VisualTargetItem = (e.OriginalSource as FrameworkElement)?.DataContext ?? (e.OriginalSource as FrameworkContentElement)?.DataContext,
                TargetCollection = itemsControl == null ? null : (IEnumerable)itemsControl.ItemsSource ?? itemsControl.Items,
                TargetContainer = container,
                InsertAfter = container != null && e.GetPosition(container).Y > container.ActualHeight / 2
            };
        }

        private static void Target_DragOver(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            var handler = DropHandler(element);
            // With no DropHandler set and no IDropTarget data context, the stub ignores the drag
            // and shows no adorner; the library instead falls back to its default drop handler,
            // which inserts the dragged items into the target collection.
            if (handler == null) return;
            var dropInfo = CreateDropInfo(element, e);
            handler.DragOver(dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = !dropInfo.NotHandled;
            ShowAdorner(element, dropInfo);
        }

        // DragEnter and Drop stay unhandled, so the target element's own DragEnter/Drop handlers (highlighting) still run.
        private static void Target_DragEnter(object sender, DragEventArgs e)
        {
            var handled = e.Handled;
            Target_DragOver(sender, e);
            e.Handled = handled;
        }

        private static void Target_DragLeave(object sender, DragEventArgs e) => RemoveAdorner();

        private static void Target_Drop(object sender, DragEventArgs e)
        {
            RemoveAdorner();
            var element = (UIElement)sender;
            var handler = DropHandler(element);
            // Same rule as in DragOver: without a handler the drop does nothing here, where the
            // library's default drop handler would insert the items.
            if (handler == null) return;
            var dropInfo = CreateDropInfo(element, e);
            handler.Drop(dropInfo);
        }
        #endregion

        /// <summary>
        /// Item under the pointer: the item of the items control's container holding the element hit, or else the data
        /// context of the element hit (of the source itself for a drag source).
        /// </summary>
        private static (object item, FrameworkElement container) ItemUnder(UIElement element, DependencyObject hit, bool forDrop = false)
        {
            if (element is ItemsControl itemsControl && hit != null
                && ItemsControl.ContainerFromElement(itemsControl, hit) is FrameworkElement container)
            {
                return (itemsControl.ItemContainerGenerator.ItemFromContainer(container), container);
            }
            if (forDrop) return (null, null);
            return ((hit as FrameworkElement)?.DataContext ?? (element as FrameworkElement)?.DataContext, null);
        }

        #region Adorners
        private static void ShowAdorner(UIElement element, DropInfo dropInfo)
        {
            RemoveAdorner();
            if (dropInfo.DropTargetAdorner == DropTargetAdorners.None || dropInfo.Effects == DragDropEffects.None) return;
            UIElement target = dropInfo.TargetContainer ?? element;
            var layer = AdornerLayer.GetAdornerLayer(target);
            if (layer == null) return;
            _dropAdorner = new DropTargetAdorner(target, dropInfo.DropTargetAdorner, dropInfo.TargetContainer != null && dropInfo.InsertAfter);
            layer.Add(_dropAdorner);
        }

        private static void RemoveAdorner()
        {
            if (_dropAdorner == null) return;
            AdornerLayer.GetAdornerLayer(_dropAdorner.AdornedElement)?.Remove(_dropAdorner);
            _dropAdorner = null;
        }

        private sealed class DropTargetAdorner : Adorner
        {
            private static readonly Pen Pen = new(SystemColors.HighlightBrush, 2);
            private readonly DropTargetAdorners _kind;
            private readonly bool _after;

            public DropTargetAdorner(UIElement target, DropTargetAdorners kind, bool after) : base(target)
            {
                _kind = kind;
                _after = after;
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                var size = AdornedElement.RenderSize;
                if (_kind == DropTargetAdorners.Highlight)
                {
                    drawingContext.DrawRectangle(null, Pen, new Rect(size));
                }
                else
                {
                    double y = _after ? size.Height : 0;
                    drawingContext.DrawLine(Pen, new Point(0, y), new Point(size.Width, y));
                }
            }
        }
        #endregion
    }
}
