/*
 * Dialog that edits the title and start date of the single project row held by a shared
 * DataManager. ShowFormDialog picks the row, copies its fields into the controls and shows the
 * form modally. OK writes the controls back and commits the project table; Annuler closes without
 * touching the row.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;

namespace Historia.Formulaires
{
    /// <summary>
    /// Interaction logic for frmProjet.xaml
    /// </summary>
    public partial class frmProjet : Window
    {
        protected DataManager _dm;
        protected DataRow _dr;

        public frmProjet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Edits the project row; true on OK, false otherwise, never null.
        /// </summary>
        public bool? ShowFormDialog(ref DataManager dataManager)
        {
            _dm = dataManager;

            InitData();
            DisplayData();

            return this.ShowDialog() == true;
        }

        protected void InitData()
        {
            // The project is the row whose id_projet is 1, as MainWindow.UpdateTitle expects.
            _dr = _dm.DB.Tables[DataManager.PROJET].Select("id_projet = 1").First();
        }

        protected void DisplayData()
        {
            this.txtTitre.Text = _dr.Field<string>("titre");
            // A DBNull start date reads as null, leaving the date picker empty.
            this.dtpDateDebut.SelectedDate = _dr.Field<DateTime?>("date_debut");
        }

        protected void ReadData()
        {
            _dr.SetField<string>("titre", txtTitre.Text);
            // An empty date picker gives null, which SetField stores as DBNull.
            _dr.SetField<DateTime?>("date_debut", dtpDateDebut.SelectedDate);
        }

        private void btnAnnuler_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ReadData runs only on OK, so the row is still unchanged here.
                this.DialogResult = false;
                this.Close();
            }
            catch (Exception)
            {

                throw;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ReadData();
                // Committing the project table makes the new title and date its current values.
                _dm.DB.Tables[DataManager.PROJET].AcceptChanges();
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
