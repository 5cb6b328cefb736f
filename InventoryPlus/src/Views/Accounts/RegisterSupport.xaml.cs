/*
 * Runs the registration window. It shows this machine's serial, loads an encrypted .regs file,
 * checks it against that serial and stores the accepted entry in the database. Opening a file
 * decrypts it to XML in a temporary file, deserializes a list of registration entries and keeps
 * the one whose Serial and decrypted KeyInfo both equal the machine serial. Register is enabled
 * after that step. Registering needs a date of today or later, inserts the entry with the current
 * time and then calls ValidateSupport.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using Dapper;
using System.Data.SQLite;
using InventoryPlus.Library;
using System.IO;
using System.Diagnostics;
using Common.Utilities;
using Business.Entities.Entities;

namespace InventoryPlus.Views.Accounts
{
    /// <summary>
    /// Interaction logic for RegisterSupport.xaml
    /// </summary>
    public partial class RegisterSupport : Window
    {
        public RegisterationInfo RegisterItm { get; set; }
        public int tryCount { get; set; }

        private void RegisterSupport_Loaded(object sender, RoutedEventArgs e)
        {
            tryCount = 0;
            // The same serial fills the instruction text and a separate field, so the user can
            // copy it.
            string serial = InventoryPlus.Library.RegisterInventoryPlus.getSerial();
            txtSerialNo.Text = string.Format("Send the payment reference no and serial no {0} to registration@vendor.example to get the registration file", serial);
            txtSerialNoField.Text = serial;


        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Version VersionNo = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                // The running assembly version is appended as a Ver query parameter to the link's
                // address before it is opened in the default handler.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri + "?Ver=" + VersionNo.ToString()));
                e.Handled = true;
            }
            catch
            {
            }
        }

        public RegisterSupport()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(RegisterSupport_Loaded);
        }

        private void btnSelectRegister_Click(object sender, RoutedEventArgs e)
        {
            var openFileDlg = new System.Windows.Forms.OpenFileDialog();
            openFileDlg.DefaultExt = ".regs";
            openFileDlg.Filter = "InventoryPlus Registration Files (*.regs)|*.regs";
            // The dialog starts in the data folder beside the executable.
            openFileDlg.InitialDirectory = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + @"\data";
            if (openFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    string EncData = File.ReadAllText(openFileDlg.FileName);
                    string data = EncryptionHelper.Decrypt(EncData);
                    // The XML is written back with File.WriteAllText, which uses UTF-8. Rewriting
                    // the declaration keeps it consistent with the bytes the serializer reads.
                    data = data.Replace("utf-16", "utf-8");

                    // GetTempFileName creates an empty file at this path, which is why both the
                    // path and the .xml copy are deleted afterwards.
                    string path = Path.GetTempFileName();

                    File.WriteAllText(path + ".xml", data);

                    // The temporary name is passed without the .xml suffix that was added when
                    // writing the copy.
                    List<RegisterationInfo> list = Serializer.DeserializeFromFile<List<RegisterationInfo>>(Path.GetFileName(path), Path.GetDirectoryName(path), Common.Utilities.SerializationFormat.Xml);
                    File.Delete(path);
                    File.Delete(path + ".xml");

                    if (list == null)
                    {
                        MessageBox.Show("Registration failed", "Message", MessageBoxButton.OK);
                        return;
                    }

                    if (list.Count > 0)
                    {
                        // An entry is accepted only if its Serial and its decrypted KeyInfo both
                        // equal this machine's serial.
                        RegisterationInfo reg = list.Where(s => s.Serial == RegisterInventoryPlus.getSerial() && EncryptionHelper.Decrypt(s.KeyInfo) == RegisterInventoryPlus.getSerial()).FirstOrDefault();
                        if (reg == null)
                        {
                            MessageBox.Show("Registration failed", "Message", MessageBoxButton.OK);
                            return;
                        }
                        RegisterItm = reg;
                        this.DataContext = RegisterItm;

                    }
                    // An exception anywhere above jumps to the catch, so Register stays in its
                    // current state and no message is shown.
                    btnRegister.IsEnabled = true;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The writer is flushed but not disposed, so the returned stream stays open at position 0
        /// and the caller owns it.
        /// </summary>
        public static Stream GenerateStreamFromString(string s)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }


        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            if (txtToDate.SelectedDate == null)
            {
                return;
            }

            // A date earlier than today, or no date at all, makes the click do nothing.
            if (txtToDate.SelectedDate.Value.Date.CompareTo(DateTime.Now.Date) < 0)
            {
                return;
            }

            using (IDbConnection cn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                cn.Open();

                using (IDbTransaction tr = cn.BeginTransaction())
                {
                    try
                    {
                        // The registration time is set just before insert, inside a transaction
                        // that is rolled back and rethrown on failure.
                        RegisterItm.RegisteredDate = DateTime.Now;
                        cn.Insert(RegisterItm);
                        tr.Commit();
                        MessageBox.Show("Successfully registered!", "Message", MessageBoxButton.OK);
                        this.Close();
                    }
                    catch (Exception)
                    {

                        tr.Rollback();
                        throw;
                    }
                }
            }
            // Runs after the connection is disposed, and after the window has been closed on
            // success.
            Utility.Instance.ValidateSupport();
        }
    }
}
