/*
 * Lets users drop files from the shell onto the files view. Drag-over offers a copy effect for
 * file-drop data, and a drop hands the dropped paths to FilesViewModel.AddFilesDropped.
 */
using System.Windows;
using System.Windows.Controls;
using DRADETO.ERP.UI.Desktop.ViewModels;

namespace DRADETO.ERP.UI.Desktop.Views;

public partial class FilesView : UserControl
{
    public FilesView()
    {
        InitializeComponent();
    }

    private void UserControl_DragOver(object sender, DragEventArgs e)
    {
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            // Only file-drop data gets the copy effect; other data leaves Effects as it was.
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }
    }

    private void UserControl_Drop(object sender, DragEventArgs e)
    {
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            var files = (string[])e.Data.GetData(DataFormats.FileDrop);

            // Dropped files are ignored when the view is not bound to a FilesViewModel.
            if (DataContext is FilesViewModel viewModel)
            {
                viewModel.AddFilesDropped(files);
            }
        }
    }
}
