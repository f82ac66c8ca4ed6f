/*
 * Adds a saved sort column and direction to the base settings. The direction defaults to
 * Ascending.
 */
using System.ComponentModel;

namespace Fenvanex.Framework.Net.UI.WPF.Configuration
{
	public class ListViewConfigBase : AppConfigBase
	{
		/// <summary>
		/// 現在のソートプロパティ
		/// </summary>
		public string SortMemberPath { get; set; } = string.Empty;

		/// <summary>
		/// 現在のソート方向
		/// </summary>
		public ListSortDirection SortDirection { get; set; }
	}
}
