/*
 * Exposes a list of directory entries and the entry currently selected.
 */
using System.Collections.Generic;

namespace Fenvanex.Framework.Net.UI.Core.ViewModels;

public interface IDirectoryControlViewModel
{
    List<DirectoryEntryItem> DirectoryItems { get; }
    DirectoryEntryItem SelectedDirectoryItem { get; set; }
}
