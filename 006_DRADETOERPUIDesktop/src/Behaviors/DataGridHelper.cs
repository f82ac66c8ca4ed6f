/*
 * Provides two opt-in attached properties for a DataGrid: one lets a single left click on an
 * editable cell start editing, the other selects all text in a cell's TextBox editor once editing
 * begins. Each property's change callback adds or removes one static event handler, so the
 * behaviour follows the current bool value, and setting it on anything other than a DataGrid does
 * nothing. The click handler climbs from the clicked element to its cell and row, selects and
 * focuses them, then asks the grid to begin editing. The edit handler defers the text selection
 * until the editor is ready.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Fenvanex.Framework.Net.UI.WPF.Extensions;

namespace DRADETO.ERP.UI.Desktop.Behaviors;

public static class DataGridHelper
{
    /// <summary>
    /// Defaults to false, and the callback only runs when the value actually changes, so setting
    /// true twice does not attach the handler twice.
    /// </summary>
    public static readonly DependencyProperty EnableSingleClickEditProperty =
        DependencyProperty.RegisterAttached(
            "EnableSingleClickEdit",
            typeof(bool),
            typeof(DataGridHelper),
            new PropertyMetadata(false, OnEnableSingleClickEditChanged));

    public static bool GetEnableSingleClickEdit(DependencyObject obj)
    {
        return (bool)obj.GetValue(EnableSingleClickEditProperty);
    }

    public static void SetEnableSingleClickEdit(DependencyObject obj, bool value)
    {
        obj.SetValue(EnableSingleClickEditProperty, value);
    }

    private static void OnEnableSingleClickEditChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is DataGrid grid)
        {
            if ((bool)e.NewValue)
            {
                grid.PreviewMouseLeftButtonDown += Grid_PreviewMouseLeftButtonDown;
            }
            else
            {
                grid.PreviewMouseLeftButtonDown -= Grid_PreviewMouseLeftButtonDown;
            }
        }
    }

    /// <summary>
    /// Uses the tunnelling Preview event, so it runs before the cell's own click handling; it never
    /// sets e.Handled, so the click still reaches the grid afterwards.
    /// </summary>
    private static void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is not DataGrid grid) return;

        DependencyObject originalSource = e.OriginalSource as DependencyObject;
        // Walks up until a DataGridCell is found or the tree runs out; a click outside any cell
        // ends with null and does nothing.
        while (originalSource != null && !(originalSource is DataGridCell))
        {
            // A FlowDocument is not a Visual, so VisualTreeHelper cannot give its parent; it goes
            // through the separate GetParent extension instead.
            if (originalSource is System.Windows.Documents.FlowDocument flowDoc)
            {
                originalSource = flowDoc.GetParent(true);
            }
            else
            {
                // Tries the logical parent first and falls back to the visual parent when there is
                // none, so elements inside templates still reach their cell.
                originalSource = LogicalTreeHelper.GetParent(originalSource) ?? VisualTreeHelper.GetParent(originalSource);
            }
        }

        // Cells already in edit mode or read-only are left alone, so a click inside an open editor
        // still moves its caret normally.
        if (originalSource is DataGridCell cell && !cell.IsEditing && !cell.IsReadOnly)
        {
            DependencyObject rowParent = cell;
            while (rowParent != null && !(rowParent is DataGridRow))
            {
                rowParent = VisualTreeHelper.GetParent(rowParent);
            }

            // Selecting the row's item first makes the clicked row the grid's current one before
            // BeginEdit runs.
            if (rowParent is DataGridRow row && grid.SelectedItem != row.Item)
            {
                grid.SelectedItem = row.Item;
            }

            if (!cell.IsFocused)
            {
                cell.Focus();
            }

            grid.BeginEdit(e);
        }
    }

    public static readonly DependencyProperty EnableAutoSelectAllProperty =
        DependencyProperty.RegisterAttached(
            "EnableAutoSelectAll",
            typeof(bool),
            typeof(DataGridHelper),
            new PropertyMetadata(false, OnEnableAutoSelectAllChanged));

    public static bool GetEnableAutoSelectAll(DependencyObject obj)
    {
        return (bool)obj.GetValue(EnableAutoSelectAllProperty);
    }

    public static void SetEnableAutoSelectAll(DependencyObject obj, bool value)
    {
        obj.SetValue(EnableAutoSelectAllProperty, value);
    }

    private static void OnEnableAutoSelectAllChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is DataGrid grid)
        {
            if ((bool)e.NewValue)
            {
                grid.PreparingCellForEdit += Grid_PreparingCellForEdit;
            }
            else
            {
                grid.PreparingCellForEdit -= Grid_PreparingCellForEdit;
            }
        }
    }

    private static void Grid_PreparingCellForEdit(object? sender, DataGridPreparingCellForEditEventArgs e)
    {
        var element = e.EditingElement;
        if (element == null) return;

        // Dispatch to UI thread priority ensures focus is set after the editor is fully rendered
        element.Dispatcher.BeginInvoke(new Action(() =>
        {
            if (element is TextBox textBox)
            {
                textBox.SelectAll();
                textBox.Focus();
            }
            else
            {
                // Fallback: search for a TextBox inside the editing element (e.g. inside a ContentControl)
                var innerTextBox = FindVisualChild<TextBox>(element);
                if (innerTextBox != null)
                {
                    innerTextBox.SelectAll();
                    innerTextBox.Focus();
                }
            }
        }), DispatcherPriority.Input);
    }

    /// <summary>
    /// Depth-first, pre-order search: each child is tested before its own descendants, and the
    /// first match in child order wins; returns null when nothing in the subtree matches.
    /// </summary>
    private static T? FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
    {
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
        {
            var child = VisualTreeHelper.GetChild(obj, i);
            if (child is T t)
            {
                return t;
            }
            var result = FindVisualChild<T>(child);
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }
}
