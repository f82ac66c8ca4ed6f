using System.Windows;
using System.Windows.Controls;

namespace Fenvanex.Framework.Net.UI.WPF.Helpers
{
	/// <summary>
	/// Values equal those of HorizontalAlignment, so a cast converts in either direction. Stretch
	/// has no member here.
	/// </summary>
	public enum ColumnAlignment
	{
		/// <summary>
		/// 左寄せ
		/// </summary>
		Left = (int)HorizontalAlignment.Left,
		/// <summary>
		/// 中央揃え
		/// </summary>
		Center = (int)HorizontalAlignment.Center,
		/// <summary>
		/// 右寄せ
		/// </summary>
		Right = (int)HorizontalAlignment.Right
	}
}
