/*
 * A modal dialog that sends a support message to the InventoryPlus team. Loaded creates the
 * attachment list and prefills the sender details. The AttachFile and delete buttons add entries
 * to that list or remove them. On Send, the dialog validates the from address and subject and then
 * calls Contact. Contact writes the message to the logs folder, adds the log files to the list,
 * zips every listed file and posts the message and the zip to the ContactURL setting. Contact
 * throws on failure, so the dialog stays open.
 */
namespace InventoryPlus.View
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Windows;

    using InventoryPlus.Library;

    using LocalResources;
    using System.Windows.Forms;
    using System.Windows.Controls;
    using System.Text;
    using C1.C1Zip;

    using Button = System.Windows.Controls.Button;
    using MessageBox = System.Windows.MessageBox;

    /// <summary>
    /// To send mail to vendor
    /// </summary>
    public partial class SendEmailDlg
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SendEmailDlg"/> class.
        /// </summary>
        public SendEmailDlg()
        {
            this.InitializeComponent();
            // AttachmentColl is created only in the Loaded handler, so it is null until the window
            // has loaded.
            Loaded += this.SendEmailDlg_Loaded;
        }

        /// <summary>
        /// AttachmentColl collection
        /// Collection to send attachments
        /// </summary>
        public List<MailAttachment> AttachmentColl;

        #region Control Events

        /// <summary>
        /// The send email dlg_ loaded.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void SendEmailDlg_Loaded(object sender, RoutedEventArgs e)
        {
            this.AttachmentColl = new List<MailAttachment>();
            // A List raises no change events, so each later change to the list is followed by
            // Items.Refresh to update the view.
            this.lstAttachment.ItemsSource = this.AttachmentColl;
            this.UpdateLayout();

            // With no company settings, the message and From fields stay empty and the user must
            // fill them in.
            if (Utility.Instance.CompanySettings != null)
            {
                this.txtMessage.Text = @"InventoryPlus Support team," + Environment.NewLine + Environment.NewLine +
                                            Environment.NewLine + @"Regards" + Environment.NewLine + Utility.Instance.CompanySettings.name
                                            + Environment.NewLine + @"Phone:" + Utility.Instance.CompanySettings.phone + Environment.NewLine
                                            + @"Email: " + Utility.Instance.CompanySettings.email;
                this.txtFromEmail.Text = Utility.Instance.CompanySettings.email;
            }
        }

        /// <summary>
        /// loads logs to attach
        /// </summary>
        public void loadAttachments()
        {
            // Any failure ends the scan silently. A missing logs folder adds nothing, and a read
            // error keeps the files already added.
            try
            {
                // loading Logs for to be attached
                string logLocation = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + "\\logs";
                // Union drops a path that both searches return. Contact writes Message.txt into
                // this folder beforehand, so the *.txt search picks it up as well.
                foreach (string file in Directory.GetFiles(logLocation, "*.txt").Union(Directory.GetFiles(logLocation, "*.log")).ToArray())
                {
                    byte[] data = File.ReadAllBytes(file);
                    // The folder is passed without a trailing backslash, which is the form the
                    // cleanup check in Contact expects when it appends one.
                    AttachmentColl.Add(new MailAttachment(data, Path.GetFileName(file),logLocation));
                }
            }
            catch (Exception)
            {
                // Exception ignored
            }
        }

        /// <summary>
        /// The button_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            UiServices.SetBusyState();
            var button = sender as Button;

            // The three CommandParameter checks are separate ifs, and each button carries just one
            // of the values.
            if (button.CommandParameter.ToString() == "Send")
            {
                // A field of only spaces passes this check but then fails the pattern, because the
                // text is trimmed first.
                if (this.txtFromEmail.Text.Length == 0)
                {
                    MessageBox.Show("From Email is required", MessageResources.Message, MessageBoxButton.OK);
                    this.txtFromEmail.Focus();
                    return;
                }

                if (!Regex.IsMatch(txtFromEmail.Text.Trim(), @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase))
                {
                    MessageBox.Show("Enter valid email id : From Email", MessageResources.Message, MessageBoxButton.OK);
                    this.txtFromEmail.Focus();
                    return;
                }

                if (this.txtSubject.Text.Length == 0)
                {
                    MessageBox.Show("Subject is required", MessageResources.Message);
                    this.txtSubject.Focus();
                    return;
                }

                try
                {
                    // Contact shows its own failure box and rethrows, so on failure the defect
                    // flag and Close are skipped and this handler shows a second message.
                    Contact();
                    // The defect flag is set only when a send succeeds with the second subject
                    // entry selected.
                    if (this.txtSubject.SelectedIndex == 1)
                    {
                        Utility.Instance.DefectSubmitted = true;
                    }
                    this.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(@"There was some issue while contacting Vendor " + Environment.NewLine + MessageResources.Message + @" - " + ex.Message, "Sending Email failed");
                }
            }

            if (button.CommandParameter.ToString() == "Exit")
            {
                this.Close();
            }

            if (button.CommandParameter.ToString() == "AttachFile")
            {
                OpenFileDialog theDialog = new OpenFileDialog();
                theDialog.Title = "Select A File";
                theDialog.InitialDirectory = "";
                theDialog.Filter = @"All Files |*.bmp;*.jpg;*.jpeg;*.png;*.tif;*.tiff,*.txt,*.doc;*.docx;*.xls;*.xlsx;*.csv;";
                if (theDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var data = File.ReadAllBytes(theDialog.FileName);
                    // The folder and file name are stored separately. Contact later joins them
                    // with a backslash to find the file again.
                    this.AttachmentColl.Add(new MailAttachment(data, Path.GetFileName(theDialog.FileName), Path.GetDirectoryName(theDialog.FileName)));

                    this.lstAttachment.ItemsSource = this.AttachmentColl;
                    this.lstAttachment.Items.Refresh();
                    this.UpdateLayout();
                }
            }
        }

        #endregion Control Events

        #region Process

        /// <summary>
        /// Method to upload attachments to server
        /// </summary>
        private void Contact()
        {
            //  Message txt file
            string logLocation = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + "\\logs\\";
            // Message.txt lives in the same logs folder that loadAttachments scans, which is how
            // it ends up inside the zip.
            string messageLocation = logLocation + "Message.txt";
            // The folder is created if absent so that the StreamWriter below can open its file. If
            // it already exists, nothing changes.
            Directory.CreateDirectory(logLocation);

            var writer = new StreamWriter(messageLocation);
            // Line breaks are turned into HTML breaks, so "Hi\r\nThanks" is written as "Hi<BR
            // />Thanks".
            writer.WriteLine(this.txtMessage.Text.Replace("\r\n", "<BR />"));
            // loadAttachments appends to the list on every call, and nothing here clears entries
            // added by an earlier Send.
            writer.Close();

            // Add Logs
            this.loadAttachments();

            string AttachmentFile = logLocation + "attachment.zip";

            C1ZipFile c1z = new C1ZipFile();
            // Create writes a new zip at this path and Open then loads it so that entries can be
            // added.
            c1z.Create(AttachmentFile);
            c1z.Open(AttachmentFile);
            foreach (var attachment in this.AttachmentColl)
            {
                // Entries are read from disk by path, not from the bytes held in MailAttachment,
                // so each file must still exist at its folder when the zip is built.
                c1z.Entries.Add(attachment.Path + "\\" + attachment.Filename);
            }

            c1z.Close();
            c1z = null;

            WebClient client;
            client = new WebClient();
            client.Headers.Add("Content-Type", "binary/octet-stream");
            try
            {
                // The first post, count=0, carries Message.txt, and its reply is not checked.
                client.UploadFile(ConfigurationManager.AppSettings["ContactURL"] + "?count=0", "POST", messageLocation);

                // The second post, count=1, carries the zip and passes the escaped from address
                // and subject in the query. A null subject is sent as empty.
                byte[] result = client.UploadFile(ConfigurationManager.AppSettings["ContactURL"] + "?count=1&from=" + Uri.EscapeDataString(this.txtFromEmail.Text) + "&subject=" + Uri.EscapeDataString(this.txtSubject.Text ?? string.Empty), "POST", AttachmentFile);
                string strResult = System.Text.Encoding.UTF8.GetString(result, 0, result.Length);
                // Cleanup and the success message happen only on this exact reply text; any other
                // reply is passed on as an error and leaves the files on disk.
                if (strResult == "File Sent Successfully.")
                {
                    File.Delete(AttachmentFile);
                    File.Delete(messageLocation);
                    foreach (var attachment in this.AttachmentColl)
                    {
                        // Only files from the logs folder itself are deleted, so the user's own
                        // attachments from elsewhere are left alone.
                        if(logLocation == attachment.Path + "\\")
                        {
                            File.Delete(attachment.Path + "\\" + attachment.Filename);
                        }
                    }
                }
                else
                    throw new WebException(strResult);
                MessageBox.Show("Contacted InventoryPlus team successfully!! \nTeam will get back to you soon", MessageResources.Message);
            }
            catch (Exception)
            {
                // This message covers every failure here, including a server reply other than the
                // expected text.
                MessageBox.Show("Internet connection is required or there might be some other network issues ", "Unable to reach InventoryPlus team");
                // The Send handler must not take a failed upload as sent.
                throw;
            }
        }

        private void Button_Click_Attachment_Delete(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            // Tag holds the attachment's folder and CommandParameter its file name. An empty Tag
            // is refused below.
            var filePath = (sender as Button).Tag.ToString();

            if (button.Tag.ToString() == "")
            {
                MessageBox.Show("Logs can not be deleted..", "Message");
                return;
            }
            // The prompt defaults to No, so pressing Enter keeps the attachment.
            if (MessageBox.Show("Do you want to delete the Attachment?  : " + button.CommandParameter, "Warning", MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.No)
            {
                return;
            }
            // The clicked attachment is the one with that folder and file name.
            this.AttachmentColl.Remove(AttachmentColl.FirstOrDefault(s => s.Path == filePath && s.Filename == (string)button.CommandParameter));
            // If no entry matches, FirstOrDefault yields null and Remove leaves the list
            // unchanged. The refresh still runs either way.
            this.lstAttachment.ItemsSource = this.AttachmentColl;
            this.lstAttachment.Items.Refresh();
            this.UpdateLayout();
        }
        #endregion Process
    }
}
