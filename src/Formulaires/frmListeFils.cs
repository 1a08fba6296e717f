/*
 * Shows the Fils table in a modal list where the user edits, adds or deletes rows through frmFil.
 * ShowFormDialog opens the window and must first store the caller's DataManager, because binding
 * and every action read _dm. The list binds to the table's DefaultView, so changes made in the
 * table show up without rebinding.
 */
using System.Data;

namespace Historia.Formulaires
{
    /// <summary>
    /// Interaction logic for frmListeFils.xaml
    /// </summary>
    public partial class frmListeFils
    {

        #region "Class variables"

            /// <summary>
            /// Shared data manager from the caller. It is passed by ref to frmFil, so if that
            /// dialog assigns a new manager, this field holds it afterwards.
            /// </summary>
            protected DataManager _dm;

        #endregion

        #region "Constructors"

            public frmListeFils()
            {
                InitializeComponent();
            }

        #endregion

        #region "Functions"

            public bool? ShowFormDialog(ref DataManager dataManager)
            {
                _dm = dataManager;
                // Must follow the assignment above, since DisplayData reads _dm.
                DisplayData();

                return ShowDialog();
            }

            protected void DisplayData()
            {
                lstFils.ItemsSource = _dm.DB.Tables["Fils"].DefaultView;
            }

            protected void ModifierFil()
            {
                frmFil fil = new frmFil { Owner = this };

                // The cast relies on DisplayData having bound DataRowView items. Field<int> throws
                // if id_fil is null in the selected row.
                fil.ShowFormDialog(ref _dm,
                    ((System.Data.DataRowView)lstFils.SelectedItem).Row.Field<int>("id_fil"));
            }

            protected void AjouterFil()
            {
                frmFil fil = new frmFil();
                fil.Owner = this;

                fil.ShowFormDialog(ref _dm, null);
            }

            protected void SupprimerFil()
            {
                ((System.Data.DataRowView)lstFils.SelectedItem).Row.Delete();
                // AcceptChanges on the whole DB commits pending changes in every table, not only
                // Fils. It also removes the deleted row from its table instead of leaving it
                // marked Deleted.
                _dm.DB.AcceptChanges();
            }

        #endregion

        #region "Event Handlers"

        private void lstFils_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Without this check, a double-click with nothing selected would fail when
                // ModifierFil casts the null selection.
                if (lstFils.SelectedItem != null)
                    ModifierFil();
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
                AjouterFil();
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
                if (lstFils.SelectedItem != null)
                    ModifierFil();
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
                // The && skips the prompt when nothing is selected. Yes is the default button, and
                // only a Yes answer deletes.
                if (lstFils.SelectedItem != null && System.Windows.MessageBox.Show("Êtes-vous certains de vouloir supprimer ce fil?",
                    "Supprimer", System.Windows.MessageBoxButton.YesNo,
                     System.Windows.MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.Yes) ==
                     System.Windows.MessageBoxResult.Yes)
                    SupprimerFil();

            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #endregion
   }
}
