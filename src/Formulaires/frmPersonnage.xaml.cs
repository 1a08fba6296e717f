/*
 * Dialog for creating or editing one character row in the DataManager's Personnages table.
 * ShowFormDialog is the entry point: it picks or creates the row, fills the category list, copies
 * the row into the form and only then shows the window modally. Form values reach the row only on
 * OK, which checks the age, copies the form back, adds a new row to the table and accepts the
 * table's changes; Annuler rejects them. A new photo is copied at once through the DataManager,
 * but removing a photo only records its name, and the file is deleted on OK.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace Historia.Formulaires
{
    public partial class frmPersonnage : Window
    {
        #region Attributs
        /// <summary>
        /// Shared with the caller through ShowFormDialog; its DB DataSet holds the Personnages
        /// table.
        /// </summary>
        protected DataManager _dm;
        /// <summary>
        /// The row being edited. For a new character it stays detached from the table until OK adds
        /// it.
        /// </summary>
        protected DataRow _dr;
        /// <summary>
        /// Null means a new character.
        /// </summary>
        protected int? _idPersonnage = null;
        /// <summary>
        /// Name of a photo taken off this character during the dialog. It is kept so that OK can
        /// delete the file and a later change can replace it.
        /// </summary>
        protected string _photoRetiree = null;
        #endregion

        #region Constructeur.
        public frmPersonnage()
        {
            InitializeComponent();
        }
        #endregion

        #region Methodes
        /// <summary>
        /// Returns the ShowDialog result: true after OK, false after Annuler.
        /// </summary>
        public bool? ShowFormDialog(ref DataManager dataManager, int? idPersonnage = null)
        {
            _dm = dataManager;
            _idPersonnage = idPersonnage;

            InitData();
            LoadData();
            DisplayData();

            return this.ShowDialog();
        }
        protected void InitData()
        {
            // With id 12 the filter reads "id_personnage = 12". First throws if no row matches.
            if (_idPersonnage != null)
                _dr = _dm.DB.Tables["Personnages"].Select(String.Format("id_personnage = {0}",_idPersonnage)).First();
            else
            {
                _dr = _dm.DB.Tables["Personnages"].NewRow();
                // The new row's order is the table's row count plus one, so with four rows it gets
                // 5.
                _dr.SetField<Int16>("ordre", Convert.ToInt16(_dm.DB.Tables["Personnages"].Rows.Count + 1));
            }
        }
        protected void LoadData()
        {
            cboCategorie.Items.Clear();

            // Grouping by category gives each distinct category once, in the order first seen, so
            // the combo gets one item per category.
            var categories =
                from tbl in _dm.DB.Tables["Personnages"].AsEnumerable()
                group tbl by tbl.Field<string>("categorie") into groupedTbl
                select groupedTbl;

            foreach (var cat in categories)
            {
                cboCategorie.Items.Add(
                    new ComboBoxItem()
                    {
                        Content = cat.Key
                    });
            }
        }
        protected void DisplayData()
        {
            txtNom.Text = _dr.Field<string>("nom");
            // A null age leaves the box as it is.
            if (_dr.Field<Int16?>("age") != null) txtAge.Text = _dr.Field<Int16?>("age").ToString();
            txtSexe.Text = _dr.Field<string>("sexe");
            txtRole.Text = _dr.Field<string>("role");
            txtDescription.Text = _dr.Field<string>("description");
            txtNotes.Text = _dr.Field<string>("notes");
            txtAbreviation.Text = _dr.Field<string>("abreviation");
            cboCategorie.Text = _dr.Field<string>("categorie");
            AfficherImage();
        }
        protected void ReadData()
        {
            _dr.SetField<string>("nom", txtNom.Text);
            // OK has already checked that the text is a valid Int16.
            if (!String.IsNullOrEmpty(txtAge.Text))
                _dr.SetField<Int16?>("age", Convert.ToInt16(txtAge.Text));
            else
                _dr.SetField<Int16?>("age", null);
            _dr.SetField<string>("sexe", txtSexe.Text);
            _dr.SetField<string>("role", txtRole.Text);
            _dr.SetField<string>("description", txtDescription.Text);
            _dr.SetField<string>("notes", txtNotes.Text);
            _dr.SetField<string>("abreviation", txtAbreviation.Text);
            _dr.SetField<string>("categorie", cboCategorie.Text);
        }
        /// <summary>
        /// Nothing changes when the file dialog is cancelled.
        /// </summary>
        protected void ChangerImage()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".jpg";
            openFileDialog.Filter = "Toute les images |*.bmp;*.gif;*.jpg;*.png|BMP |*.bmp|GIF |*.gif|JPEG |*.jpg|PNG |*.png";

            if (openFileDialog.ShowDialog() == true)
            {
                // The stored name is "personnage_" plus the character name plus the chosen file's
                // extension, so the name "Hero" and a file ending in ".png" give
                // "personnage_Hero.png".
                string filename = "personnage_" + this.txtNom.Text + openFileDialog.FileName.Substring(openFileDialog.FileName.LastIndexOf("."));
                // The photo field changes only when the copy reports success. A picture removed in
                // this dialog is still in the archive, so it is replaced here.
                if (_dm.CopierFichier(openFileDialog.FileName,_dr.Field<string>("photo") ?? _photoRetiree, filename))
                {
                    _dr.SetField<string>("photo",filename);
                    _photoRetiree = null;
                    AfficherImage();
                }
            }
        }
        protected void RemoveImage()
        {
            // The picture leaves the archive only on OK, so Annuler keeps both the name and the
            // file.
            _photoRetiree = _dr.Field<string>("photo") ?? _photoRetiree;
            _dr.SetField<string>("photo",null);
            AfficherImage();
        }
        /// <summary>
        /// Falls back to the packaged ImageNone picture when the row has no photo name or an empty
        /// one.
        /// </summary>
        protected void AfficherImage()
        {
            if (!String.IsNullOrEmpty(_dr.Field<string>("photo")))
            {
                imgPersonnage.Source = _dm.GetImage(_dr.Field<string>("photo"));
            }
            else
            {
                imgPersonnage.Source = new BitmapImage(new Uri("pack://application:,,,/Historia;component/Images/ImageNone.png"));
            }
        }
        #endregion

        #region Gestion des événements.
        private void btnAnnuler_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
                // Rejects every pending change in the whole Personnages table, not only this row.
                // A new row was never added, so it is simply dropped.
                _dm.DB.Tables["Personnages"].RejectChanges();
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
                Int16 age;
                // A non-numeric age, or one outside Int16, keeps the dialog open to be corrected.
                if (!String.IsNullOrEmpty(txtAge.Text) && !Int16.TryParse(txtAge.Text, out age))
                {
                    MessageBox.Show("L'âge est invalide.", "Saisie Invalide", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                ReadData();
                if (_idPersonnage == null)
                    _dm.DB.Tables["Personnages"].Rows.Add(_dr);
                // Accepts the whole table's changes, then deletes any photo removed in this
                // dialog.
                _dm.DB.Tables["Personnages"].AcceptChanges();
                _dm.RemoveFile(_photoRetiree);
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void btnChangerImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ChangerImage();
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void btnRemoveImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RemoveImage();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
