/*
 * Dialog that lists the places table of a shared DataManager, opens frmLieu to add or edit a
 * place, and deletes the selected place after confirmation. The list is bound to the table's
 * default view, so rows added, changed or removed through the same DataManager show up without
 * reloading. Editing, by button or double click, and deleting do nothing when no row is selected.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;

namespace Historia.Formulaires
{
    /// <summary>
    /// Interaction logic for frmListeLieux.xaml
    /// </summary>
    public partial class frmListeLieux : Window
    {
        protected DataManager _dm;

        public frmListeLieux()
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
            // DefaultView shows only current rows, so a row marked Deleted leaves the list at
            // once.
            lstLieux.ItemsSource = _dm.DB.Tables[DataManager.LIEUX].DefaultView;
        }

        protected void ModifierLieu()
        {
            frmLieu frm = new frmLieu();
            frm.Owner = this;

            // The selected item is a DataRowView of that view; its row's id_lieu tells frmLieu
            // which place to edit, and _dm is passed by reference so frmLieu works on the same
            // DataManager.
            frm.ShowFormDialog(ref _dm, (lstLieux.SelectedItem as DataRowView).Row.Field<int>("id_lieu"));
        }
        protected void AjouterLieu()
        {
            frmLieu frm = new frmLieu();
            frm.Owner = this;

            // A null id asks frmLieu for a new place.
            frm.ShowFormDialog(ref _dm, null);
        }
        protected void SupprimerLieu()
        {
            (lstLieux.SelectedItem as DataRowView).Row.Delete();
            // AcceptChanges runs on the whole DataSet, so it commits this deletion together with
            // every other pending change of every table.
            _dm.DB.AcceptChanges();
        }

        private void lstLieux_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (lstLieux.SelectedItem != null)
                {
                    ModifierLieu();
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
                AjouterLieu();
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
                if (lstLieux.SelectedItem != null)
                {
                    ModifierLieu();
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
                // The dialog's default button is Yes; the place is deleted only when Yes is
                // chosen.
                if (lstLieux.SelectedItem != null && MessageBox.Show("Êtes-vous certains de vouloir supprimer ce lieu?", "Supprimer", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                {
                    SupprimerLieu();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
