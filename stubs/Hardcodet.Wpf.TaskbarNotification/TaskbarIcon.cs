// Stand-in for the WPF NotifyIcon library (Hardcodet.Wpf.TaskbarNotification.TaskbarIcon).
// A plain stand-in written for this project from its callers. No icon is put into the
// notification area, so the tray mouse events are never raised; a custom balloon is shown in a
// WPF Popup at the bottom right of the work area, with the BalloonShowing and BalloonClosing
// routed events raised on it as the balloon's own XAML and code expect. The program's one
// balloon (UCTNotificationWindow) handles BalloonClosing and closes its popup itself.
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
        private UIElement _balloon;
        private DispatcherTimer _balloonTimer;

        /// <summary>The TaskbarIcon that shows a balloon, set on the balloon.</summary>
        public static readonly DependencyProperty ParentTaskbarIconProperty =
            DependencyProperty.RegisterAttached("ParentTaskbarIcon", typeof(TaskbarIcon), typeof(TaskbarIcon));

        /// <summary>Raised on a custom balloon when it is shown.</summary>
        public static readonly RoutedEvent BalloonShowingEvent =
            EventManager.RegisterRoutedEvent("BalloonShowing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        /// <summary>Raised on a custom balloon when it is to close; the balloon closes itself.</summary>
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
        /// the bottom right of the work area, and closes it after timeout milliseconds.
        /// </summary>
        public void ShowCustomBalloon(UIElement balloon, PopupAnimation animation, int? timeout)
        {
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
            _balloon = balloon;
            popup.IsOpen = true;
            balloon.RaiseEvent(new RoutedEventArgs(BalloonShowingEvent, this));

            _balloonTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(timeout.Value) };
            _balloonTimer.Tick += (s, e) => CloseBalloon();
            _balloonTimer.Start();
        }

        /// <summary>Closes the balloon shown: raises BalloonClosing on it (the balloon closes its popup).</summary>
        public void CloseBalloon()
        {
            _balloonTimer.Stop();
            _balloon.RaiseEvent(new RoutedEventArgs(BalloonClosingEvent, this));
        }
    }
}
