/*
 * Dialog that lists the characters table of a shared DataManager, opens frmPersonnage to add or
 * edit a character, and deletes the selected character after confirmation. The list is bound to
 * the table's default view, so rows added, changed or removed through the same DataManager appear
 * without reloading. Editing, by button or double click, and deleting do nothing when no row is
 * selected.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;

namespace Historia.Formulaires
{
    /// <summary>
    /// Interaction logic for frmListePersonnages.xaml
    /// </summary>
    public partial class frmListePersonnages : Window
    {
        protected DataManager _dm;

        public frmListePersonnages()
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
            // DefaultView shows only current rows, so a deleted character leaves the list at once.
            lstPersonnages.ItemsSource = _dm.DB.Tables[DataManager.PERSONNAGES].DefaultView;
        }

        protected void ModifierPersonnage()
        {
            frmPersonnage frm = new frmPersonnage();
            frm.Owner = this;

            // The selected DataRowView's id_personnage tells frmPersonnage which character to
            // edit; _dm is passed by reference, so both forms share one DataManager.
            frm.ShowFormDialog(ref _dm, (lstPersonnages.SelectedItem as DataRowView).Row.Field<int>("id_personnage"));
        }
        protected void AjouterPersonnage()
        {
            frmPersonnage frm = new frmPersonnage();
            frm.Owner = this;

            // A null id asks frmPersonnage for a new character.
            frm.ShowFormDialog(ref _dm, null);
        }
        protected void SupprimerPersonnage()
        {
            (lstPersonnages.SelectedItem as DataRowView).Row.Delete();
            // The schema's relation also removes the character's links to scenes, as
            // DataManagerTests checks; AcceptChanges on the whole DataSet then commits this and
            // every other pending change.
            _dm.DB.AcceptChanges();
        }

        private void lstPersonnages_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (lstPersonnages.SelectedItem != null)
                {
                    ModifierPersonnage();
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
                AjouterPersonnage();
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
                if (lstPersonnages.SelectedItem != null)
                {
                    ModifierPersonnage();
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
                // The dialog's default button is Yes; the character is deleted only when Yes is
                // chosen.
                if (lstPersonnages.SelectedItem != null && MessageBox.Show("Êtes-vous certains de vouloir supprimer ce personnage?", "Supprimer", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                {
                    SupprimerPersonnage();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
