/*
 * A WPF user control that lets the user manage stored report layouts, with its view model resolved
 * from the service locator. Button_Click branches on the clicked button's CommandParameter, takes
 * the Reports_Info entity behind that grid row, changes its draft_file, file and is_draft fields,
 * and saves it through the view model's SaveReport. Edit and Select write a new draft, Publish
 * copies the draft into file, and Reset clears both. ReadFully turns a chosen file into the byte
 * array stored as the draft.
 */
using DevExpress.Xpf.Grid;
using InventoryPlus;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;

namespace InventoryPlus.Views.Others
{
    /// <summary>
    /// Interaction logic for ManageReports.xaml
    /// </summary>
    public partial class ManageReports : UserControl
    {
        public ManageReports()
        {
            InitializeComponent();
            // The view model must be set here because the Vm property reads it back from
            // DataContext.
            DataContext = ServiceLocator.Current.GetInstance<ReportConfigViewModel>();
        }

        public ReportConfigViewModel Vm
        {
            // The cast throws if DataContext is later replaced by an object of another type.
            get { return (ReportConfigViewModel)DataContext; }
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // The branches are separate if statements that compare the same parameter string, so
            // one click runs at most one of them.
            if (button.CommandParameter.ToString() == "Edit")
            {
                UiServices.SetBusyState();

                // The button's DataContext is the grid cell data, and its RowData.Row is the
                // report entity for that row.
                var selectedRepinfo = (Business.Entities.Entities.Reports_Info)((GridCellData)button.DataContext).RowData.Row;
                try
                {
                    ReportBuilder repBuilder = new ReportBuilder();
                    repBuilder.Vm = Vm;                    
                    repBuilder.SelectedReportsInfo = selectedRepinfo;
                    repBuilder.ShowDialog();
                    // The builder's buffer is read after the dialog returns and stored as the
                    // draft, so the published file is left unchanged.
                    selectedRepinfo.draft_file = repBuilder.GetBuffer();
                    selectedRepinfo.is_draft = true;

                    Vm.SaveReport(selectedRepinfo);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.Message, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            if (button.CommandParameter.ToString() == "Publish")
            {
                string msg = "Purchase advanced support to Publish the report";
                // Publishing needs both a registered support record and a SupportType of at least
                // 2. For example, a SupportType of 1 shows the message and stops before anything
                // is saved.
                if (!Utility.Instance.SupportRegistered)
                {
                    MessageBox.Show(msg, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                if (Utility.Instance.RegisterSupport.SupportType < 2)
                {
                    MessageBox.Show(msg, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                UiServices.SetBusyState();

                var selectedRepinfo = (Business.Entities.Entities.Reports_Info)((GridCellData)button.DataContext).RowData.Row;
                // If no draft exists, file becomes null as well.
                selectedRepinfo.file = selectedRepinfo.draft_file;
                selectedRepinfo.is_draft = false;

                Vm.SaveReport(selectedRepinfo);

                MessageBox.Show(LocalResources.MessageResources.Successfully_Completed, LocalResources.MessageResources.Saved);
            }

            if (button.CommandParameter.ToString() == "Reset")
            {
                UiServices.SetBusyState();

                var selectedRepinfo = (Business.Entities.Entities.Reports_Info)((GridCellData)button.DataContext).RowData.Row;
                // Both layouts and the draft flag are cleared, so the row no longer holds a stored
                // layout.
                selectedRepinfo.draft_file = null;
                selectedRepinfo.file = null;
                selectedRepinfo.is_draft = false;

                Vm.SaveReport(selectedRepinfo);

                MessageBox.Show(LocalResources.MessageResources.Successfully_Completed, LocalResources.MessageResources.Saved);
            }

            if (button.CommandParameter.ToString() == "Select")
            {
                UiServices.SetBusyState();

                var selectedRepinfo = (Business.Entities.Entities.Reports_Info)((GridCellData)button.DataContext).RowData.Row;

                if (selectedRepinfo == null) return;

                System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
                openFile.DefaultExt = ".repx";
                openFile.Filter = "InventoryPlus Report Files (*.repx)|*.repx";

                if (openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Stream ms = null;
                    // If the chosen file no longer exists, the stream stays null and the method
                    // returns without saving.
                    if (System.IO.File.Exists(openFile.FileName)) ms = File.OpenRead(openFile.FileName);

                    if (ms == null) return;

                    using (ms)
                    {
                        selectedRepinfo.draft_file = ReadFully(ms);
                    }
                    // The previous published file is cleared, so the loaded layout stays a draft
                    // until it is published.
                    selectedRepinfo.file = null;
                    selectedRepinfo.is_draft = true;

                    Vm.SaveReport(selectedRepinfo);

                    MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Saved);
                }
            }
        }

        public static byte[] ReadFully(Stream input)
        {
            // The input is copied in 16 KB chunks until Read returns 0. For example, a 40 KB file
            // is read as 16, 16 and 8 KB before the final 0.
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
