/*
 * Holds the sort member path and direction, and declares ApplySort, which takes a property name
 * and a direction.
 */
using System.ComponentModel;

namespace Fenvanex.Framework.Net.UI.Core.ViewModels;

public interface ISortableViewModel
{
    string SortMemberPath { get; set; }
    ListSortDirection SortDirection { get; set; }

    void ApplySort(string propertyName, ListSortDirection direction);
}
