/*
 * Lets the user tick rows in one of two grids, grdHeads holding Heads or grdGroup holding
 * Heads_groups, with IsHead choosing the grid for every handler, so IsHead must be set before the
 * window loads. Loading opens or focuses the search panel. A check box pushes its state to the
 * highlighted rows and turns indeterminate when a watched row changes on its own. When the window
 * unloads, every highlighted row is marked selected.
 */
using System.Windows;
using System.Windows.Input;
using Business.Entities.Entities;
using System.Windows.Controls;

namespace InventoryPlus.Views {
    /// <summary>
    /// Interaction logic for GLedgerSelect.xaml
    /// </summary>
    public partial class GLedgerSelect : Window {
        public GLedgerSelect() {
            InitializeComponent();
            Loaded += GLedgerSelect_Loaded;
            Unloaded += GLedgerSelect_Unloaded;
        }

        /// <summary>
        /// Runs as the window goes away, so rows still highlighted end up with IsSelected true even
        /// if the check box was never used.
        /// </summary>
        private void GLedgerSelect_Unloaded(object sender, RoutedEventArgs e) {
            if (IsHead) {
                foreach (var item in grdHeads.SelectedItems) {
                    (item as Heads).IsSelected = true;
                }
            } else {
                foreach (var item in grdGroup.SelectedItems) {
                    (item as Heads_groups).IsSelected = true;
                }
            }
        }

        public bool IsHead { get; set; }

        private void GLedgerSelect_Loaded(object sender, RoutedEventArgs e) {
            KeyDown += GLedgerSelect_KeyDown;
            if (IsHead) {
                // The search panel is created on first show; if it already exists, only focus
                // moves to it, so typing filters at once.
                if (grdHeads.View.SearchControl == null) {
                    grdHeads.View.ShowSearchPanel(true);
                } else {
                    grdHeads.View.SearchControl.Focus();
                }
            } else {
                if (grdGroup.View.SearchControl == null) {
                    grdGroup.View.ShowSearchPanel(true);
                } else {
                    grdGroup.View.SearchControl.Focus();
                }
            }
        }

        private void GLedgerSelect_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                Close();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        /// <summary>
        /// Copies the check box state to each highlighted row of the active grid; rows outside the
        /// highlight keep their IsSelected.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e) {
            var chk = sender as CheckBox;
            if (IsHead) {
                foreach (var item in grdHeads.SelectedItems) {
                    (item as Heads).IsSelected = chk.IsChecked.Value;
                }
            } else {
                foreach (var item in grdGroup.SelectedItems) {
                    (item as Heads_groups).IsSelected = chk.IsChecked.Value;
                }
            }
        }

        /// <summary>
        /// Subscribes only to the rows highlighted at the moment the check box loads; rows
        /// highlighted later are not watched.
        /// </summary>
        private void CheckBox_Loaded(object sender, RoutedEventArgs e) {
            var chk = sender as CheckBox;
            if (IsHead) {
                foreach (var item in grdHeads.SelectedItems) {
                    (item as Heads).PropertyChanged += (s, e2) => {
                        if (e2.PropertyName == "IsSelected") {
                            // Example: the box is checked (true) and a watched row's IsSelected
                            // turns false, so they differ and the box becomes indeterminate
                            // (null); once null, any bool differs and it stays null.
                            if ((s as Heads).IsSelected != chk.IsChecked) {
                                chk.IsChecked = null;
                            }
                        }
                    };
                }
            } else {
                foreach (var item in grdGroup.SelectedItems) {
                    (item as Heads_groups).PropertyChanged += (s, e2) => {
                        if (e2.PropertyName == "IsSelected") {
                            if ((s as Heads_groups).IsSelected != chk.IsChecked) {
                                chk.IsChecked = null;
                            }
                        }
                    };
                }
            }
        }

    }
}
