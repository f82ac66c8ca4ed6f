/*
 * Code-behind for the file-add view. When the bulk file-type combo box changes, the chosen
 * FileType is copied onto every pending file in the bound FileAddViewModel.
 */
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class FileAddView
{
    public FileAddView()
    {
        InitializeComponent();
    }

    private void BulkFileTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Each guard returns quietly, so nothing changes if the view is unbound, the sender is not
        // a ComboBox, or the selection is cleared.
        if (DataContext is not ViewModels.FileAddViewModel viewModel)
        {
            return;
        }

        if (sender is not ComboBox comboBox)
        {
            return;
        }

        // Get the selected value
        if (comboBox.SelectedValue is not DRADETO.ERP.Shared.Model.Enums.Enums.FileType fileType)
        {
            return;
        }

        // Apply to all files
        foreach (var fileItem in viewModel.FilesToAdd)
        {
            // Entries without an ItemToEdit are skipped.
            if (fileItem.ItemToEdit is not null)
            {
                fileItem.ItemToEdit.FileType = fileType;
            }
        }
    }
}
