/*
 * WPF dialog that lists the rows of the "Items" table held by a shared DataManager and lets the
 * user add, edit or delete them. ShowFormDialog is the entry point: it stores the DataManager,
 * binds the list to the table's default view, then shows the window modally. Add and edit each
 * open a child frmItem dialog with the same DataManager, passing either null or the selected row's
 * id_item. Delete removes the selected row and then accepts changes on the data.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Historia.Formulaires
{
    /// <summary>
    /// Interaction logic for frmListeItems.xaml
    /// </summary>
    public partial class frmListeItems : Window
    {
        /// <summary>
        /// Set only in ShowFormDialog, and every other method reads it, so ShowFormDialog must run
        /// before any of them.
        /// </summary>
        protected DataManager _dm;

        public frmListeItems()
        {
            InitializeComponent();
        }

        public bool? ShowFormDialog(ref DataManager dataManager)
        {
            _dm = dataManager;
            DisplayData();
            return ShowDialog();
        }

        protected void DisplayData()
        {
            // The list is bound to the table's DefaultView rather than to a copy, so rows added or
            // removed in the table appear in the list without rebinding.
            lstItems.ItemsSource = _dm.DB.Tables["Items"].DefaultView;
        }

        protected void ModifierItem()
        {
            frmItem frm = new frmItem();
            frm.Owner = this;

            // The cast assumes the selected entry is a DataRowView. Both callers check that
            // SelectedItem is not null before calling this.
            frm.ShowFormDialog(ref _dm, (lstItems.SelectedItem as System.Data.DataRowView).Row.Field<int>("id_item"));
        }
        protected void AjouterItem()
        {
            frmItem frm = new frmItem();
            frm.Owner = this;

            frm.ShowFormDialog(ref _dm, null);
        }
        protected void SupprimerItem()
        {
            (lstItems.SelectedItem as System.Data.DataRowView).Row.Delete();
            // AcceptChanges commits every pending change in DB, not just this deletion. Once it
            // runs, the deleted row is detached and drops out of the bound view.
            _dm.DB.AcceptChanges();
        }

        private void lstItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (lstItems.SelectedItem != null)
                {
                    ModifierItem();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void btnAjouter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AjouterItem();
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void btnFermer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void btnModifier_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lstItems.SelectedItem != null)
                {
                    ModifierItem();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void btnSupprimer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Because of short-circuit evaluation, the confirmation box appears only when a
                // row is selected. Yes is the default button.
                if (lstItems.SelectedItem != null && MessageBox.Show("Êtes-vous certains de vouloir supprimer cet item?", "Supprimer", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                {
                    SupprimerItem();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
	}
}
