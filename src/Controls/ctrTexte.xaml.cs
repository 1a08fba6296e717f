/*
 * Shows one chapter and one of its scenes from an in-memory DataSet as an editing panel, and
 * writes edits straight back into the DataRow held in each tree item's Tag. Setting Chapitre or
 * Scene stores the tree item and at once rebuilds the matching part of the panel. Scene also reads
 * the chapter row, so Chapitre has to be assigned first. Text-change handlers copy the summaries,
 * scene text and names into the rows as the user types, and the names are also copied into the
 * tree item headers. Date and time boxes are checked only when they lose focus, and bad input
 * brings up a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Data;

namespace Historia.Controls
{
    public partial class ctrTexte : UserControl
    {
        #region Attributs
        /// <summary>
        /// Tree item for the displayed chapter. Its Tag must hold the chapter's DataRow, and its
        /// Header must be a StackPanel whose third child is a TextBlock, because the name handler
        /// relies on both.
        /// </summary>
        protected TreeViewItem _chapitre;
        /// <summary>
        /// Tree item for the displayed scene, with the same Tag and Header layout as the chapter
        /// item.
        /// </summary>
        protected TreeViewItem _scene;
        #endregion

        #region Constructeur
        public ctrTexte()
        {
            InitializeComponent();
            // Runs after InitializeComponent because the text boxes it styles exist only once the
            // XAML has been loaded.
            UpdateTextboxFont();
        }
        #endregion

        #region Propriétés
        public TreeViewItem Chapitre 
        {
            get
            {
                return _chapitre;
            }
            set
            {
                _chapitre = value;
                // Redraws at once, so assigning null hides the whole control.
                AfficherChapitre();
            }

        }
        public TreeViewItem Scene
        {
            get
            {
                return _scene;
            }
            set
            {
                _scene = value;
                // When the value is not null, AfficherScene reads Chapitre.Tag, so the chapter
                // item must already be set.
                AfficherScene();
            }
        
        }
        #endregion

        #region Méthodes
        /// <summary>
        /// Rebuilds the chapter expander header from scratch on each call: a label with the
        /// one-based order and an editable name box. A row with ordre 0 shows as "1.".
        /// </summary>
        protected void AfficherChapitre()
        {
            if (Chapitre != null)
            {
                DataRow chapitre = (DataRow)Chapitre.Tag;

                StackPanel sp = new StackPanel();
                sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

                Label lbl = new Label();
                lbl.Content = (chapitre.Field<Int16>("ordre") + 1).ToString() + ".";
                lbl.VerticalAlignment = VerticalAlignment.Center;

                TextBox txt = new TextBox();
                txt.BorderBrush = null;
                txt.MaxLength = 255;
                txt.Margin = new System.Windows.Thickness(0, 2, 0, 0);
                txt.Text = chapitre.Field<string>("nom");
                // A new box is built on every call, so the handler is attached only to the box now
                // on screen.
                txt.TextChanged += new TextChangedEventHandler(txtNomChapitre_TextChanged);

                sp.Children.Add(lbl);
                sp.Children.Add(txt);

                expChapitre.Header = sp;
                txtResumeChapitre.Text = chapitre.Field<string>("resume");

                this.Visibility = Visibility.Visible;
            }
            else
            {
                txtResumeChapitre.Text = "";

                // Hidden rather than Collapsed, so the control keeps its layout space while no
                // chapter is chosen.
                this.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Fills the scene part of the panel from the scene row: header, linked names, date, time,
        /// summary and text. The header label joins the two one-based orders, so chapter ordre 1
        /// and scene ordre 2 give "2.3".
        /// </summary>
        public void AfficherScene()
        {            
            if (Scene != null)
            {
                DataRow scene = (DataRow)Scene.Tag;
                DataRow chapitre = (DataRow)Chapitre.Tag;

                StackPanel sp = new StackPanel();
                sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

                Label lbl = new Label();
                lbl.Content = (chapitre.Field<Int16>("ordre") + 1).ToString() + "." + (scene.Field<Int16>("ordre") + 1).ToString();
                lbl.VerticalAlignment = VerticalAlignment.Center;

                TextBox txt = new TextBox();
                txt.BorderBrush = null;
                txt.MaxLength = 255;
                txt.Margin = new System.Windows.Thickness(0, 2, 0, 0);
                txt.Text = scene.Field<string>("nom");
                txt.TextChanged += new TextChangedEventHandler(txtNomScene_TextChanged);

                sp.Children.Add(lbl);
                sp.Children.Add(txt);

                expScene.Header = sp;

                // Each of the four lists follows the same path. It goes through the scene's rows
                // in a link table, takes the parent row in the linked table and appends its
                // abbreviation or name followed by ", ". Two linked rows A and B give "A, B, ",
                // and none give an empty box.
                txtFils.Text = "";
                foreach (DataRow drFils in scene.GetChildRows("FK_Scenes_Fils_Scenes"))
                {
                    DataRow drFil = drFils.GetParentRow("FK_Fils_Fils_Scenes");
                    txtFils.Text += drFil.Field<string>("abreviation") + ", ";
                }

                txtPersonnages.Text = "";
                foreach (DataRow drPersonnages in scene.GetChildRows("FK_Scenes_Personnages_Scenes"))
                {
                    DataRow drPersonnage = drPersonnages.GetParentRow("FK_Personnages_Personnages_Scenes");
                    txtPersonnages.Text += drPersonnage.Field<string>("abreviation") + ", ";
                }

                txtLieux.Text = "";
                foreach (DataRow drLieux in scene.GetChildRows("FK_Scenes_Lieux_Scenes"))
                {
                    DataRow drLieu = drLieux.GetParentRow("FK_Lieux_Lieux_Scenes");
                    txtLieux.Text += drLieu.Field<string>("nom") + ", ";
                }

                txtItems.Text = "";
                foreach (DataRow drItems in scene.GetChildRows("FK_Scenes_Items_Scenes"))
                {
                    DataRow drItem = drItems.GetParentRow("FK_Items_Items_Scenes");
                    txtItems.Text += drItem.Field<string>("nom") + ", ";
                }

                // A null column leaves the box empty, because Field<Int16?> gives null for DBNull.
                if (scene.Field<Int16?>("annee") != null) txtAnnee.Text = scene.Field<Int16?>("annee").ToString();
                else txtAnnee.Text = "";
                if (scene.Field<Int16?>("mois") != null) txtMois.Text = scene.Field<Int16?>("mois").ToString();
                else txtMois.Text = "";
                if (scene.Field<Int16?>("jour") != null) txtJour.Text = scene.Field<Int16?>("jour").ToString();
                else txtJour.Text = "";
                // Only the time of day is shown, and the date part of the stored DateTime is
                // ignored. A time of 7:05:09 is shown as "07", "05", "09".
                if (scene.Field<DateTime?>("heure") != null)
                {
                    txtHeure.Text = scene.Field<DateTime?>("heure").Value.Hour.ToString("00");
                    txtMinute.Text = scene.Field<DateTime?>("heure").Value.Minute.ToString("00");
                    txtSeconde.Text = scene.Field<DateTime?>("heure").Value.Second.ToString("00");
                }
                else
                {
                    txtHeure.Text = "";
                    txtMinute.Text = "";
                    txtSeconde.Text = "";
                }
                txtResumeScene.Text = scene.Field<string>("resume");
                txtTexte.Text = scene.Field<string>("texte");

                expScene.Visibility = Visibility.Visible;
                txtTexte.Visibility = Visibility.Visible;
            }
            else
            {
                txtFils.Text = "";
                txtPersonnages.Text = "";
                txtLieux.Text = "";
                txtItems.Text = "";
                txtResumeScene.Text = "";
                txtTexte.Text = "";

                // The chapter part stays visible; only the scene expander and the text box are
                // hidden.
                expScene.Visibility = Visibility.Hidden;
                txtTexte.Visibility = Visibility.Hidden;
            }            
        }
        /// <summary>
        /// Public, so it can be called again from outside to apply new settings. Each call builds
        /// new FontFamily objects from the saved family names and sizes.
        /// </summary>
        public void UpdateTextboxFont()
        {
            txtResumeChapitre.FontFamily = new System.Windows.Media.FontFamily(Properties.Settings.Default.ChapterSummaryFont);
            txtResumeChapitre.FontSize = Properties.Settings.Default.ChapterSummaryFontSize;

            txtResumeScene.FontFamily = new System.Windows.Media.FontFamily(Properties.Settings.Default.SceneSummaryFont);
            txtResumeScene.FontSize = Properties.Settings.Default.SceneSummaryFontSize;

            txtTexte.FontFamily = new System.Windows.Media.FontFamily(Properties.Settings.Default.SceneTextFont);
            txtTexte.FontSize = Properties.Settings.Default.SceneTextFontSize;
        }
        #endregion

        #region Gestion des événements.
        /// <summary>
        /// Writes the chapter summary into the row on every change of the box. Nothing happens
        /// while no chapter is set.
        /// </summary>
        private void txtResumeChapitre_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Chapitre != null)
            {
                DataRow chapitre = (DataRow)Chapitre.Tag;
                chapitre.SetField<string>("resume",txtResumeChapitre.Text);
            }
        }
        private void txtResumeScene_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Scene != null)
            {
                DataRow scene = (DataRow)Scene.Tag;
                scene.SetField<string>("resume", txtResumeScene.Text);
            }
        }
        /// <summary>
        /// Works like the summary handlers, for the scene's full text column.
        /// </summary>
        private void txtTexte_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Scene != null)
            {
                DataRow scene = (DataRow)Scene.Tag;
                scene.SetField<string>("texte", txtTexte.Text);
            }
        }    
        /// <summary>
        /// Keeps the row's name and the tree label in step. The sender is the box built in
        /// AfficherChapitre. The tree item's header must hold a TextBlock at index 2, or the cast
        /// throws.
        /// </summary>
        private void txtNomChapitre_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Chapitre != null)
            {
                DataRow chapitre = (DataRow)Chapitre.Tag;
                chapitre.SetField<string>("nom", ((TextBox)sender).Text);
                TextBlock txt = (TextBlock)((StackPanel)Chapitre.Header).Children[2];
                txt.Text = ((TextBox)sender).Text;
            }
        }
        /// <summary>
        /// Scene version of the chapter name handler, with the same header layout required of the
        /// scene tree item.
        /// </summary>
        private void txtNomScene_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Scene != null)
            {
                DataRow scene = (DataRow)Scene.Tag;
                scene.SetField<string>("nom", ((TextBox)sender).Text);
                TextBlock txt = (TextBlock)((StackPanel)Scene.Header).Children[2];
                txt.Text = ((TextBox)sender).Text;
            }
        }
        /// <summary>
        /// Checks the year only when the box loses focus. Empty text stores null, and a value from
        /// 0 to 9999 is stored. Any other value shows a message, clears the box and stores null.
        /// "-5" fails the range test, while "40000" or "abc" makes Convert.ToInt16 throw and ends
        /// in the catch with the same result.
        /// </summary>
        private void txtAnnee_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Scene != null)
            {
                try
                {
                    DataRow scene = (DataRow)Scene.Tag;
                    if (txtAnnee.Text.Length > 0)
                    {
                        if (Convert.ToInt16(txtAnnee.Text) >= 0 && Convert.ToInt16(txtAnnee.Text) <= 9999)
                        {
                            scene.SetField<Int16?>("annee", Convert.ToInt16(txtAnnee.Text));
                        }
                        else
                        {
                            MessageBox.Show("L'année est invalide. Elle doit être comprise entre 0 et 9999.", "Saisie Invalide", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            txtAnnee.Text = "";
                            scene.SetField<Int16?>("annee", null);
                        }
                    }
                    else
                    {
                        scene.SetField<Int16?>("annee", null);
                    }
                }
                catch (Exception)
                {
                    // On a parse failure the box is cleared and the row's year with it.
                    MessageBox.Show("L'année est invalide. Elle doit être comprise entre 0 et 9999.", "Saisie Invalide", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    txtAnnee.Text = "";
                    ((DataRow)Scene.Tag).SetField<Int16?>("annee", null);
                }                
            }
        }
        /// <summary>
        /// Same pattern as the year, with the range 1 to 12, so "13" is rejected and the month is
        /// set to null.
        /// </summary>
        private void txtMois_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Scene != null)
            {
                try
                {
                    DataRow scene = (DataRow)Scene.Tag;
                    if (txtMois.Text.Length > 0)
                    {
                        if (Convert.ToInt16(txtMois.Text) >= 1 && Convert.ToInt16(txtMois.Text) <= 12)
                        {
                            scene.SetField<Int16?>("mois", Convert.ToInt16(txtMois.Text));
                        }
                        else
                        {
                            MessageBox.Show("Le mois est invalide. il doit être comprise entre 1 et 12.", "Saisie Invalide", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            scene.SetField<Int16?>("mois", null);
                            txtMois.Text = "";
                        }
                    }
                    else
                    {
                        scene.SetField<Int16?>("mois", null);
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Le mois est invalide. il doit être comprise entre 1 et 12.", "Saisie Invalide", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    txtMois.Text = "";
                    ((DataRow)Scene.Tag).SetField<Int16?>("mois", null);
                }                
            }
        }
        /// <summary>
        /// Same pattern again with 1 to 31. The day is checked on its own, whatever the month, so
        /// 31 is accepted for any month.
        /// </summary>
        private void txtJour_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Scene != null)
            {
                try
                {
                    DataRow scene = (DataRow)Scene.Tag;
                    if (txtJour.Text.Length > 0)
                    {
                        if (Convert.ToInt16(txtJour.Text) >= 1 && Convert.ToInt16(txtJour.Text) <= 31)
                        {
                            scene.SetField<Int16?>("jour", Convert.ToInt16(txtJour.Text));
                        }
                        else
                        {
                            MessageBox.Show("Le jour est invalide. il doit être comprise entre 1 et 31.", "Saisie Invalide", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            txtJour.Text = "";
                            scene.SetField<Int16?>("jour", null);
                        }
                    }
                    else
                    {
                        scene.SetField<Int16?>("jour", null);
                    }    
                }
                catch (Exception)
                {
                    MessageBox.Show("Le jour est invalide. il doit être comprise entre 1 et 31.", "Saisie Invalide", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    txtJour.Text = "";
                    ((DataRow)Scene.Tag).SetField<Int16?>("jour", null);
                }                
            }
        }
        /// <summary>
        /// Reads the hour, minute and second boxes together. If any of the three is empty, the
        /// stored time becomes null. When all three parse and are in range, the time is stored on
        /// today's date. Unlike the date handlers, a value out of range such as hour 24, or a
        /// non-numeric one that makes Convert.ToInt32 throw, only shows a message. The boxes and
        /// the stored time are left as they were.
        /// </summary>
        private void txtHeure_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Scene != null)
            {
                try
                {
                    DataRow scene = (DataRow)Scene.Tag;
                    if (txtHeure.Text.Length > 0 && txtMinute.Text.Length > 0 && txtSeconde.Text.Length > 0)
                    {
                        if (Convert.ToInt32(txtHeure.Text) >= 0 && Convert.ToInt32(txtHeure.Text) <= 23 && Convert.ToInt32(txtMinute.Text) >= 0 && Convert.ToInt32(txtMinute.Text) <= 59 && Convert.ToInt32(txtSeconde.Text) >= 0 && Convert.ToInt32(txtSeconde.Text) <= 59)
                        {
                            scene.SetField<DateTime>("heure", new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Convert.ToInt32(txtHeure.Text), Convert.ToInt32(txtMinute.Text), Convert.ToInt32(txtSeconde.Text)));
                        }
                        else
                        {
                            MessageBox.Show("L'heure est invalide.", "Saisie Invalide", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                    else
                    {
                        scene.SetField<DateTime?>("heure", null);
                    } 
                }
                catch (Exception)
                {
                    MessageBox.Show("L'heure est invalide..", "Saisie Invalide", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                

            }
        }
        #endregion


    }
}
