/*
 * Dialog that edits one row of the Fils table in the shared DataSet: its name, abbreviation and
 * color. ShowFormDialog stores _dm and _idFil, InitData picks or creates the row, DisplayData
 * fills the text boxes and the window opens modally; OK copies the boxes back and commits, while
 * Annuler rolls back the table.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Historia.Formulaires
{
    /// <summary>
    /// Interaction logic for frmFil.xaml
    /// </summary>
    public partial class frmFil : Window
    {
        protected DataManager _dm;
        /// <summary>
        /// Null means a new row is being created.
        /// </summary>
        protected int? _idFil;
        protected DataRow _dr;

        public frmFil()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the dialog result: true after OK, false after Annuler.
        /// </summary>
        public bool? ShowFormDialog(ref DataManager dataManager, int? idFil = null)
        {
            _dm = dataManager;
            _idFil = idFil;

            InitData();
            LoadData();
            DisplayData();

            return this.ShowDialog();
        }

        protected void InitData()
        {
            if (_idFil.HasValue)
            {
                // The filter text is built from the id, e.g. "id_fil = 3"; First throws when no
                // row matches.
                _dr = (from p in _dm.DB.Tables[DataManager.FILS].Select("id_fil = " + _idFil.ToString())
                     select p).First();
            }
            else
            {
                // NewRow gives a detached row that joins the table only on OK.
                _dr = _dm.DB.Tables[DataManager.FILS].NewRow();
            }
        }

        protected void LoadData()
        {
           
        }

        protected void DisplayData()
        {
            // Field<string> returns null for a DBNull value, so an empty column shows an empty
            // box.
            this.txtNom.Text = _dr.Field<string>("nom");
            this.txtAbreviation.Text = _dr.Field<string>("abreviation");
            this.txtCouleur.Text = _dr.Field<string>("couleur");
        }

        protected void ReadData()
        {
            _dr.SetField<string>("nom", txtNom.Text);
            _dr.SetField<string>("abreviation", txtAbreviation.Text);
            _dr.SetField<string>("couleur", txtCouleur.Text);
        }

        private void btnAnnuler_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
                // RejectChanges reverts every pending change in the table, not only this row; a
                // new, detached row is simply dropped.
                _dm.DB.Tables[DataManager.FILS].RejectChanges();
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

                if (!_idFil.HasValue)
                {
                    // Only a new row is added; an existing one is already in the table.
                    _dm.DB.Tables[DataManager.FILS].Rows.Add(_dr);
                }
                // The commit is in memory only; the archive is written when Enregistrer runs.
                _dm.DB.Tables[DataManager.FILS].AcceptChanges();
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
