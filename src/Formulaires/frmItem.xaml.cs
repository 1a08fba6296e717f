/*
 * Dialog that edits one row of the items table held by a shared DataManager, or a new detached row
 * when no id is given. ShowFormDialog runs InitData, LoadData and DisplayData in that order:
 * DisplayData reads the row InitData picks and sets the category text after LoadData has filled
 * the choices. OK copies the fields back, adds a new row to the table and commits the table;
 * Annuler rolls back the table's uncommitted changes.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Historia.Formulaires
{
    /// <summary>
    /// Interaction logic for frmItem.xaml
    /// </summary>
    public partial class frmItem : Window
    {
        protected DataManager _dm;
        protected int? _idItem = null;
        protected DataRow _dr;

        public frmItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Edits the item whose id is idItem, or a new one when idItem is null.
        /// </summary>
        public bool? ShowFormDialog(ref DataManager dataManager, int? idItem = null)
        {
            _dm = dataManager;
            _idItem = idItem;

            InitData();
            LoadData();
            DisplayData();

            return this.ShowDialog();
        }

        protected void InitData()
        {
            if (_idItem.HasValue)
            {
                // The filter is built from the id, so id 7 gives "id_item = 7"; First throws
                // InvalidOperationException when no row matches.
                _dr = _dm.DB.Tables[DataManager.ITEMS].Select("id_item = " + _idItem.ToString()).First();
            }
            else
            {
                // NewRow gives a row that is not yet in the table; it joins the table only in
                // btnOK_Click.
                _dr = _dm.DB.Tables[DataManager.ITEMS].NewRow();
            }
        }

        protected void LoadData()
        {
            cboCategorie.Items.Clear();
            // Each distinct category already used by an item becomes one choice.
            var catGroup = (from tbl in _dm.DB.Tables[DataManager.ITEMS].AsEnumerable()
                       group tbl by tbl.Field<string>("categorie") into groupedTbl
                       select groupedTbl);
            // Items with no category form one group whose key is null, so they also yield an
            // entry.
            foreach (var g in catGroup)
            {
                cboCategorie.Items.Add(new ComboBoxItem() { Content = g.Key });
            }
        }

        protected void DisplayData()
        {
            this.txtNom.Text = _dr.Field<string>("nom");
            this.cboCategorie.Text = _dr.Field<string>("categorie");
            this.txtDescription.Text = _dr.Field<string>("description");
        }

        protected void ReadData()
        {
            _dr.SetField<string>("nom", txtNom.Text);
            _dr.SetField<string>("categorie", cboCategorie.Text);
            _dr.SetField<string>("description", txtDescription.Text);
        }

        private void btnAnnuler_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
                // RejectChanges reverts every uncommitted change of the items table, not only this
                // row's; a new row was never added, so it is dropped with the form.
                _dm.DB.Tables[DataManager.ITEMS].RejectChanges();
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

                if (!_idItem.HasValue)
                {
                    // Only a new row needs adding; an existing row is already in the table and has
                    // been edited in place.
                    _dm.DB.Tables[DataManager.ITEMS].Rows.Add(_dr);
                }
                // Committing the whole items table means a later RejectChanges can no longer undo
                // these edits.
                _dm.DB.Tables[DataManager.ITEMS].AcceptChanges();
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
