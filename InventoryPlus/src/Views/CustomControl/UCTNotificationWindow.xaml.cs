/*
 * A custom balloon for a Hardcodet TaskbarIcon that shows a title and a description through two
 * string dependency properties, each defaulting to empty. On construction it subscribes to the
 * library's balloon-closing event, marking that event handled and recording the closing state.
 * Clicking the close image asks the owning icon to close the balloon, and when the fade-out
 * finishes the control closes the Popup that hosts it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Hardcodet.Wpf.TaskbarNotification;

namespace InventoryPlus.Views.CustomControl
{
    /// <summary>
    /// Interaction logic for UCTNotificationWindow.xaml
    /// </summary>
    public partial class UCTNotificationWindow : UserControl
    {
        public static readonly DependencyProperty BalloonTextProperty =
            DependencyProperty.Register("BalloonText", typeof(string),
            typeof(UCTNotificationWindow), new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty BalloonTextDescriptionProperty =
            DependencyProperty.Register("BalloonTextDescription", typeof(string),
            typeof(UCTNotificationWindow), new FrameworkPropertyMetadata(""));

        private bool isClosing;

        public UCTNotificationWindow()
        {
            InitializeComponent();

            TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
        }

        public string BalloonText
        {
            get { return (string)GetValue(BalloonTextProperty); }
            set { SetValue(BalloonTextProperty, value); }
        }

        public string BalloonTextDescription
        {
            get { return (string)GetValue(BalloonTextDescriptionProperty); }
            set { SetValue(BalloonTextDescriptionProperty, value); }
        }

        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            isClosing = true;
        }

        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The owning icon is looked up from the visual tree; its CloseBalloon raises the
            // closing event handled in OnBalloonClosing.
            var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbarIcon.CloseBalloon();
        }

        private void OnFadeOutCompleted(object sender, System.EventArgs e)
        {
            // The direct parent must be a Popup, as it is for a balloon the icon shows; any other
            // parent makes this cast throw InvalidCastException.
            System.Windows.Controls.Primitives.Popup pp = (System.Windows.Controls.Primitives.Popup)(this.Parent);
            pp.IsOpen = false;
        }

        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            if (isClosing) return;
        }
    }
}
