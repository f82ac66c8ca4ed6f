/*
 * Code-behind for the intervention planning view, handling two UI concerns. It turns an attached
 * IsDragOver flag on and off on whichever element raises drag enter, leave or drop, so the XAML
 * can style drop targets. It also forwards the list box's selected users to
 * InterventionPlanningViewModel for highlighting.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Fenvanex.Framework.Net.Core.Model.DTO;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class InterventionPlanningView : UserControl
{
    public InterventionPlanningView()
    {
        InitializeComponent();
    }

    #region DragOver Highlighting

    /// <summary>
    /// Registered as attached so the flag can be set on any element that raises these drag events.
    /// Its default of false means the element is not highlighted.
    /// </summary>
    public static readonly DependencyProperty IsDragOverProperty =
        DependencyProperty.RegisterAttached(
            "IsDragOver",
            typeof(bool),
            typeof(InterventionPlanningView),
            new PropertyMetadata(false));

    public static bool GetIsDragOver(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsDragOverProperty);
    }

    public static void SetIsDragOver(DependencyObject obj, bool value)
    {
        obj.SetValue(IsDragOverProperty, value);
    }

    #endregion

    #region Event Handlers

    private void OnDragEnter(object sender, DragEventArgs e)
    {
        if (sender is DependencyObject element)
        {
            SetIsDragOver(element, true);
        }
    }

    private void OnDragLeave(object sender, DragEventArgs e)
    {
        if (sender is DependencyObject element)
        {
            SetIsDragOver(element, false);
        }
    }

    /// <summary>
    /// In WPF a drop ends the drag without raising DragLeave, so the flag is also cleared here.
    /// </summary>
    private void OnDrop(object sender, DragEventArgs e)
    {
        if (sender is DependencyObject element)
        {
            SetIsDragOver(element, false);
        }
    }

    private void UsersListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (DataContext is not ViewModels.InterventionPlanningViewModel viewModel)
        {
            return;
        }

        if (sender is not ListBox listBox)
        {
            return;
        }

        // The whole current selection is sent each time, not just the change. Cast throws
        // InvalidCastException if any item is not an AppUserToList.
        var selectedUsers = listBox.SelectedItems
            .Cast<AppUserToList>()
            .ToList();

        viewModel.UpdateSelectedUsersHighlight(selectedUsers);
    }

    #endregion
}
