/*
 * Delays a busy overlay. When IsBusy turns true, OnIsBusyChanged arms a dispatcher timer for
 * DisplayDelay milliseconds, and the timer's Tick sets IsIndicatorVisible from the then-current
 * IsBusy. Turning IsBusy false stops the timer and hides the indicator at once, so busy spells
 * shorter than the delay never show anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Fenvanex.Framework.Net.UI.WPF.Controls;

public class BusyMask : ContentControl
{
	public static readonly DependencyProperty DisplayDelayProperty =
		DependencyProperty.Register(nameof(DisplayDelay), typeof(int), typeof(BusyMask), new(400));

	public static readonly DependencyProperty IsIndicatorVisibleProperty =
		DependencyProperty.Register(nameof(IsIndicatorVisible), typeof(bool), typeof(BusyMask), new(false));

	public static readonly DependencyProperty IsBusyProperty =
		DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(BusyMask), new PropertyMetadata(false, OnIsBusyChanged));

	// ⚡️ Nouvelle propriété pour afficher un message sous le loader
	public static readonly DependencyProperty BusyContentProperty =
		DependencyProperty.Register(nameof(BusyContent), typeof(string), typeof(BusyMask), new PropertyMetadata("Chargement..."));
	public static readonly DependencyProperty OverlayBackgroundProperty =
		DependencyProperty.Register(nameof(OverlayBackground), typeof(Brush), typeof(BusyMask), new PropertyMetadata(Brushes.White));

	public static readonly DependencyProperty OverlayOpacityProperty =
		DependencyProperty.Register(nameof(OverlayOpacity), typeof(double), typeof(BusyMask), new PropertyMetadata(0.7));

	public BusyMask()
	{
		// The timer is created without a dispatcher argument, so it belongs to the thread that
		// builds the control and Tick runs there.
		_displayTimer = new DispatcherTimer();
		_displayTimer.Tick += (s, e) =>
		{
			// Stopping first makes the timer fire once, instead of ticking again every
			// DisplayDelay while still busy.
			_displayTimer.Stop();
			SetCurrentValue(IsIndicatorVisibleProperty, IsBusy);
		};
	}

	public int DisplayDelay
	{
		get => (int)GetValue(DisplayDelayProperty);
		set => SetValue(DisplayDelayProperty, value);
	}

	public bool IsIndicatorVisible
	{
		get => (bool)GetValue(IsIndicatorVisibleProperty);
		private set => SetValue(IsIndicatorVisibleProperty, value);
	}

	public bool IsBusy
	{
		get => (bool)GetValue(IsBusyProperty);
		set => SetValue(IsBusyProperty, value);
	}

	public string BusyContent
	{
		get => (string)GetValue(BusyContentProperty);
		set => SetValue(BusyContentProperty, value);
	}
	public Brush OverlayBackground
	{
		get => (Brush)GetValue(OverlayBackgroundProperty);
		set => SetValue(OverlayBackgroundProperty, value);
	}

	public double OverlayOpacity
	{
		get => (double)GetValue(OverlayOpacityProperty);
		set => SetValue(OverlayOpacityProperty, value);
	}


	private readonly DispatcherTimer _displayTimer;

	private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var control = (BusyMask)d;
		if ((bool)e.NewValue)
		{
			// The delay is read only here, so changing DisplayDelay mid-wait only affects the next
			// busy spell. Example with a 400 ms delay: busy at 0 ms and idle at 250 ms means the
			// indicator is never shown; idle at 600 ms means it is shown from 400 to 600 ms.
			control._displayTimer.Interval = TimeSpan.FromMilliseconds(control.DisplayDelay);
			control._displayTimer.Start();
		}
		else
		{
			control._displayTimer.Stop();
			control.IsIndicatorVisible = false;
		}
	}

	static BusyMask()
	{
		// Makes WPF look up the default style keyed on BusyMask rather than the one for
		// ContentControl.
		DefaultStyleKeyProperty.OverrideMetadata(typeof(BusyMask), new FrameworkPropertyMetadata(typeof(BusyMask)));
	}
}
