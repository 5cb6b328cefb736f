// Stand-in for the WPF NotifyIcon library (Hardcodet.Wpf.TaskbarNotification.TaskbarIcon).
// A plain stand-in written for this project from its callers. No icon is put into the
// notification area, so the tray mouse events are never raised; a custom balloon is shown in a
// WPF Popup at the bottom right of the work area, with the BalloonShowing and BalloonClosing
// routed events raised on it as the balloon's own XAML and code expect.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement
    {
        private Popup _balloonPopup;
        private DispatcherTimer _balloonTimer;

        /// <summary>The TaskbarIcon that shows a balloon, set on the balloon.</summary>
        public static readonly DependencyProperty ParentTaskbarIconProperty =
            DependencyProperty.RegisterAttached("ParentTaskbarIcon", typeof(TaskbarIcon), typeof(TaskbarIcon));

        /// <summary>Raised on a custom balloon when it is shown.</summary>
        public static readonly RoutedEvent BalloonShowingEvent =
            EventManager.RegisterRoutedEvent("BalloonShowing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        /// <summary>Raised on a custom balloon before it is closed; a handler that marks it handled closes the balloon itself.</summary>
        public static readonly RoutedEvent BalloonClosingEvent =
            EventManager.RegisterRoutedEvent("BalloonClosing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        /// <summary>The icon of the tray entry.</summary>
        public System.Drawing.Icon Icon { get; set; }

        /// <summary>The tool tip of the tray entry.</summary>
        public string ToolTipText { get; set; }

        // With no tray entry these are never raised.
#pragma warning disable CS0067
        public event RoutedEventHandler TrayLeftMouseDown;

        public event RoutedEventHandler TrayRightMouseDown;

        public event RoutedEventHandler TrayBalloonTipClicked;
#pragma warning restore CS0067

        public static TaskbarIcon GetParentTaskbarIcon(DependencyObject element)
        {
            return (TaskbarIcon)element.GetValue(ParentTaskbarIconProperty);
        }

        public static void AddBalloonClosingHandler(DependencyObject element, RoutedEventHandler handler)
        {
            ((UIElement)element).AddHandler(BalloonClosingEvent, handler);
        }

        /// <summary>
        /// Shows a balloon made by the program in a Popup (which becomes the balloon's Parent) at
        /// the bottom right of the work area, and closes it after timeout milliseconds if given.
        /// </summary>
        public void ShowCustomBalloon(UIElement balloon, PopupAnimation animation, int? timeout)
        {
            CloseBalloonNow();

            balloon.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Rect workArea = SystemParameters.WorkArea;
            var popup = new Popup
            {
                AllowsTransparency = true,
                PopupAnimation = animation,
                Placement = PlacementMode.AbsolutePoint,
                HorizontalOffset = Math.Max(workArea.Left, workArea.Right - balloon.DesiredSize.Width - 1),
                VerticalOffset = Math.Max(workArea.Top, workArea.Bottom - balloon.DesiredSize.Height - 1),
                Child = balloon,
            };
            balloon.SetValue(ParentTaskbarIconProperty, this);
            _balloonPopup = popup;
            popup.IsOpen = true;
            balloon.RaiseEvent(new RoutedEventArgs(BalloonShowingEvent, this));

            if (timeout.HasValue)
            {
                _balloonTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(timeout.Value) };
                _balloonTimer.Tick += (s, e) => CloseBalloon();
                _balloonTimer.Start();
            }
        }

        /// <summary>
        /// Closes the balloon shown: raises BalloonClosing on it and closes the popup unless a
        /// handler marked the event handled (the balloon then closes its popup itself).
        /// </summary>
        public void CloseBalloon()
        {
            StopTimer();
            UIElement balloon = _balloonPopup?.Child;
            if (balloon == null)
                return;
            var args = new RoutedEventArgs(BalloonClosingEvent, this);
            balloon.RaiseEvent(args);
            if (!args.Handled)
                CloseBalloonNow();
        }

        private void CloseBalloonNow()
        {
            StopTimer();
            if (_balloonPopup != null)
            {
                _balloonPopup.IsOpen = false;
                _balloonPopup.Child = null;
            }
            _balloonPopup = null;
        }

        private void StopTimer()
        {
            if (_balloonTimer != null)
            {
                _balloonTimer.Stop();
                _balloonTimer = null;
            }
        }
    }
}
