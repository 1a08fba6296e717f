/*
 * Dialog that edits one row of the Lieux table: name, category, description, notes and a photo
 * stored in the project archive. ShowFormDialog runs InitData, LoadData and DisplayData before
 * opening modally, LoadData filling the category list from values already used. A new photo is
 * written to the archive at once through CopierFichier, whereas a removal only clears the row's
 * photo name and keeps it in _photoRetiree until OK deletes the entry with RemoveFile.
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
    /// <summary>
    /// Interaction logic for frmLieu.xaml
    /// </summary>
    public partial class frmLieu : Window
    {
        protected DataManager _dm;
        protected int? _idLieu = null;
        protected DataRow _dr;
        /// <summary>
        /// Name of a picture cleared from the row but still in the archive; null when nothing is
        /// waiting to be removed.
        /// </summary>
        protected string _photoRetiree = null;

        public frmLieu()
        {
            InitializeComponent();
        }

        public bool? ShowFormDialog(ref DataManager dataManager, int? idLieu = null)
        {
            _dm = dataManager;
            _idLieu = idLieu;

            InitData();
            LoadData();
            DisplayData();

            return this.ShowDialog();
        }

        protected void InitData()
        {
            if (_idLieu.HasValue)
            {
                // First throws when no row has this id.
                _dr = (from p in _dm.DB.Tables[DataManager.LIEUX].Select("id_lieu = " + _idLieu.ToString())
                     select p).First();
            }
            else
            {
                _dr = _dm.DB.Tables[DataManager.LIEUX].NewRow();
            }
        }

        protected void LoadData()
        {
            cboCategorie.Items.Clear();
            // Grouping by categorie yields each value once: rows "Ville", "Forêt", "Ville" give
            // two items, and rows with a null category give one item with no text.
            var catGroup = (from tbl in _dm.DB.Tables[DataManager.LIEUX].AsEnumerable()
                       group tbl by tbl.Field<string>("categorie") into groupedTbl
                       select groupedTbl);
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
            this.txtNotes.Text = _dr.Field<string>("notes");
            this.AfficherImage();
        }

        protected void ReadData()
        {
            _dr.SetField<string>("nom", txtNom.Text);
            _dr.SetField<string>("categorie", cboCategorie.Text);
            _dr.SetField<string>("description", txtDescription.Text);
            _dr.SetField<string>("notes", txtNotes.Text);
        }

        protected void ChangerImage()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".jpg";
            dlg.Filter = "Toute les images |*.bmp;*.gif;*.jpg;*.png|BMP |*.bmp|GIF |*.gif|JPEG |*.jpg|PNG |*.png";
            if (dlg.ShowDialog() == true)
            {
                // The name is "lieu_", the place name and the source extension: "Port" with
                // "C:\img\vue.jpg" gives "lieu_Port.jpg".
                string newFileName = "lieu_" + this.txtNom.Text + dlg.FileName.Substring(dlg.FileName.LastIndexOf("."));
                // The archive is changed before the row; when the copy fails, the row keeps its
                // old photo name and the display is left unchanged. A picture removed in this
                // dialog is still in the archive, so it is replaced here.
                if (_dm.CopierFichier(dlg.FileName, _dr.Field<string>("photo") ?? _photoRetiree, newFileName))
                {
                    _dr.SetField<string>("photo", newFileName);
                    _photoRetiree = null;
                    AfficherImage();
                }
            }
        }

        protected void RemoveImage()
        {
            // The picture is removed from the archive only on OK, so Annuler restores the photo
            // name in the row and the image is still there.
            _photoRetiree = _dr.Field<string>("photo") ?? _photoRetiree;
            _dr.SetField<string>("photo", null);
            AfficherImage();
        }

        protected void AfficherImage()
        {
            // A null or empty name shows the placeholder image.
            if (!String.IsNullOrEmpty(_dr.Field<string>("photo")))
            {
                imgLieu.Source = _dm.GetImage(_dr.Field<string>("photo"));
            }
            else
            {
                imgLieu.Source = new BitmapImage(new Uri("pack://application:,,,/Historia;component/Images/ImageNone.png"));
            }
        }

        private void btnAnnuler_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
                // RejectChanges restores a photo name cleared by RemoveImage, but archive entries
                // already replaced by ChangerImage stay replaced.
                _dm.DB.Tables[DataManager.LIEUX].RejectChanges();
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

                if (!_idLieu.HasValue)
                {
                    _dm.DB.Tables[DataManager.LIEUX].Rows.Add(_dr);
                }
                _dm.DB.Tables[DataManager.LIEUX].AcceptChanges();
                // Runs after the commit; a null name makes RemoveFile return without touching the
                // archive.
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
                // The catch only rethrows, so any error reaches the caller unchanged.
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
    }
}
