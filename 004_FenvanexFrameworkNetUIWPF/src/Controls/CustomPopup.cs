/*
 * A Popup that follows its window. While open, it listens to the move and resize events of the
 * window holding PlacementTarget, or holding the popup itself if there is no target, and it
 * removes those handlers on close.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Fenvanex.Framework.Net.UI.WPF.Controls
{
	/// https://stackoverflow.com/a/28410319
	/// https://stackoverflow.com/a/33225242
	public class CustomPopup : Popup
	{
		private Window _root;

		public CustomPopup() : base()
		{
			this.AllowsTransparency = true;
		}

		protected override void OnOpened(EventArgs e)
		{
			base.OnOpened(e);

			_root = Window.GetWindow(PlacementTarget ?? (DependencyObject)this);
			if (_root != null)
			{
				_root.LocationChanged += OnRootLocationChanged;
				_root.SizeChanged += OnRootLocationChanged;
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			if (_root != null)
			{
				_root.LocationChanged -= OnRootLocationChanged;
				_root.SizeChanged -= OnRootLocationChanged;
				_root = null;
			}
		}

		private void OnRootLocationChanged(object sender, EventArgs e)
		{
			if (IsOpen && PlacementTarget != null && PlacementTarget.IsVisible)
			{
				// Stepping the offset by 0.01 and back makes WPF place the popup again; assigning
				// the same value alone would raise no change.
				var offset = HorizontalOffset;
				HorizontalOffset = offset + 0.01;
				HorizontalOffset = offset;
			}
		}
	}
}
