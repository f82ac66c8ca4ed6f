/*
 * Attached properties that restyle DataGrid columns and add mouse and editing behaviours to a
 * DataGrid. The five alignment and spacing properties are set on a DataGridColumn and all route
 * into one change handler. That handler rebuilds the header style and either the text element and
 * editing styles or the cell style, each new Style deriving from whatever style the column
 * currently has or from an application resource. Three more properties are set on the DataGrid
 * itself and subscribe or unsubscribe static handlers: running a command on a double-clicked row's
 * item, entering edit mode on a single left click, and selecting all text when a cell starts
 * editing. The handlers keep no state of their own and read everything back from the attached
 * properties and the element trees.
 */
using Fenvanex.Framework.Net.UI.WPF.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Fenvanex.Framework.Net.UI.WPF.Helpers;

public static class DataGridHelper
{
    /// <summary>
    /// Base alignment for both the header and the cells of a column. HeaderAlignment and
    /// CellAlignment override it separately, and when all three are null both parts fall back to
    /// Left.
    /// </summary>
    public static readonly DependencyProperty AlignmentProperty =
        DependencyProperty.RegisterAttached(
            "Alignment",
            typeof(ColumnAlignment?),
            typeof(DataGridHelper),
            new PropertyMetadata(null, OnColumnAlignmentChanged));

    public static readonly DependencyProperty HeaderAlignmentProperty =
        DependencyProperty.RegisterAttached(
            "HeaderAlignment",
            typeof(ColumnAlignment?),
            typeof(DataGridHelper),
            new PropertyMetadata(null, OnColumnAlignmentChanged));

    public static readonly DependencyProperty CellAlignmentProperty =
        DependencyProperty.RegisterAttached(
            "CellAlignment",
            typeof(ColumnAlignment?),
            typeof(DataGridHelper),
            new PropertyMetadata(null, OnColumnAlignmentChanged));

    /// <summary>
    /// Null means no explicit padding, so the automatic padding rules in ApplyHeaderStyle apply
    /// instead.
    /// </summary>
    public static readonly DependencyProperty HeaderPaddingProperty =
        DependencyProperty.RegisterAttached(
            "HeaderPadding",
            typeof(Thickness?),
            typeof(DataGridHelper),
            new PropertyMetadata(null, OnColumnAlignmentChanged));

    /// <summary>
    /// For text columns this becomes the Margin of the display TextBlock; for other columns it
    /// becomes the cell's Padding.
    /// </summary>
    public static readonly DependencyProperty CellMarginProperty =
        DependencyProperty.RegisterAttached(
            "CellMargin",
            typeof(Thickness?),
            typeof(DataGridHelper),
            new PropertyMetadata(null, OnColumnAlignmentChanged));

    public static ColumnAlignment? GetAlignment(DependencyObject obj) =>
        (ColumnAlignment?)obj.GetValue(AlignmentProperty);

    public static void SetAlignment(DependencyObject obj, ColumnAlignment? value) =>
        obj.SetValue(AlignmentProperty, value);

    public static ColumnAlignment? GetHeaderAlignment(DependencyObject obj) =>
        (ColumnAlignment?)obj.GetValue(HeaderAlignmentProperty);

    public static void SetHeaderAlignment(DependencyObject obj, ColumnAlignment? value) =>
        obj.SetValue(HeaderAlignmentProperty, value);

    public static ColumnAlignment? GetCellAlignment(DependencyObject obj) =>
        (ColumnAlignment?)obj.GetValue(CellAlignmentProperty);

    public static void SetCellAlignment(DependencyObject obj, ColumnAlignment? value) =>
        obj.SetValue(CellAlignmentProperty, value);

    public static Thickness? GetHeaderPadding(DependencyObject obj) =>
        (Thickness?)obj.GetValue(HeaderPaddingProperty);

    public static void SetHeaderPadding(DependencyObject obj, Thickness? value) =>
        obj.SetValue(HeaderPaddingProperty, value);

    public static Thickness? GetCellMargin(DependencyObject obj) =>
        (Thickness?)obj.GetValue(CellMarginProperty);

    public static void SetCellMargin(DependencyObject obj, Thickness? value) =>
        obj.SetValue(CellMarginProperty, value);

    /// <summary>
    /// Shared by all five column properties. On any element other than a DataGridColumn the value
    /// is stored but has no visual effect. Each change rebuilds both the header and the cell
    /// styles, so a column that sets three properties in XAML is restyled three times.
    /// </summary>
    private static void OnColumnAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is DataGridColumn column)
        {
            ApplyColumnStyles(column);
        }
    }

    private static void ApplyColumnStyles(DataGridColumn column)
    {
        var baseAlignment = GetAlignment(column);
        // Resolution order is specific, then base, then Left. For example, Alignment = Right with
        // HeaderAlignment = Center and no CellAlignment gives a centred header and right-aligned
        // cells.
        var headerAlignment = GetHeaderAlignment(column) ?? baseAlignment ?? ColumnAlignment.Left;
        var cellAlignment = GetCellAlignment(column) ?? baseAlignment ?? ColumnAlignment.Left;

        var headerPadding = GetHeaderPadding(column);
        var cellMargin = GetCellMargin(column);

        // Appliquer aux Headers
        ApplyHeaderStyle(column, headerAlignment, headerPadding);

        // Appliquer aux Cellules
        ApplyCellStyle(column, cellAlignment, cellMargin);
    }

    private static void ApplyHeaderStyle(DataGridColumn column, ColumnAlignment alignment, Thickness? customPadding)
    {
        var hAlign = alignment switch
        {
            ColumnAlignment.Center => HorizontalAlignment.Center,
            ColumnAlignment.Right => HorizontalAlignment.Right,
            _ => HorizontalAlignment.Left,
        };

        // The base is the column's own HeaderStyle, then a resource keyed
        // "DataGridColumnHeaderStyle", then the implicit DataGridColumnHeader style. Without an
        // Application, only the column's style can serve as base.
        var baseStyle = column.HeaderStyle ?? (Application.Current?.TryFindResource("DataGridColumnHeaderStyle") as Style)
                                            ?? (Application.Current?.TryFindResource(typeof(DataGridColumnHeader)) as Style);

        // Deriving through BasedOn keeps the base setters and triggers. Because the new style
        // becomes the column's HeaderStyle, the next change derives from it, so styles chain and
        // the latest setter for a property wins.
        var style = baseStyle != null ? new Style(typeof(DataGridColumnHeader), baseStyle) : new Style(typeof(DataGridColumnHeader));
        style.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, hAlign));

        // An explicit padding takes precedence over the automatic adjustments for Right and
        // Center.
        if (customPadding.HasValue)
        {
            style.Setters.Add(new Setter(Control.PaddingProperty, customPadding.Value));
        }
        else
        {
            if (alignment == ColumnAlignment.Right)
            {
                // Ajustement visuel : Compense la largeur du tri (16px à droite)
                style.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(0, 0, 16, 0)));
            }
            else if (alignment == ColumnAlignment.Center)
            {
                // Reset padding pour stricte symétrie.
                // Sans ça, le controlTemplate centre le contenu disponible restant (W - PaddingDroite),
                // ce qui crée un biais de translation de +8px (16/2) vers la droite.
                style.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(0d)));
            }
            // Left : Garde le padding par défaut
        }

        // Replacing the whole style, rather than editing its setters, is needed because WPF seals
        // a Style once it is in use.
        column.HeaderStyle = style;
    }

    private static void ApplyCellStyle(DataGridColumn column, ColumnAlignment alignment, Thickness? customMargin)
    {
        // TextAlignment positions text inside a TextBlock or TextBox. The HorizontalAlignment
        // mapping below positions content within a cell, and only the non-text branch uses it.
        var tAlign = alignment switch
        {
            ColumnAlignment.Center => TextAlignment.Center,
            ColumnAlignment.Right => TextAlignment.Right,
            _ => TextAlignment.Left,
        };
        var hAlign = alignment switch
        {
            ColumnAlignment.Center => HorizontalAlignment.Center,
            ColumnAlignment.Right => HorizontalAlignment.Right,
            _ => HorizontalAlignment.Left,
        };

        // CAS 1 : Colonne de texte standard -> Gestion du Double Style (Affichage + Édition)
        if (column is DataGridTextColumn textCol)
        {
            // 1. Style Affichage (TextBlock)
            var baseTextBlockStyle = textCol.ElementStyle ?? (Application.Current?.TryFindResource(typeof(TextBlock)) as Style);
            // Text columns look only at ElementStyle and the implicit TextBlock style; no keyed
            // resource is tried here.
            var styleDisplay = baseTextBlockStyle != null ? new Style(typeof(TextBlock), baseTextBlockStyle) : new Style(typeof(TextBlock));
            styleDisplay.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, tAlign));
            // IMPORTANT : On passe le TextBlock en Stretch !
            // Le TextAlignment positionnera le texte à l'intérieur du bloc, mais le bloc prendra toute la place visuelle pour le clic.
            styleDisplay.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));

            if (customMargin.HasValue)
            {
                // Applied as the TextBlock's own margin, so the space lies inside the cell and
                // outside the text.
                styleDisplay.Setters.Add(new Setter(FrameworkElement.MarginProperty, customMargin.Value));
            }

            textCol.ElementStyle = styleDisplay;

            // 2. Style Édition (TextBox)
            var baseTextBoxStyle = textCol.EditingElementStyle ?? (Application.Current?.TryFindResource(typeof(TextBox)) as Style);
            // The editing TextBox receives the alignment but not the custom margin, so the text
            // may shift slightly when a cell enters edit mode.
            var styleEdit = baseTextBoxStyle != null ? new Style(typeof(TextBox), baseTextBoxStyle) : new Style(typeof(TextBox));
            styleEdit.Setters.Add(new Setter(TextBox.TextAlignmentProperty, tAlign));
            // IMPORTANT : En édition, on laisse aussi s'étirer pour remplir la cellule
            styleEdit.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));

            // EditingElementStyle chains across repeated changes the same way ElementStyle does.
            textCol.EditingElementStyle = styleEdit;
        }
        // CAS 2 : Autres types de colonnes (Templates, CheckBox...)
        else
        {
            // Template, check box and other columns are styled at the DataGridCell level, using
            // the column's CellStyle, then a resource keyed "DataGridCellStyle", then the implicit
            // DataGridCell style.
            var baseStyle = column.CellStyle ?? (Application.Current?.TryFindResource("DataGridCellStyle") as Style)
                                              ?? (Application.Current?.TryFindResource(typeof(DataGridCell)) as Style);

            var style = baseStyle != null ? new Style(typeof(DataGridCell), baseStyle) : new Style(typeof(DataGridCell));
            // TextAlignment is an inherited property, so setting it on the cell reaches any
            // TextBlock in the cell's content that does not set its own value.
            style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, tAlign));
            style.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, hAlign));

            // L'ajout du Padding ici garantit que même si le style global a un padding par défaut non désiré,
            // il sera écrasé par la marge personnalisée.
            if (customMargin.HasValue)
            {
                style.Setters.Add(new Setter(Control.PaddingProperty, customMargin.Value));
            }

            column.CellStyle = style;
        }
    }

    // --- Row Double Click Command ---

    public static ICommand? GetRowDoubleClickCommand(DependencyObject obj) => (ICommand?)obj.GetValue(RowDoubleClickCommandProperty);
    /// <summary>
    /// RowDoubleClickCommand is read from the DataGrid at click time, so rebinding the command
    /// takes effect on the next double click.
    /// </summary>
    public static void SetRowDoubleClickCommand(DependencyObject obj, ICommand? value) => obj.SetValue(RowDoubleClickCommandProperty, value);

    public static readonly DependencyProperty RowDoubleClickCommandProperty =
        DependencyProperty.RegisterAttached("RowDoubleClickCommand", typeof(ICommand), typeof(DataGridHelper), new PropertyMetadata(null, OnRowDoubleClickCommandChanged));

    public static object? GetRowDoubleClickCommandParameter(DependencyObject obj) => obj.GetValue(RowDoubleClickCommandParameterProperty);
    public static void SetRowDoubleClickCommandParameter(DependencyObject obj, object? value) => obj.SetValue(RowDoubleClickCommandParameterProperty, value);

    public static readonly DependencyProperty RowDoubleClickCommandParameterProperty =
        DependencyProperty.RegisterAttached("RowDoubleClickCommandParameter", typeof(object), typeof(DataGridHelper), new PropertyMetadata(null));

    private static void OnRowDoubleClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is DataGrid dataGrid)
        {
            // Removing before adding keeps at most one subscription when the command is replaced
            // by another. A null command leaves the grid detached.
            dataGrid.PreviewMouseDoubleClick -= Grid_PreviewMouseDoubleClick; // Prevent duplicate registration
            if (e.NewValue != null)
            {
                dataGrid.PreviewMouseDoubleClick += Grid_PreviewMouseDoubleClick;
            }
        }
    }

    /// <summary>
    /// Walks up the visual tree from the clicked element to its DataGridRow, then runs the command
    /// with the row's item unless the click came from a header or an editing cell.
    /// </summary>
    private static void Grid_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is not DataGrid dataGrid)
        {
            return;
        }

        var dep = e.OriginalSource as DependencyObject;
        DataGridCell? cell = null;

        // The walk stops at the first DataGridRow or at the tree root. A cell passed on the way is
        // remembered for the editing check below.
        while (dep != null && dep is not DataGridRow)
        {
            if (dep is DataGridColumnHeader)
            {
                return; // Ignorer le double-clic sur l'entête
            }

            if (dep is DataGridCell c)
            {
                cell = c;
            }

            dep = VisualTreeHelper.GetParent(dep);
        }

        // Ignorer si on est déjà en mode d'édition sur cette cellule
        if (cell != null && cell.IsEditing)
        {
            return;
        }

        // If the walk reached the root without finding a row, such as on empty space below the
        // rows, dep is null and nothing runs.
        if (dep is DataGridRow row && row.Item != null)
        {
            var command = GetRowDoubleClickCommand(dataGrid);
            if (command == null)
            {
                return;
            }

            // An explicit parameter wins; when it is unset or null, the row's item is passed. For
            // example, double-clicking the row bound to a customer object passes that object.
            var parameter = GetRowDoubleClickCommandParameter(dataGrid) ?? row.Item;
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
                // Marked handled only when the command actually ran; otherwise the grid's normal
                // double-click handling continues.
                e.Handled = true;
            }
        }
    }

    public static bool GetEnableSingleClickEdit(DependencyObject obj) => (bool)obj.GetValue(EnableSingleClickEditProperty);
    public static void SetEnableSingleClickEdit(DependencyObject obj, bool value) => obj.SetValue(EnableSingleClickEditProperty, value);

    /// <summary>
    /// Set on the DataGrid. Because property-changed callbacks fire only on real changes, a
    /// true-to-true assignment never subscribes twice.
    /// </summary>
    public static readonly DependencyProperty EnableSingleClickEditProperty =
        DependencyProperty.RegisterAttached("EnableSingleClickEdit", typeof(bool), typeof(DataGridHelper), new PropertyMetadata(false, OnEnableSingleClickEditChanged));

    private static void OnEnableSingleClickEditChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is DataGrid dataGrid)
        {
            if ((bool)e.NewValue)
            {
                dataGrid.PreviewMouseLeftButtonDown += Grid_PreviewMouseLeftButtonDown;
            }
            else
            {
                dataGrid.PreviewMouseLeftButtonDown -= Grid_PreviewMouseLeftButtonDown;
            }
        }
    }

    /// <summary>
    /// Finds the clicked cell and, if it is editable and not already editing, selects its row,
    /// focuses it and starts editing immediately, so one click suffices instead of the usual
    /// click-to-select then click-to-edit.
    /// </summary>
    private static void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is DataGrid dataGrid)
        {
            // On vérifie que le clic provient d'une cellule
            var dependencyObject = e.OriginalSource as DependencyObject;
            // Logical parents are tried first and visual parents are the fallback, which lets the
            // walk climb out of content elements that are not Visuals.
            while (dependencyObject != null && dependencyObject is not DataGridCell)
            {
                if (dependencyObject is FlowDocument flowDocument)
                {
                    // A FlowDocument is not a Visual, so VisualTreeHelper cannot be used on it;
                    // the extension's GetParent(true) steps past it instead.
                    dependencyObject = flowDocument.GetParent(true);
                    continue;
                }

                dependencyObject = LogicalTreeHelper.GetParent(dependencyObject)
                                   ?? VisualTreeHelper.GetParent(dependencyObject);
            }

            if (dependencyObject is DataGridCell cell)
            {
                // Read-only and already-editing cells are left alone, and the click proceeds as
                // usual.
                if (!cell.IsEditing && !cell.IsReadOnly)
                {
                    // Force la sélection de la ligne au cas où pour assurer la cohérence
                    var dep = (DependencyObject)cell;
                    while (dep != null && dep is not DataGridRow)
                    {
                        dep = VisualTreeHelper.GetParent(dep);
                    }

                    // BeginEdit acts on the grid's current cell, so the row is selected and the
                    // cell focused first to make the clicked cell the one that enters edit mode.
                    if (dep is DataGridRow row && dataGrid.SelectedItem != row.Item)
                    {
                        dataGrid.SelectedItem = row.Item;
                    }

                    if (!cell.IsFocused)
                    {
                        cell.Focus();
                    }

                    // Passing the mouse event lets the column see what triggered the edit. The
                    // event is not marked handled, so the grid's own click processing still
                    // follows.
                    dataGrid.BeginEdit(e);
                }
            }
        }
    }

    public static bool GetEnableAutoSelectAll(DependencyObject obj) => (bool)obj.GetValue(EnableAutoSelectAllProperty);
    public static void SetEnableAutoSelectAll(DependencyObject obj, bool value) => obj.SetValue(EnableAutoSelectAllProperty, value);

    /// <summary>
    /// Set on the DataGrid. When true, every cell that enters edit mode has the text of its editor
    /// selected.
    /// </summary>
    public static readonly DependencyProperty EnableAutoSelectAllProperty =
        DependencyProperty.RegisterAttached("EnableAutoSelectAll", typeof(bool), typeof(DataGridHelper), new PropertyMetadata(false, OnEnableAutoSelectAllChanged));

    private static void OnEnableAutoSelectAllChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is DataGrid dataGrid)
        {
            if ((bool)e.NewValue)
            {
                dataGrid.PreparingCellForEdit += Grid_PreparingCellForEdit;
            }
            else
            {
                dataGrid.PreparingCellForEdit -= Grid_PreparingCellForEdit;
            }
        }
    }

    /// <summary>
    /// Runs once the editing element exists but before it has taken focus, which is why the actual
    /// selection is queued on the dispatcher.
    /// </summary>
    private static void Grid_PreparingCellForEdit(object? sender, DataGridPreparingCellForEditEventArgs e)
    {
        var editElement = e.EditingElement;
        if (editElement == null)
        {
            return;
        }
        // Utilisation de BeginInvoke pour attendre que le Focus soit effectif
        editElement.Dispatcher.BeginInvoke(() =>
        {
            // Text columns supply a TextBox directly. For template columns, the first TextBox
            // found inside the editing element is used, and editors without any TextBox are left
            // untouched.
            if (editElement is TextBox textBox)
            {
                textBox.SelectAll();
                textBox.Focus();
            }
            else
            {
                // Recherche de la TextBox dans l'arbre visuel si ce n'est pas le TextBox direct
                var visualChild = FindVisualChild<TextBox>(editElement);
                if (visualChild != null)
                {
                    visualChild.SelectAll();
                    visualChild.Focus();
                }
            }
        }, System.Windows.Threading.DispatcherPriority.Input);
    }

    /// <summary>
    /// Depth-first, pre-order search: each child is tested before its own descendants, and the
    /// first match in child order is returned. For instance, a template holding two TextBoxes
    /// yields the first one reached.
    /// </summary>
    private static T? FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
    {
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
        {
            var child = VisualTreeHelper.GetChild(obj, i);
            if (child is T result)
            {
                return result;
            }

            var res = FindVisualChild<T>(child);
            if (res != null)
            {
                return res;
            }
        }
        // Null when the subtree holds no element of type T, including when obj has no visual
        // children at all.
        return null;
    }
}
