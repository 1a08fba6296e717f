/*
 * Lists the Recherches table in a modal window where the user edits, adds or deletes entries
 * through frmRecherche. ShowFormDialog must be used to open it, since it stores the DataManager
 * that binding and every action depend on. The list uses the table's DefaultView, so changes made
 * in the table appear without rebinding.
 */
using System.Data;

namespace Historia.Formulaires
{
    /// <summary>
    /// Interaction logic for frmListeRecherches.xaml
    /// </summary>
    public partial class frmListeRecherches
    {

        #region "Class variables"

            /// <summary>
            /// Set by ShowFormDialog. It is passed by ref to frmRecherche, so a replacement
            /// assigned there becomes this form's manager too.
            /// </summary>
            protected DataManager _dm;

        #endregion

        #region "Constructors"

            public frmListeRecherches()
            {
                InitializeComponent();
            }

        #endregion

        #region "Functions"

            public bool? ShowFormDialog(ref DataManager dataManager)
            {
                // Stored before DisplayData, which would fail with _dm still null.
                _dm = dataManager;
                DisplayData();
                return ShowDialog();
            }

            protected void DisplayData()
            {
                lstRecherches.ItemsSource = _dm.DB.Tables["Recherches"].DefaultView;
            }

            protected void ModifierRecherche()
            {
                frmRecherche recherche = new frmRecherche { Owner = this };

                // The cast assumes the selection is a DataRowView from the bound view. Field<int>
                // throws if id_recherche is null.
                recherche.ShowFormDialog(ref _dm,
                    ((System.Data.DataRowView)lstRecherches.SelectedItem).Row.Field<int>("id_recherche"));
            }

            protected void AjouterRecherche()
            {
                frmRecherche recherche = new frmRecherche();
                recherche.Owner = this;

                recherche.ShowFormDialog(ref _dm, null);
            }

            protected void SupprimerRecherche()
            {
                ((System.Data.DataRowView)lstRecherches.SelectedItem).Row.Delete();
                // Commits every pending change across all tables of DB. This also takes the
                // deleted row out of the table rather than keeping it in the Deleted state.
                _dm.DB.AcceptChanges();
            }

        #endregion

        #region "Event Handlers"

        private void lstRecherches_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // A null selection would otherwise fail on the cast in ModifierRecherche.
                if (lstRecherches.SelectedItem != null)
                    ModifierRecherche();
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private void btnAjouter_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                AjouterRecherche();
            }
            catch (System.Exception)
            {

                throw;
            }

        }

        private void btnFermer_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private void btnModifier_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (lstRecherches.SelectedItem != null)
                    ModifierRecherche();
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private void btnSupprimer_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            { 
                // Short-circuit evaluation means the question is asked only when a row is
                // selected. Yes is the default button and the only answer that deletes.
                if (lstRecherches.SelectedItem != null && System.Windows.MessageBox.Show("Êtes-vous certains de vouloir supprimer cette recherche?",
                    "Supprimer", System.Windows.MessageBoxButton.YesNo,
                     System.Windows.MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.Yes) ==
                     System.Windows.MessageBoxResult.Yes)
                    SupprimerRecherche();

            }
            catch (System.Exception)
            {
                throw;
            }
        }


        #endregion
    }
}
