/*
 * A paging bar with no code of its own; the default style, set in the static constructor, draws it
 * from these properties. PageNumber and PageSize bind two-way by default, so choices made in the
 * template flow back to the source. PageTotal, the page-size list and both texts are display-only
 * inputs. Nothing here executes PageChangedCommand, and no value is checked against another, so
 * keeping PageNumber within 1..PageTotal is left to whoever sets it.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fenvanex.Framework.Net.UI.WPF.Controls
{
    public class ListPaginator : Control
    {
        /// <summary>
        /// Starts at 1, matching PageTotal's default of 1, so a paginator with no bindings shows
        /// page one of one.
        /// </summary>
        public static readonly DependencyProperty PageNumberProperty =
            DependencyProperty.Register(nameof(PageNumber), typeof(int), typeof(ListPaginator),
                new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty PageTotalProperty =
            DependencyProperty.Register(nameof(PageTotal), typeof(int), typeof(ListPaginator), new PropertyMetadata(1));

        /// <summary>
        /// Defaults to 50. Nothing ties it to AvailablePageSizes, so a value missing from that list
        /// is kept as given.
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.Register(nameof(PageSize), typeof(int), typeof(ListPaginator),
                new FrameworkPropertyMetadata(50, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// An untyped IEnumerable with a null default; its items are used only by the template.
        /// </summary>
        public static readonly DependencyProperty AvailablePageSizesProperty =
            DependencyProperty.Register(nameof(AvailablePageSizes), typeof(IEnumerable), typeof(ListPaginator), new PropertyMetadata(null));

        public static readonly DependencyProperty SummaryTextProperty =
            DependencyProperty.Register(nameof(SummaryText), typeof(string), typeof(ListPaginator), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SelectedItemsTextProperty =
             DependencyProperty.Register(nameof(SelectedItemsText), typeof(string), typeof(ListPaginator), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Registered with no metadata, so it is null unless bound; the class only stores it.
        /// </summary>
        public static readonly DependencyProperty PageChangedCommandProperty =
            DependencyProperty.Register(nameof(PageChangedCommand), typeof(ICommand), typeof(ListPaginator));

        public int PageNumber
        {
            get => (int)GetValue(PageNumberProperty);
            set => SetValue(PageNumberProperty, value);
        }

        public int PageTotal
        {
            get => (int)GetValue(PageTotalProperty);
            set => SetValue(PageTotalProperty, value);
        }

        public int PageSize
        {
            get => (int)GetValue(PageSizeProperty);
            set => SetValue(PageSizeProperty, value);
        }

        public IEnumerable AvailablePageSizes
        {
            get => (IEnumerable)GetValue(AvailablePageSizesProperty);
            set => SetValue(AvailablePageSizesProperty, value);
        }

        public string SummaryText
        {
            get => (string)GetValue(SummaryTextProperty);
            set => SetValue(SummaryTextProperty, value);
        }

        public string SelectedItemsText
        {
            get => (string)GetValue(SelectedItemsTextProperty);
            set => SetValue(SelectedItemsTextProperty, value);
        }

        public ICommand PageChangedCommand
        {
            get => (ICommand)GetValue(PageChangedCommandProperty);
            set => SetValue(PageChangedCommandProperty, value);
        }

        static ListPaginator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ListPaginator), new FrameworkPropertyMetadata(typeof(ListPaginator)));
        }
    }
}
