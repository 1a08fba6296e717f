/*
 * Edits one row of the "Recherches" table held by a shared DataManager in a modal dialog.
 * ShowFormDialog stores the manager and optional id, then InitData picks the existing row or a new
 * detached one, and DisplayData copies its fields into the controls before the dialog opens. On
 * OK, ReadData writes the controls back, a new row is added, the table's changes are accepted and
 * any photo name cleared during the dialog is passed to RemoveFile. On Cancel the table's pending
 * changes are rejected.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Data;

namespace Historia.Formulaires
{
    public partial class frmRecherche
    {
        protected DataManager _dm;
        protected DataRow _dr;
        /// <summary>
        /// Null means a new row is created instead of an existing one being edited.
        /// </summary>
        protected Int32? _idRecherche = null;
        /// <summary>
        /// Photo name cleared from the row during this dialog. ChangerImage hands it on, and
        /// btnOK_Click passes it to RemoveFile.
        /// </summary>
        protected String _photoRetiree = null;

        public frmRecherche()
        {
            this.InitializeComponent();
        }

        public Boolean? ShowFormDialog(ref DataManager dataManager, Int32? idRecherche = null)
        {
            _dm = dataManager;

            _idRecherche = idRecherche;

            InitData();

            LoadData();

            DisplayData();

            return this.ShowDialog();
        }

        protected void InitData()
        {
            if (_idRecherche.HasValue)
            {
                // The id is concatenated into a filter expression, so 7 gives "id_recherche = 7".
                // First throws InvalidOperationException when no row matches.
                _dr = _dm.DB.Tables["Recherches"].Select("id_recherche = " + _idRecherche.ToString()).First();
            }
            else
            {
                // The new row stays detached from the table until btnOK_Click adds it.
                _dr = _dm.DB.Tables["Recherches"].NewRow();
            }
        }

        protected void LoadData()
        {

        }

        protected void DisplayData()
        {
            txtNom.Text = _dr.Field<String>("nom");
            cboCategorie.Text = _dr.Field<String>("categorie");
            txtUrl.Text = _dr.Field<String>("url");
            txtDescription.Text = _dr.Field<String>("description");
            txtNotes.Text = _dr.Field<String>("notes");

            AfficherImage();
        }

        protected void ReadData()
        {
            _dr.SetField<String>("nom", txtNom.Text);
            _dr.SetField<String>("categorie", cboCategorie.Text);
            _dr.SetField<String>("url", txtUrl.Text);
            _dr.SetField<String>("description", txtDescription.Text);
            _dr.SetField<String>("notes", txtNotes.Text);
        }

        #region Image
        protected void ChangerImage()
        {
            String nomFichier;

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".jpg"; // Default file extension
            dlg.Filter = "Toute les images |*.bmp;*.gif;*.jpg;*.png|BMP |*.bmp|GIF |*.gif|JPEG |*.jpg|PNG |*.png"; // Filter files by extension

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process open file dialog box results 
            if (result == true)
            {
                // The extension comes from the last dot of the chosen path, so a name "Rome" and a
                // file "C:\img\a.png" give "projet_Rome.png".
                nomFichier = "projet_" + txtNom.Text + dlg.FileName.Substring(dlg.FileName.LastIndexOf("."));

                // The current photo name, or the one removed in this dialog, is passed along with
                // the new one; the row is only updated when the copy reports success.
                if (_dm.CopierFichier(dlg.FileName, _dr.Field<String>("photo") ?? _photoRetiree, nomFichier))
                {
                    _dr.SetField<String>("photo", nomFichier);
                    _photoRetiree = null;
                    AfficherImage();
                }
            }
        }

        protected void RemoveImage()
        {
            // The file is removed only on OK, so cancelling afterwards restores the row's photo
            // name with its file.
            _photoRetiree = _dr.Field<String>("photo") ?? _photoRetiree;
            _dr.SetField<String>("photo", null);
            AfficherImage();
        }

        protected void AfficherImage()
        {
            // An empty name is treated like null and shows the placeholder image.
            if (!String.IsNullOrEmpty(_dr.Field<String>("photo")))
            {
                imgRecherche.Source = _dm.GetImage(_dr.Field<String>("photo"));
            }
            else
            {
                imgRecherche.Source = new BitmapImage(new Uri("pack://application:,,,/Historia;component/Images/ImageNone.png"));
            }
        }
        #endregion

        #region Événements
        private void btnAnnuler_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
                // RejectChanges undoes every pending change in the whole table, not only this row,
                // including a photo field cleared by RemoveImage.
                _dm.DB.Tables["Recherches"].RejectChanges();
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
                ReadData();

                // Only a new row needs adding, because an edited row is already in the table.
                if (!_idRecherche.HasValue) { _dm.DB.Tables["Recherches"].Rows.Add(_dr); }

                // Accepting here commits every pending change in the table, so a later Cancel
                // cannot roll this edit back.
                _dm.DB.Tables["Recherches"].AcceptChanges();
                // _photoRetiree is null when no photo was removed, or when ChangerImage replaced
                // it afterwards.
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
                this.ChangerImage();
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
                this.RemoveImage();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
