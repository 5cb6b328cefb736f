/*
 * A window that starts downloading an RSS feed in the background as soon as it is constructed.
 * When the download finishes, the text is parsed into a syndication feed and its items are shown
 * in a list. Following any hyperlink in that list closes the window.
 */
using System;
using System.IO;
using System.Net;
using System.ServiceModel.Syndication;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml;

namespace InventoryPlus.Views.Others
{
    /// <summary>
    /// Interaction logic for Notification.xaml
    /// </summary>
    public partial class Notification : Window
    {
        public Notification()
        {
            InitializeComponent();
            LoadRSS();
        }

        private void LoadRSS()
        {
            WebClient rssClient = new WebClient();
            rssClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
            rssClient.DownloadStringAsync(new Uri("http://windowsteamblog.com/windows_phone/b/windowsphone/rss.aspx"));
        }

        private void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // A failed download is silently ignored, leaving the list empty with no message.
            if (e.Error == null)
            {
                UpdateFeedList(e.Result);
            }
        }

        private void UpdateFeedList(string feedXML)
        {
            XmlReader reader = XmlReader.Create(new StringReader(feedXML));
            SyndicationFeed feed = SyndicationFeed.Load(reader);
            // The list is assigned through the window's dispatcher, so the control is set on its
            // own thread whichever thread raised the completion event.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                feedListBox.ItemsSource = feed.Items;
            }));
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            this.Close();
        }
    }
}
