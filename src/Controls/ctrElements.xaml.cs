/*
 * Shows the story-element tables of a shared DataManager as five tree views, one per tab
 * (characters, places, items, threads, searches), and lets the user create, edit, delete, expand,
 * collapse and assign entries. Each loader reads a DataTable from _dm.DB, sorts it, and builds
 * TreeViewItem nodes whose Tag holds the source DataRow; category folders carry no Tag. The button
 * and selection handlers dispatch on tabElements.SelectedIndex (0 characters, 1 places, 2 items, 3
 * threads, 4 searches) to the matching tree, and read the DataRow back from the selected node's
 * Tag. Edits go through modal forms that get _dm by reference, deletions mark the DataRow and trim
 * the tree in place, and MAJInformation rebuilds the tblInfo detail table for the current
 * selection. Init must run before anything else, since every loader dereferences _dm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Data;
using Historia.Classes;
using Historia.Formulaires;

namespace Historia.Controls
{
    /// <summary>
    /// Interaction logic for ctrElements.xaml
    /// </summary>
    public partial class ctrElements : UserControl
    {
        /// <summary>
        /// Shared data source set by Init and passed by reference to every edit form; it is null
        /// until Init runs, so any button, selection or DisplayData call before then throws a
        /// NullReferenceException in the loaders or forms.
        /// </summary>
        protected DataManager _dm;

        /// <summary>
        /// CLR wrapper for the routed AssignElementClick event, so handlers can subscribe with +=
        /// in code or attach in markup on an ancestor element.
        /// </summary>
        public event RoutedEventHandler AssignElementClick
        {
            // Handlers are stored in the routed-event system rather than in a delegate field,
            // which is what lets the event bubble to ancestors.
            add { AddHandler(AssignElementClickEvent, value); }
            remove { RemoveHandler(AssignElementClickEvent, value); }
        }
        /// <summary>
        /// Registered with bubble routing and a plain RoutedEventHandler signature; AssignerElement
        /// raises it with an AssignElementRoutedEventArgs, so handlers cast the args to read
        /// ElementType and Element.
        /// </summary>
        public static readonly RoutedEvent AssignElementClickEvent = EventManager.RegisterRoutedEvent("AssignElementClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ctrChapitres));

        /// <summary>
        /// Only loads the markup-defined controls; no data is shown until Init supplies a
        /// DataManager.
        /// </summary>
        public ctrElements()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Entry point: stores the DataManager and fills all five trees at once.
        /// </summary>
        public void Init(ref DataManager dm)
        {
            // Copies the caller's reference into the field; later forms receive ref _dm, so if a
            // form assigns a new DataManager to its parameter, the field changes here but the
            // caller's variable passed to Init does not.
            _dm = dm;
            DisplayData();
        }

        /// <summary>
        /// Rebuilds every tree from the current DataTables; each loader clears its tree first, so
        /// this can be called again after outside changes without duplicating nodes, at the cost of
        /// resetting selection and folder expansion.
        /// </summary>
        public void DisplayData()
        {
            ChargerTreeViewPersonnages();
            ChargerTreeViewLieux();
            ChargerTreeViewItems();
            ChargerTreeViewFils();
            ChargerTreeViewRecherches();
        }

        #region Events

        /// <summary>
        /// Every handler below follows the same shape: it calls one helper and rethrows with a bare
        /// throw, so any exception reaches WPF's dispatcher with its original stack trace, exactly
        /// as if there were no try block.
        /// </summary>
        private void btnNouveau_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NouvelleElement();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Opens the edit form for the selected node of the current tab; does nothing when no data
        /// node is selected.
        /// </summary>
        private void btnModifier_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ModifierElement();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes the selected row after a Yes/No confirmation and removes its node without
        /// reloading the tree.
        /// </summary>
        private void btnSupprimer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SupprimerElement();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Expands the top-level nodes of the current tab's tree.
        /// </summary>
        private void btnAgrandirTout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AgrandirTout();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Collapses the top-level nodes of the current tab's tree.
        /// </summary>
        private void btnRefermerTout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RefermerTout();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// All tree selection handlers call the same refresh; MAJInformation does not look at the
        /// sender but at the selected tab, so it always shows the selection of the visible tree.
        /// </summary>
        private void tvPersonnages_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                MAJInformation();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same refresh as the other trees; selecting a category folder clears the detail table
        /// because folders have no Tag.
        /// </summary>
        private void tvLieux_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                MAJInformation();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same refresh for the items tree.
        /// </summary>
        private void tvItems_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                MAJInformation();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same refresh for the threads tree.
        /// </summary>
        private void tvFils_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                MAJInformation();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Switching tabs reruns the refresh so the detail table follows the newly visible tree's
        /// selection, which each tree keeps while hidden.
        /// </summary>
        private void tabElements_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                MAJInformation();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Bubbles the selected node to ancestors through AssignElementClick.
        /// </summary>
        private void btnAssigner_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AssignerElement();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same refresh for the searches tree.
        /// </summary>
        private void tvRecherches_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                MAJInformation();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Builds the characters tree grouped by category. Rows arrive sorted by category then
        /// name, so consecutive rows sharing a category go under one folder node created when the
        /// category changes. Example: rows (empty, Zed), (Amis, Bob), (Amis, Cid), (Ennemis, Al)
        /// give root nodes Zed, folder Amis with Bob and Cid, and folder Ennemis with Al.
        /// </summary>
        protected void ChargerTreeViewPersonnages()
        {
            // Current folder node and its category text; both stay null until the first row with a
            // non-empty category, which is what sends uncategorized rows to the root.
            TreeViewItem t_item = null;
            String t_categorie = null;
            // Clearing first makes the method safe to call repeatedly, as NouvelleElement and
            // ModifierElement do after a save.
            tvPersonnages.Items.Clear();
            // Select with a null filter returns the current rows, so rows already marked by
            // DataRow.Delete are left out. Ascending sort puts null and empty categories before
            // any text, which the grouping below needs: they must be handled while t_item is still
            // null, or they would fall into the previous folder.
            foreach (DataRow row in _dm.DB.Tables["Personnages"].Select(null, "categorie ASC, nom ASC"))
            {
                // s'assure que la catégorie n'est pas vide
                if (!String.IsNullOrEmpty(row.Field<String>("categorie")))
                {
                    // si la catégorie est différente, créer une noeud servant de dossier pour les items manquants
                    if (t_item == null || (!row.Field<String>("categorie").Equals(t_categorie)))
                    {
                        // A fresh folder replaces the previous one; the previous folder is already
                        // in the tree, since it was added with its first child.
                        t_item = new TreeViewItem();

                        // créer une image type dossier fermé
                        Image img = new Image();
                        BitmapImage img_src = new BitmapImage();
                        img_src.BeginInit();
                        // Pack URI to an image compiled into the application's resources.
                        img_src.UriSource = new Uri("pack://application:,,,/Images/folder-icon.png", UriKind.RelativeOrAbsolute);
                        // Decoding at 15 pixels wide keeps the cached bitmap small; the Image is
                        // then sized to 15x15 to match.
                        img_src.DecodePixelWidth = 15;
                        img_src.EndInit();
                        img.Source = img_src;
                        img.Width = 15;
                        img.Height = 15;

                        TextBlock o_txt = new TextBlock();
                        o_txt.Text = row.Field<String>("categorie");
                        o_txt.Padding = new Thickness(2);
                        o_txt.Margin = new Thickness(3, 0, 0, 0);
                        // Bold text distinguishes folders from data nodes, which use the same icon
                        // size and spacing.
                        o_txt.FontWeight = FontWeights.Bold;

                        StackPanel panel = new StackPanel();
                        panel.Orientation = Orientation.Horizontal;
                        panel.Children.Add(img);
                        panel.Children.Add(o_txt);

                        t_item.Header = panel;
                        // Folders start open, so a reload shows every entry.
                        t_item.IsExpanded = true;
                        // Remembering the category lets the next row with the same text reuse this
                        // folder instead of creating another.
                        t_categorie = row.Field<String>("categorie");
                    }
                }

                // A data node is created for every row, categorized or not.
                TreeViewItem treeviewitem = CreerTreeviewItemPersonnage(row);
                // A non-null t_item means this row had a category, because empty categories are
                // sorted ahead of the first folder.
                if (t_item != null)
                {
                    // The child goes into the folder before the folder itself is placed, so a
                    // folder never appears in the tree empty.
                    t_item.Items.Add(treeviewitem);

                    // s'assure que la catégorie a déjà été ajoutée
                    if (!tvPersonnages.Items.Contains(t_item))
                    {
                        tvPersonnages.Items.Add(t_item);
                    }
                }
                else
                {
                    // l'item est ajouté directement dans l'arbre s'il n'est pas dans une catégorie
                    tvPersonnages.Items.Add(treeviewitem);
                }
            }            
        }

        /// <summary>
        /// Builds one data node for a character row: an icon and the label "nom (abreviation)". A
        /// null abbreviation concatenates as empty text, giving for example "Bob ()".
        /// </summary>
        protected TreeViewItem CreerTreeviewItemPersonnage(DataRow personnage)
        {
            TreeViewItem newItem = new TreeViewItem();

            // créer l'image du personnage
            Image img = new Image();
            BitmapImage img_src = new BitmapImage();
            img_src.BeginInit();
            img_src.UriSource = new Uri("pack://application:,,,/Images/person-icon.png", UriKind.RelativeOrAbsolute);
            img_src.DecodePixelWidth = 15;
            img_src.EndInit();
            img.Source = img_src;
            img.Width = 15;
            img.Height = 15;

            TextBlock o_txt = new TextBlock();
            // Same label format as the Nom row that MAJInformation builds for this table.
            o_txt.Text = personnage.Field<String>("nom") + " (" + personnage.Field<String>("abreviation") + ")";
            o_txt.Padding = new Thickness(2);
            o_txt.Margin = new Thickness(3, 0, 0, 0);

            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;
            panel.Children.Add(img);
            panel.Children.Add(o_txt);

            newItem.Header = panel;
            // The DataRow itself is kept in Tag; ModifierElement, SupprimerElement and
            // MAJInformation read it back, and a non-null Tag is how they tell data nodes from
            // folders.
            newItem.Tag = personnage;
            return newItem;
        }

        /// <summary>
        /// Same grouping as ChargerTreeViewPersonnages applied to the Lieux table: sorted by
        /// category then name, uncategorized rows at the root, one expanded bold folder per run of
        /// equal category text.
        /// </summary>
        protected void ChargerTreeViewLieux()
        {
            TreeViewItem t_item = null;
            String t_categorie = null;
            tvLieux.Items.Clear();
            // The ascending sort again places empty categories first so they are placed while
            // t_item is still null.
            foreach (DataRow row in _dm.DB.Tables["Lieux"].Select(null, "categorie ASC, nom ASC"))
            {
                // s'assure que la catégorie n'est pas vide
                if (!String.IsNullOrEmpty(row.Field<String>("categorie")))
                {
                    // si la catégorie est différente, créer une noeud servant de dossier pour les items manquants
                    if (t_item == null || (!row.Field<String>("categorie").Equals(t_categorie)))
                    {
                        t_item = new TreeViewItem();

                        // créer une image type dossier fermé
                        Image img = new Image();
                        BitmapImage img_src = new BitmapImage();
                        img_src.BeginInit();
                        img_src.UriSource = new Uri("pack://application:,,,/Images/folder-icon.png", UriKind.RelativeOrAbsolute);
                        img_src.DecodePixelWidth = 15;
                        img_src.EndInit();
                        img.Source = img_src;
                        img.Width = 15;
                        img.Height = 15;

                        TextBlock o_txt = new TextBlock();
                        o_txt.Text = row.Field<String>("categorie");
                        o_txt.Padding = new Thickness(2);
                        o_txt.Margin = new Thickness(3, 0, 0, 0);
                        o_txt.FontWeight = FontWeights.Bold;

                        StackPanel panel = new StackPanel();
                        panel.Orientation = Orientation.Horizontal;
                        panel.Children.Add(img);
                        panel.Children.Add(o_txt);

                        t_item.Header = panel;
                        t_item.IsExpanded = true;
                        t_categorie = row.Field<String>("categorie");
                    }
                }
                
                // Every row gets a node, whether it lands in a folder or at the root.
                TreeViewItem treeviewitem = CreerTreeviewItemLieu(row);
                if (t_item != null)
                {
                    t_item.Items.Add(treeviewitem);

                    // s'assure que la catégorie a déjà été ajoutée
                    if (!tvLieux.Items.Contains(t_item))
                    {
                        tvLieux.Items.Add(t_item);
                    }
                }
                else
                {
                    // l'item est ajouté directement dans l'arbre s'il n'est pas dans une catégorie
                    tvLieux.Items.Add(treeviewitem);
                }
            }
        }

        /// <summary>
        /// Builds a place node: pin icon and the bare name, with the DataRow in Tag.
        /// </summary>
        protected TreeViewItem CreerTreeviewItemLieu(DataRow lieu)
        {
            TreeViewItem newItem = new TreeViewItem();

            // créer l'image du lieu
            Image img = new Image();
            BitmapImage img_src = new BitmapImage();
            img_src.BeginInit();
            img_src.UriSource = new Uri("pack://application:,,,/Images/pin-icon.png", UriKind.RelativeOrAbsolute);
            img_src.DecodePixelWidth = 15;
            img_src.EndInit();
            img.Source = img_src;
            img.Width = 15;
            img.Height = 15;

            TextBlock o_txt = new TextBlock();
            o_txt.Text = lieu.Field<String>("nom");
            o_txt.Padding = new Thickness(2);
            o_txt.Margin = new Thickness(3, 0, 0, 0);

            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;
            panel.Children.Add(img);
            panel.Children.Add(o_txt);

            newItem.Header = panel;
            // Tag is what makes this node editable and deletable; folders have none.
            newItem.Tag = lieu;
            return newItem;
        }

        /// <summary>
        /// Same grouping as the other category trees, applied to the Items table.
        /// </summary>
        protected void ChargerTreeViewItems()
        {
            TreeViewItem t_item = null;
            String t_categorie = null;
            tvItems.Items.Clear();
            // Sorted by category then name; rows marked deleted are not returned.
            foreach (DataRow row in _dm.DB.Tables["Items"].Select(null, "categorie ASC, nom ASC"))
            {
                // s'assure que la catégorie n'est pas vide
                if (!String.IsNullOrEmpty(row.Field<String>("categorie")))
                {
                    // si la catégorie est différente, créer une noeud servant de dossier pour les items manquants
                    if (t_item == null || (!row.Field<String>("categorie").Equals(t_categorie)))
                    {
                        t_item = new TreeViewItem();

                        // créer une image type dossier fermé
                        Image img = new Image();
                        BitmapImage img_src = new BitmapImage();
                        img_src.BeginInit();
                        img_src.UriSource = new Uri("pack://application:,,,/Images/folder-icon.png", UriKind.RelativeOrAbsolute);
                        img_src.DecodePixelWidth = 15;
                        img_src.EndInit();
                        img.Source = img_src;
                        img.Width = 15;
                        img.Height = 15;

                        TextBlock o_txt = new TextBlock();
                        o_txt.Text = row.Field<String>("categorie");
                        o_txt.Padding = new Thickness(2);
                        o_txt.Margin = new Thickness(3, 0, 0, 0);
                        o_txt.FontWeight = FontWeights.Bold;

                        StackPanel panel = new StackPanel();
                        panel.Orientation = Orientation.Horizontal;
                        panel.Children.Add(img);
                        panel.Children.Add(o_txt);

                        t_item.Header = panel;
                        t_item.IsExpanded = true;
                        t_categorie = row.Field<String>("categorie");
                    }
                }

                // Node built for every row; placed in the current folder or at the root below.
                TreeViewItem treeviewitem = CreerTreeviewItemItem(row);
                if (t_item != null)
                {
                    t_item.Items.Add(treeviewitem);

                    // s'assure que la catégorie a déjà été ajoutée
                    if (!tvItems.Items.Contains(t_item))
                    {
                        tvItems.Items.Add(t_item);
                    }
                }
                else
                {
                    // l'item est ajouté directement dans l'arbre s'il n'est pas dans une catégorie
                    tvItems.Items.Add(treeviewitem);
                }
            }
        }

        /// <summary>
        /// Builds an item node: its icon and the bare name, with the DataRow in Tag.
        /// </summary>
        protected TreeViewItem CreerTreeviewItemItem(DataRow item)
        {
            TreeViewItem newItem = new TreeViewItem();

            // créer l'image de l'item
            Image img = new Image();
            BitmapImage img_src = new BitmapImage();
            img_src.BeginInit();
            img_src.UriSource = new Uri("pack://application:,,,/Images/fusil-icon.png", UriKind.RelativeOrAbsolute);
            img_src.DecodePixelWidth = 15;
            img_src.EndInit();
            img.Source = img_src;
            img.Width = 15;
            img.Height = 15;

            TextBlock o_txt = new TextBlock();
            o_txt.Text = item.Field<String>("nom");
            o_txt.Padding = new Thickness(2);
            o_txt.Margin = new Thickness(3, 0, 0, 0);

            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;
            panel.Children.Add(img);
            panel.Children.Add(o_txt);

            newItem.Header = panel;
            newItem.Tag = item;
            return newItem;
        }

        /// <summary>
        /// Threads are listed flat in name order with no category folders, so every root node is a
        /// data node with a Tag; SupprimerElement relies on this by skipping the parent check for
        /// this tab.
        /// </summary>
        protected void ChargerTreeViewFils()
        {
            TreeViewItem t_item;
            tvFils.Items.Clear();
            // Rows marked deleted are excluded by Select's default row state.
            foreach (DataRow row in _dm.DB.Tables["Fils"].Select(null, "nom ASC"))
            {
                t_item = CreerTreeviewItemFil(row);
                tvFils.Items.Add(t_item);
            }
        }

        /// <summary>
        /// Builds a thread node labelled "nom (abreviation)", matching the label MAJInformation
        /// shows for threads.
        /// </summary>
        protected TreeViewItem CreerTreeviewItemFil(DataRow fil)
        {
            TreeViewItem newItem = new TreeViewItem();

            // créer l'image du fil
            Image img = new Image();
            BitmapImage img_src = new BitmapImage();
            img_src.BeginInit();
            img_src.UriSource = new Uri("pack://application:,,,/Images/fil-icon.png", UriKind.RelativeOrAbsolute);
            img_src.DecodePixelWidth = 15;
            img_src.EndInit();
            img.Source = img_src;
            img.Width = 15;
            img.Height = 15;

            TextBlock o_txt = new TextBlock();
            o_txt.Text = fil.Field<String>("nom") + " (" + fil.Field<String>("abreviation") + ")";
            o_txt.Padding = new Thickness(2);
            o_txt.Margin = new Thickness(3, 0, 0, 0);

            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;
            panel.Children.Add(img);
            panel.Children.Add(o_txt);

            newItem.Header = panel;
            newItem.Tag = fil;
            return newItem;
        }

        /// <summary>
        /// Same category grouping as the characters tree, applied to the Recherches table.
        /// </summary>
        protected void ChargerTreeViewRecherches()
        {
            TreeViewItem t_item = null;
            String t_categorie = null;
            tvRecherches.Items.Clear();
            // Sorted by category then name so each category's rows are consecutive and empty
            // categories come first.
            foreach (DataRow row in _dm.DB.Tables["Recherches"].Select(null, "categorie ASC, nom ASC"))
            {
                // s'assure que la catégorie n'est pas vide
                if (!String.IsNullOrEmpty(row.Field<String>("categorie")))
                {
                    // si la catégorie est différente, créer une noeud servant de dossier pour les items manquants
                    if (t_item == null || (!row.Field<String>("categorie").Equals(t_categorie)))
                    {
                        t_item = new TreeViewItem();

                        // créer une image type dossier fermé
                        Image img = new Image();
                        BitmapImage img_src = new BitmapImage();
                        img_src.BeginInit();
                        img_src.UriSource = new Uri("pack://application:,,,/Images/folder-icon.png", UriKind.RelativeOrAbsolute);
                        img_src.DecodePixelWidth = 15;
                        img_src.EndInit();
                        img.Source = img_src;
                        img.Width = 15;
                        img.Height = 15;

                        TextBlock o_txt = new TextBlock();
                        o_txt.Text = row.Field<String>("categorie");
                        o_txt.Padding = new Thickness(2);
                        o_txt.Margin = new Thickness(3, 0, 0, 0);
                        o_txt.FontWeight = FontWeights.Bold;

                        StackPanel panel = new StackPanel();
                        panel.Orientation = Orientation.Horizontal;
                        panel.Children.Add(img);
                        panel.Children.Add(o_txt);

                        t_item.Header = panel;
                        t_item.IsExpanded = true;
                        t_categorie = row.Field<String>("categorie");
                    }
                }

                // Every row gets a node; only its placement depends on the category.
                TreeViewItem treeviewitem = CreerTreeviewItemRecherche(row);
                if (t_item != null)
                {
                    t_item.Items.Add(treeviewitem);

                    // s'assure que la catégorie a déjà été ajoutée
                    if (!tvRecherches.Items.Contains(t_item))
                    {
                        tvRecherches.Items.Add(t_item);
                    }
                }
                else
                {
                    // l'item est ajouté directement dans l'arbre s'il n'est pas dans une catégorie
                    tvRecherches.Items.Add(treeviewitem);
                }
            }
        }

        /// <summary>
        /// Builds a search node: icon and name, with the DataRow in Tag.
        /// </summary>
        protected TreeViewItem CreerTreeviewItemRecherche(DataRow recherche)
        {
            TreeViewItem newItem = new TreeViewItem();

            // créer l'image de la recherche
            Image img = new Image();
            BitmapImage img_src = new BitmapImage();
            img_src.BeginInit();
            img_src.UriSource = new Uri("pack://application:,,,/Images/rechercher.png", UriKind.RelativeOrAbsolute);
            img_src.DecodePixelWidth = 15;
            img_src.EndInit();
            img.Source = img_src;
            img.Width = 15;
            img.Height = 15;

            TextBlock o_txt = new TextBlock();
            o_txt.Text = recherche.Field<String>("nom");
            o_txt.Padding = new Thickness(2);
            o_txt.Margin = new Thickness(3, 0, 0, 0);

            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;
            panel.Children.Add(img);
            panel.Children.Add(o_txt);

            newItem.Header = panel;
            newItem.Tag = recherche;
            return newItem;
        }

        /// <summary>
        /// Opens the empty creation form for the current tab and, only when the dialog returns
        /// true, reloads that one tree so the new row appears in its sorted place. Other trees are
        /// untouched, and an unknown tab index does nothing.
        /// </summary>
        protected void NouvelleElement()
        {
            switch (tabElements.SelectedIndex)
            {
                case 0:
                    frmPersonnage f_personnage = new frmPersonnage();
                    f_personnage.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // ShowFormDialog returns a nullable bool compared with true, so false or null
                    // (cancelled or closed) skips the reload. _dm goes by reference, so an
                    // assignment to that parameter inside the form replaces the field here.
                    if (f_personnage.ShowFormDialog(ref _dm) == true)
                    {
                        ChargerTreeViewPersonnages();
                    }
                    break;

                case 1:
                    frmLieu f_lieu = new frmLieu();
                    f_lieu.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    if (f_lieu.ShowFormDialog(ref _dm) == true)
                    {
                        // Reload rebuilds the whole places tree, which resets expansion and
                        // selection for that tab.
                        ChargerTreeViewLieux();
                    }
                    break;

                case 2:
                    frmItem f_item = new frmItem();
                    f_item.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    if (f_item.ShowFormDialog(ref _dm) == true)
                    {
                        ChargerTreeViewItems();
                    }
                    break;

                case 3:
                    frmFil f_fil = new frmFil();
                    f_fil.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    if (f_fil.ShowFormDialog(ref _dm) == true)
                    {
                        // Reloads the flat threads tree.
                        ChargerTreeViewFils();
                    }
                    break;

                case 4:
                    frmRecherche f_recherche = new frmRecherche();
                    f_recherche.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    if (f_recherche.ShowFormDialog(ref _dm) == true)
                    {
                        // Reloads the searches tree after a saved creation.
                        ChargerTreeViewRecherches();
                    }
                    break;
            }
        }

        /// <summary>
        /// Opens the edit form for the row behind the selected data node, identified by its table's
        /// integer id column, and reloads that tab's tree only when the form returns true. Folders
        /// and empty selections are ignored by the Tag check.
        /// </summary>
        protected void ModifierElement()
        {
            // Holds the id read from the selected row; each case reads a different id column for
            // its table.
            Int32 numero;
            switch (tabElements.SelectedIndex)
            {
                case 0:
                    // SelectedItem is the TreeViewItem itself because the tree is filled with
                    // TreeViewItem objects; a null Tag means a category folder, which has no row
                    // to edit.
                    if ((tvPersonnages.SelectedItem != null) && (((TreeViewItem)tvPersonnages.SelectedItem).Tag != null))
                    {
                        frmPersonnage f_element = new frmPersonnage();
                        f_element.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                        // chercher le numéro du personnage
                        numero = ((DataRow)((TreeViewItem)tvPersonnages.SelectedItem).Tag).Field<Int32>("id_personnage");

                        // The id comes from the DataRow stored in Tag, for example a character row
                        // with id_personnage 7 opens the form on record 7.
                        if (f_element.ShowFormDialog(ref _dm, numero) == true)
                        {
                            ChargerTreeViewPersonnages();
                            // This break leaves the switch just as the outer one does; both paths
                            // end the case.
                            break;
                        }
                    }
                    break;

                case 1:
                    if ((tvLieux.SelectedItem != null) && (((TreeViewItem)tvLieux.SelectedItem).Tag != null))
                    {
                        frmLieu f_element = new frmLieu();
                        f_element.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                        // chercher le numéro du lieu
                        numero = ((DataRow)((TreeViewItem)tvLieux.SelectedItem).Tag).Field<Int32>("id_lieu");

                        // Saved edits can change name or category, so the tree is rebuilt rather
                        // than patched to keep the sort and folders right.
                        if (f_element.ShowFormDialog(ref _dm, numero) == true)
                        {
                            ChargerTreeViewLieux();
                            break;
                        }
                    }
                    break;

                case 2:
                    if ((tvItems.SelectedItem != null) && (((TreeViewItem)tvItems.SelectedItem).Tag != null))
                    {
                        frmItem f_element = new frmItem();
                        f_element.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                        // chercher le numéro du item
                        numero = ((DataRow)((TreeViewItem)tvItems.SelectedItem).Tag).Field<Int32>("id_item");

                        // Reloads the items tree only on a true result.
                        if (f_element.ShowFormDialog(ref _dm, numero) == true)
                        {
                            ChargerTreeViewItems();
                            break;
                        }
                    }
                    break;

                case 3:
                    if ((tvFils.SelectedItem != null) && (((TreeViewItem)tvFils.SelectedItem).Tag != null))
                    {
                        frmFil f_element = new frmFil();
                        f_element.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                        // chercher le numéro du fil
                        numero = ((DataRow)((TreeViewItem)tvFils.SelectedItem).Tag).Field<Int32>("id_fil");

                        // Reloads the flat threads tree after a saved edit.
                        if (f_element.ShowFormDialog(ref _dm, numero) == true)
                        {
                            ChargerTreeViewFils();
                            break;
                        }
                    }
                    break;

                case 4:
                    if ((tvRecherches.SelectedItem != null) && (((TreeViewItem)tvRecherches.SelectedItem).Tag != null))
                    {
                        frmRecherche f_element = new frmRecherche();
                        f_element.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                        // chercher le numéro de la recherche
                        numero = ((DataRow)((TreeViewItem)tvRecherches.SelectedItem).Tag).Field<Int32>("id_recherche");

                        // Reloads the searches tree after a saved edit.
                        if (f_element.ShowFormDialog(ref _dm, numero) == true)
                        {
                            ChargerTreeViewRecherches();
                            break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Deletes the row behind the selected data node after a Yes/No prompt, then removes its
        /// node directly instead of reloading, so the other folders keep their expansion state. The
        /// row is only marked through DataRow.Delete; nothing here writes the change to storage.
        /// </summary>
        protected void SupprimerElement()
        {
            switch (tabElements.SelectedIndex)
            {
                case 0:
                    if ((tvPersonnages.SelectedItem != null) && (((TreeViewItem)tvPersonnages.SelectedItem).Tag != null))
                    {
                        // The prompt appears only for data nodes; folders and empty selections
                        // return without asking.
                        if (MessageBox.Show("Êtes-vous certains de vouloir supprimer cet élément?", "Supprimer", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            // supprimer l'élément
                            DataRow selected = ((DataRow)((TreeViewItem)tvPersonnages.SelectedItem).Tag);
                            // DataRow.Delete removes a row still in the Added state outright and
                            // otherwise marks it Deleted, which hides it from later Select calls,
                            // so the next reload agrees with the in-place removal below.
                            selected.Delete();

                            // supprimer le parent s'il devient vide et qu'il est une catégorie
                            if (((TreeViewItem)tvPersonnages.SelectedItem).Parent is TreeViewItem)
                            {
                                // A node placed in a folder has that folder as its logical Parent;
                                // a root node's Parent is the TreeView, which fails the is
                                // TreeViewItem test and takes the else branch.
                                TreeViewItem parent = (TreeViewItem)((TreeViewItem)tvPersonnages.SelectedItem).Parent;
                                // The parent is captured before removal, since once removed the
                                // node no longer points to it.
                                parent.Items.Remove(tvPersonnages.SelectedItem);
                                // A folder left with no children is removed too, matching a
                                // reload, which never creates empty folders.
                                if (parent.Items.Count == 0)
                                {
                                    tvPersonnages.Items.Remove(parent);
                                }
                            }
                            else
                            {
                                // Uncategorized nodes sit directly in the tree's root collection.
                                tvPersonnages.Items.Remove(tvPersonnages.SelectedItem);
                            }
                        }                        
                    }
                    break;

                case 1:
                    if ((tvLieux.SelectedItem != null) && (((TreeViewItem)tvLieux.SelectedItem).Tag != null))
                    {
                        if (MessageBox.Show("Êtes-vous certains de vouloir supprimer cet élément?", "Supprimer", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            // supprimer l'élément
                            DataRow selected = ((DataRow)((TreeViewItem)tvLieux.SelectedItem).Tag);
                            // Marks the place row deleted or drops it if it was never saved.
                            selected.Delete();

                            // supprimer le parent s'il devient vide et qu'il est une catégorie
                            if (((TreeViewItem)tvLieux.SelectedItem).Parent is TreeViewItem)
                            {
                                // Parent test works the same way as in the characters case.
                                TreeViewItem parent = (TreeViewItem)((TreeViewItem)tvLieux.SelectedItem).Parent;
                                parent.Items.Remove(tvLieux.SelectedItem);
                                // Removes the place folder once its last entry is gone.
                                if (parent.Items.Count == 0)
                                {
                                    tvLieux.Items.Remove(parent);
                                }
                            }
                            else
                            {
                                tvLieux.Items.Remove(tvLieux.SelectedItem);
                            }
                        }
                    }
                    break;

                case 2:
                    if ((tvItems.SelectedItem != null) && (((TreeViewItem)tvItems.SelectedItem).Tag != null))
                    {
                        if (MessageBox.Show("Êtes-vous certains de vouloir supprimer cet élément?", "Supprimer", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            // supprimer l'élément
                            DataRow selected = ((DataRow)((TreeViewItem)tvItems.SelectedItem).Tag);
                            // Marks the item row deleted or drops it if newly added.
                            selected.Delete();

                            // supprimer le parent s'il devient vide et qu'il est une catégorie
                            if (((TreeViewItem)tvItems.SelectedItem).Parent is TreeViewItem)
                            {
                                TreeViewItem parent = (TreeViewItem)((TreeViewItem)tvItems.SelectedItem).Parent;
                                parent.Items.Remove(tvItems.SelectedItem);
                                // Removes the item folder when it becomes empty.
                                if (parent.Items.Count == 0)
                                {
                                    tvItems.Items.Remove(parent);
                                }
                            }
                            else
                            {
                                tvItems.Items.Remove(tvItems.SelectedItem);
                            }
                        }
                    }
                    break;

                case 3:
                    if ((tvFils.SelectedItem != null) && (((TreeViewItem)tvFils.SelectedItem).Tag != null))
                    {
                        if (MessageBox.Show("Êtes-vous certains de vouloir supprimer cet élément?", "Supprimer", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            // supprimer l'élément
                            DataRow selected = ((DataRow)((TreeViewItem)tvFils.SelectedItem).Tag);
                            // Threads have no folders, so the node is always in the root
                            // collection and is removed from there.
                            selected.Delete();
                            tvFils.Items.Remove(tvFils.SelectedItem);
                        }
                    }
                    break;

                case 4:
                    if ((tvRecherches.SelectedItem != null) && (((TreeViewItem)tvRecherches.SelectedItem).Tag != null))
                    {
                        if (MessageBox.Show("Êtes-vous certains de vouloir supprimer cet élément?", "Supprimer", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            // supprimer l'élément
                            DataRow selected = ((DataRow)((TreeViewItem)tvRecherches.SelectedItem).Tag);
                            // Marks the search row deleted or drops it if newly added.
                            selected.Delete();

                            // supprimer le parent s'il devient vide et qu'il est une catégorie
                            if (((TreeViewItem)tvRecherches.SelectedItem).Parent is TreeViewItem)
                            {
                                TreeViewItem parent = (TreeViewItem)((TreeViewItem)tvRecherches.SelectedItem).Parent;
                                parent.Items.Remove(tvRecherches.SelectedItem);
                                // Removes the search folder when it becomes empty.
                                if (parent.Items.Count == 0)
                                {
                                    tvRecherches.Items.Remove(parent);
                                }
                            }
                            else
                            {
                                tvRecherches.Items.Remove(tvRecherches.SelectedItem);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Raises AssignElementClick with the selected node of tabs 0 to 3, tagged with the
        /// matching element type; tab 4 has no case, so nothing is raised there. Only a null
        /// selection is checked, so a selected category folder is sent as well and its Tag is null,
        /// so handlers must check Element.Tag before using the row.
        /// </summary>
        protected void AssignerElement()
        {
            switch (tabElements.SelectedIndex)
            {
                case 0:
                    if (tvPersonnages.SelectedItem != null)
                    {
                        // The args name this control as the source; the event starts here and
                        // bubbles to ancestors, which subscribe through AssignElementClick.
                        AssignElementRoutedEventArgs args = new AssignElementRoutedEventArgs(ctrElements.AssignElementClickEvent, this);
                        args.ElementType = AssignElementRoutedEventArgs.AssignElementTypeEnum.Personnage;
                        // Element is the TreeViewItem, not the DataRow; the row is in Element.Tag.
                        args.Element = (TreeViewItem)tvPersonnages.SelectedItem;
                        // RaiseEvent calls handlers synchronously, so any handler's work is done
                        // before this method returns.
                        this.RaiseEvent(args);
                        break;
                    }
                    break;

                case 1:
                    if (tvLieux.SelectedItem != null)
                    {
                        AssignElementRoutedEventArgs args = new AssignElementRoutedEventArgs(ctrElements.AssignElementClickEvent, this);
                        args.ElementType = AssignElementRoutedEventArgs.AssignElementTypeEnum.Lieu;
                        args.Element = (TreeViewItem)tvLieux.SelectedItem;
                        this.RaiseEvent(args);
                        break;
                    }
                    break;

                case 2:
                    if (tvItems.SelectedItem != null)
                    {
                        AssignElementRoutedEventArgs args = new AssignElementRoutedEventArgs(ctrElements.AssignElementClickEvent, this);
                        args.ElementType = AssignElementRoutedEventArgs.AssignElementTypeEnum.Item;
                        args.Element = (TreeViewItem)tvItems.SelectedItem;
                        this.RaiseEvent(args);
                        break;
                    }
                    break;

                case 3:
                    if (tvFils.SelectedItem != null)
                    {
                        AssignElementRoutedEventArgs args = new AssignElementRoutedEventArgs(ctrElements.AssignElementClickEvent, this);
                        args.ElementType = AssignElementRoutedEventArgs.AssignElementTypeEnum.Fil;
                        args.Element = (TreeViewItem)tvFils.SelectedItem;
                        // Same raise for threads, whose nodes always carry a Tag since that tree
                        // has no folders.
                        this.RaiseEvent(args);
                    }
                    break;
            }
        }

        /// <summary>
        /// Expands the root nodes of the current tab's tree. Folders are the only nodes with
        /// children and are never nested, so one level is enough; data nodes at the root have no
        /// children and expanding them shows nothing. Tab 3 has no case, so the flat threads tree
        /// is left as is.
        /// </summary>
        protected void AgrandirTout()
        {
            switch (tabElements.SelectedIndex)
            {
                case 0:
                    // The cast in foreach holds because every root item is a TreeViewItem built by
                    // the loaders.
                    foreach (TreeViewItem node in tvPersonnages.Items)
                    {
                        node.IsExpanded = true;
                    }                    
                    break;

                case 1:
                    foreach (TreeViewItem node in tvLieux.Items)
                    {
                        node.IsExpanded = true;
                    }
                    break;

                case 2:
                    foreach (TreeViewItem node in tvItems.Items)
                    {
                        node.IsExpanded = true;
                    }
                    break;              

                case 4:
                    foreach (TreeViewItem node in tvRecherches.Items)
                    {
                        node.IsExpanded = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Collapses the root nodes of the current tab's tree, the mirror of AgrandirTout; tab 3
        /// likewise has no case.
        /// </summary>
        protected void RefermerTout()
        {
            switch (tabElements.SelectedIndex)
            {
                case 0:
                    // Collapsing a folder only hides its children; their selection and data are
                    // unchanged.
                    foreach (TreeViewItem node in tvPersonnages.Items)
                    {
                        node.IsExpanded = false;
                    }
                    break;

                case 1:
                    foreach (TreeViewItem node in tvLieux.Items)
                    {
                        node.IsExpanded = false;
                    }
                    break;

                case 2:
                    foreach (TreeViewItem node in tvItems.Items)
                    {
                        node.IsExpanded = false;
                    }
                    break;              

                case 4:
                    foreach (TreeViewItem node in tvRecherches.Items)
                    {
                        node.IsExpanded = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the tblInfo detail table for the selected data node of the current tab: one row
        /// per field, a bold label cell and a value cell. The table is emptied first, so a folder,
        /// an empty selection or a tab without a data node leaves it blank.
        /// </summary>
        protected void MAJInformation()
        {
            // These start values are replaced in each branch; only the first paragraph is reused,
            // for the characters' Nom label.
            TableRow row = new TableRow();
            TableCell cellule = new TableCell();
            Paragraph paragraphe = new Paragraph();
            // Clears only the first row group, which must already exist or the index throws; all
            // rows below are added to it.
            tblInfo.RowGroups[0].Rows.Clear();

            switch (tabElements.SelectedIndex)
            {
                case 0:
                    // Personnages
                    if ((tvPersonnages.SelectedItem != null) && (((TreeViewItem)tvPersonnages.SelectedItem).Tag != null))
                    {
                        // The Tag check above guarantees a DataRow here.
                        DataRow personnage = (DataRow)((TreeViewItem)tvPersonnages.SelectedItem).Tag;

                        // Nom
                        cellule = new TableCell();
                        row = new TableRow();
                        // Adds to the paragraph created at the top of the method, the one case
                        // where that initial object is used.
                        paragraphe.Inlines.Add(new Run("Nom:"));
                        paragraphe.FontWeight = FontWeights.Bold;
                        cellule.Blocks.Add(paragraphe);
                        row.Cells.Add(cellule);
                        // Value shown as "nom (abreviation)", the same text as the tree node.
                        cellule = new TableCell(new Paragraph(new Run(personnage.Field<String>("nom") + " (" + personnage.Field<String>("abreviation") + ")")));
                        row.Cells.Add(cellule);
                        tblInfo.RowGroups[0].Rows.Add(row);

                        // Âge
                        if (personnage.Field<System.Nullable<Int16>>("age") != null)
                        {
                            cellule = new TableCell();
                            row = new TableRow();
                            paragraphe = new Paragraph(new Run("Âge:"));
                            paragraphe.FontWeight = FontWeights.Bold;
                            cellule.Blocks.Add(paragraphe);
                            row.Cells.Add(cellule);
                            // Reached only when the nullable read above is not null, so the
                            // non-nullable Field<Int16> call never meets DBNull; a missing age
                            // simply leaves this row out.
                            cellule = new TableCell(new Paragraph(new Run(personnage.Field<Int16>("age").ToString())));
                            row.Cells.Add(cellule);
                            tblInfo.RowGroups[0].Rows.Add(row);
                        }

                        // Sexe
                        cellule = new TableCell();
                        row = new TableRow();
                        paragraphe = new Paragraph(new Run("Sexe:"));
                        paragraphe.FontWeight = FontWeights.Bold;
                        cellule.Blocks.Add(paragraphe);
                        row.Cells.Add(cellule);
                        // Sexe, Rôle and Description rows are always added, with empty text when
                        // the column value is missing.
                        cellule = new TableCell(new Paragraph(new Run(personnage.Field<String>("sexe"))));
                        row.Cells.Add(cellule);
                        tblInfo.RowGroups[0].Rows.Add(row);

                        // Rôle
                        cellule = new TableCell();
                        row = new TableRow();
                        paragraphe = new Paragraph(new Run("Rôle:"));
                        paragraphe.FontWeight = FontWeights.Bold;
                        cellule.Blocks.Add(paragraphe);
                        row.Cells.Add(cellule);
                        cellule = new TableCell(new Paragraph(new Run(personnage.Field<String>("role"))));
                        row.Cells.Add(cellule);
                        tblInfo.RowGroups[0].Rows.Add(row);

                        // Description
                        cellule = new TableCell();
                        row = new TableRow();
                        paragraphe = new Paragraph(new Run("Description:"));
                        paragraphe.FontWeight = FontWeights.Bold;
                        cellule.Blocks.Add(paragraphe);
                        row.Cells.Add(cellule);
                        // Description is the last row for characters.
                        cellule = new TableCell(new Paragraph(new Run(personnage.Field<String>("Description"))));
                        row.Cells.Add(cellule);
                        tblInfo.RowGroups[0].Rows.Add(row);
                    }
                    break;

                case 1:
                    // Lieu
                    if ((tvLieux.SelectedItem != null) && (((TreeViewItem)tvLieux.SelectedItem).Tag != null))
                    {
                        // Places show just name and description.
                        DataRow selected = (DataRow)((TreeViewItem)tvLieux.SelectedItem).Tag;

                        // Nom
                        cellule = new TableCell();
                        row = new TableRow();
                        paragraphe = new Paragraph(new Run("Nom:"));
                        paragraphe.FontWeight = FontWeights.Bold;
                        cellule.Blocks.Add(paragraphe);
                        row.Cells.Add(cellule);
                        // Plain name, without the abbreviation used for characters and threads.
                        cellule = new TableCell(new Paragraph(new Run(selected.Field<String>("nom"))));
                        row.Cells.Add(cellule);
                        tblInfo.RowGroups[0].Rows.Add(row);

                        // Description
                        cellule = new TableCell();
                        row = new TableRow();
                        paragraphe = new Paragraph(new Run("Description:"));
                        paragraphe.FontWeight = FontWeights.Bold;
                        cellule.Blocks.Add(paragraphe);
                        row.Cells.Add(cellule);
                        cellule = new TableCell(new Paragraph(new Run(selected.Field<String>("Description"))));
                        row.Cells.Add(cellule);
                        tblInfo.RowGroups[0].Rows.Add(row);
                    }
                    break;

                case 2:
                    // Item
                    if ((tvItems.SelectedItem != null) && (((TreeViewItem)tvItems.SelectedItem).Tag != null))
                    {
                        // Items show the same two fields as places.
                        DataRow selected = (DataRow)((TreeViewItem)tvItems.SelectedItem).Tag;

                        // Nom
                        cellule = new TableCell();
                        row = new TableRow();
                        paragraphe = new Paragraph(new Run("Nom:"));
                        paragraphe.FontWeight = FontWeights.Bold;
                        cellule.Blocks.Add(paragraphe);
                        row.Cells.Add(cellule);
                        // Item name as stored.
                        cellule = new TableCell(new Paragraph(new Run(selected.Field<String>("nom"))));
                        row.Cells.Add(cellule);
                        tblInfo.RowGroups[0].Rows.Add(row);

                        // Description
                        cellule = new TableCell();
                        row = new TableRow();
                        paragraphe = new Paragraph(new Run("Description:"));
                        paragraphe.FontWeight = FontWeights.Bold;
                        cellule.Blocks.Add(paragraphe);
                        row.Cells.Add(cellule);
                        cellule = new TableCell(new Paragraph(new Run(selected.Field<String>("Description"))));
                        row.Cells.Add(cellule);
                        tblInfo.RowGroups[0].Rows.Add(row);
                    }
                    break;

                case 3:
                    // Fil
                    if ((tvFils.SelectedItem != null) && (((TreeViewItem)tvFils.SelectedItem).Tag != null))
                    {
                        // Threads show a single row with name and abbreviation.
                        DataRow selected = (DataRow)((TreeViewItem)tvFils.SelectedItem).Tag;

                        // Nom
                        cellule = new TableCell();
                        row = new TableRow();
                        paragraphe = new Paragraph(new Run("Nom:"));
                        paragraphe.FontWeight = FontWeights.Bold;
                        cellule.Blocks.Add(paragraphe);
                        row.Cells.Add(cellule);
                        cellule = new TableCell(new Paragraph(new Run(selected.Field<String>("nom") + " (" + selected.Field<String>("abreviation") + ")")));
                        row.Cells.Add(cellule);
                        tblInfo.RowGroups[0].Rows.Add(row);
                    }
                    break;

                case 4:
                    // liens internet
                    if ((tvRecherches.SelectedItem != null) && (((TreeViewItem)tvRecherches.SelectedItem).Tag != null))
                    {
                        // Searches show name, URL and description.
                        DataRow selected = (DataRow)((TreeViewItem)tvRecherches.SelectedItem).Tag;

                        // Nom
                        cellule = new TableCell();
                        row = new TableRow();
                        paragraphe = new Paragraph(new Run("Nom:"));
                        paragraphe.FontWeight = FontWeights.Bold;
                        cellule.Blocks.Add(paragraphe);
                        row.Cells.Add(cellule);
                        cellule = new TableCell(new Paragraph(new Run(selected.Field<String>("nom"))));
                        row.Cells.Add(cellule);
                        tblInfo.RowGroups[0].Rows.Add(row);

                        // Url
                        cellule = new TableCell();
                        row = new TableRow();
                        paragraphe = new Paragraph(new Run("URL:"));
                        paragraphe.FontWeight = FontWeights.Bold;
                        cellule.Blocks.Add(paragraphe);
                        row.Cells.Add(cellule);
                        // The URL is put in a plain Run, so it appears as text, not as a clickable
                        // link.
                        cellule = new TableCell(new Paragraph(new Run(selected.Field<String>("url"))));
                        row.Cells.Add(cellule);
                        tblInfo.RowGroups[0].Rows.Add(row);

                        // Description
                        cellule = new TableCell();
                        row = new TableRow();
                        paragraphe = new Paragraph(new Run("Description:"));
                        paragraphe.FontWeight = FontWeights.Bold;
                        cellule.Blocks.Add(paragraphe);
                        row.Cells.Add(cellule);
                        // Description is the final row for searches.
                        cellule = new TableCell(new Paragraph(new Run(selected.Field<String>("Description"))));
                        row.Cells.Add(cellule);
                        tblInfo.RowGroups[0].Rows.Add(row);
                    }
                    break;
            }
        }

        #endregion
    }
}
