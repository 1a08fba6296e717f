namespace Historia.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Data;

    /// <summary>
    /// Interaction logic for ctrChapitres.xaml
    /// </summary>
    public partial class ctrChapitres : UserControl
    {
        // Routed Events
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ctrChapitres));

        // Propriétés
        protected DataManager _dm = null;

        /// <summary>
        /// Constructeur
        /// </summary>
        public ctrChapitres()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Accesseur de la valeur sélectionné (Sous forme de TreeViewItem) - Retourne le chapitre sélectionné ou
        /// le chapitre parent associé à la scène sélectionnée.
        /// </summary>
        public TreeViewItem TreeViewItemChapitre
        {
            get
            {
                if (tvChapitres.SelectedItem != null)
                {
                    // Only two levels exist: a node whose parent is the TreeView itself is a
                    // chapter, and any other node is a scene whose parent is its chapter.
                    if (((TreeViewItem)tvChapitres.SelectedItem).Parent == tvChapitres)
                    {
                        return (TreeViewItem)tvChapitres.SelectedItem;
                    }
                    else
                    {
                        return (TreeViewItem)((TreeViewItem)tvChapitres.SelectedItem).Parent;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Accesseur de la valeur sélectionné (Sous forme de TreeViewItem) - Retourne la scène sélectionnée ou
        /// null si le chapitre est sélectionné
        /// </summary>
        public TreeViewItem TreeViewItemScene
        {
            get
            {
                if (tvChapitres.SelectedItem != null)
                {
                    // A selected chapter gives null here, so callers use this getter to tell a
                    // scene selection from a chapter selection.
                    if (((TreeViewItem)tvChapitres.SelectedItem).Parent == tvChapitres)
                    {
                        return null;
                    }
                    else
                    {
                        return (TreeViewItem)tvChapitres.SelectedItem;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Génère l'événement de changement de la sélection dans le Treeview
        /// </summary>
        public event RoutedEventHandler SelectionChanged
        {
            // The event is a bubbling routed event, so ancestors of this control can handle it as
            // well as direct subscribers.
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        /// <summary>
        /// Méthode publique permettant de passer la référence "principale" du DataManager à la collection dm
        /// </summary>
        /// <param name="dm"></param>
        public void Init(ref DataManager dm)
        {
            this._dm = dm;
            // The tree is emptied before it is rebuilt, so calling Init again does not duplicate
            // nodes.
            this.tvChapitres.Items.Clear();
            this.DisplayData();
        }

        /// <summary>
        /// Permet de créer et ajouter un nouveau chapitre à la collection des chapitres. Ajoute également une scène
        /// à ce chapitre
        /// </summary>
        protected void NouveauChapitre()
        {
            System.Data.DataRow dr = this._dm.DB.Tables["Chapitres"].NewRow();
            // Only CurrentRows are counted, so deleted chapters do not take a number. The name is
            // 1-based and ordre is 0-based. For example, 2 chapters give "Chapitre 3" with ordre
            // 2.
            int itemsCount = _dm.DB.Tables["Chapitres"].Select(null, null, System.Data.DataViewRowState.CurrentRows).Length;

            dr.SetField<string>("nom", "Chapitre " + (itemsCount + 1).ToString());
            dr.SetField<short>("ordre", (short)itemsCount);

            // The chapter row is added to the table before its first scene is created, and that
            // scene reads id_chapitre from this row.
            this._dm.DB.Tables["Chapitres"].Rows.Add(dr);

            TreeViewItem tvi = this.CreerTreeviewItemChapitre(dr);
            this.NouvelleScene(ref dr, ref tvi, true);
        }

        /// <summary>
        /// Crée une nouvelle scene et l'associe au chapitre sélectionné.
        /// </summary>
        /// <param name="chapitre"></param>
        /// <param name="tviChapitre"></param>
        /// <param name="createTreeViewItem"></param>
        protected System.Data.DataRow NouvelleScene(ref System.Data.DataRow chapitre, ref TreeViewItem tviChapitre, bool createTreeViewItem = true)
        {
            System.Data.DataRow dr = _dm.DB.Tables["Scenes"].NewRow();

            dr.SetField<int>("id_chapitre", chapitre.Field<int>("id_chapitre"));
            // Status 0 is the first combo entry, red.
            dr.SetField<short>("statut", 0);

            // The scene's position comes from the number of current scenes in the chapter. For
            // example, 2 scenes give "Scène 3" with ordre 2, placing the new scene last.
            // Convert.ToInt16 throws an OverflowException past 32767.
            System.Data.DataRow[] chapitreRows = _dm.DB.Tables["Scenes"].Select("id_chapitre = " + chapitre.Field<int>("id_chapitre").ToString(), null, System.Data.DataViewRowState.CurrentRows);

            if (chapitreRows != null)
            {
                dr.SetField<string>("nom", "Scène " + Convert.ToInt16(chapitreRows.Length + 1).ToString());
                dr.SetField<short>("ordre", Convert.ToInt16(chapitreRows.Length));
            }
            else
            {
                dr.SetField<string>("nom", "Scène 1");
                dr.SetField<short>("ordre", 0);
            }

            this._dm.DB.Tables["Scenes"].Rows.Add(dr);

            if (tviChapitre != null)
            {
                // CopyScene passes false so that the node is added only after the copy's fields
                // and links are filled in.
                if (createTreeViewItem == true)
                {
                    this.CreerTreeviewItemScene(dr, ref tviChapitre);
                }
            }

            return dr;
        }

        /// <summary>
        /// Cette méthode vérifie qu'une scène est sélectionnée, puis crée une copie
        /// de cette scène
        /// </summary>
        protected void CopyScene()
        {
            // Both getters are non-null only when a scene node is selected.
            if (TreeViewItemChapitre == null || TreeViewItemScene == null)
            {
                MessageBox.Show("Vous devez sélectionner une scène au préalable.", "Nouvelle Scène", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            
            // 1) Copie de la table de Scenes
            System.Data.DataRow chapitre                    = (System.Data.DataRow)TreeViewItemChapitre.Tag;
            TreeViewItem        tviChapitre                 = TreeViewItemChapitre;

            System.Data.DataRow sceneOriginale              = (System.Data.DataRow)TreeViewItemScene.Tag;
            // The copy is created through NouvelleScene, so it is placed at the end of the chapter
            // rather than next to the original. The fields set below then overwrite the defaults
            // it set.
            System.Data.DataRow copieScene                  = NouvelleScene(ref chapitre, ref tviChapitre, false);

            copieScene.SetField<string>("nom",              "Copie de " + sceneOriginale.Field<string>("nom"));
            copieScene.SetField<string>("resume",           sceneOriginale.Field<string>("resume"));
            copieScene.SetField<string>("texte",            sceneOriginale.Field<string>("texte"));
            copieScene.SetField<bool>("visible",            sceneOriginale.Field<bool>("visible"));
            copieScene.SetField<short>("statut",            sceneOriginale.Field<short>("statut"));
            copieScene.SetField<Int16?>("annee",            sceneOriginale.Field<Int16?>("annee"));
            copieScene.SetField<Int16?>("mois",             sceneOriginale.Field<Int16?>("mois"));
            copieScene.SetField<Int16?>("jour",             sceneOriginale.Field<Int16?>("jour"));

            // 2) Copie de la table Personnages
            foreach (System.Data.DataRow personnage in sceneOriginale.GetChildRows("FK_Scenes_Personnages_Scenes"))
            {
                System.Data.DataRow personnageCopie                 = _dm.DB.Tables["Personnages_Scenes"].NewRow();
                personnageCopie.SetField<Int32>("id_personnage",    personnage.Field<Int32>("id_personnage"));
                // Each link row points at the copy's id_scene, which is read from the row after
                // NouvelleScene has added it to the Scenes table.
                personnageCopie.SetField<Int32>("id_scene",         copieScene.Field<Int32>("id_scene"));
                _dm.DB.Tables["Personnages_Scenes"].Rows.Add(personnageCopie);
            }

            // 3) Copie de la table Lieux_Scenes
            foreach (System.Data.DataRow lieux in sceneOriginale.GetChildRows("FK_Scenes_Lieux_Scenes"))
            {
                System.Data.DataRow lieuxCopie                      = _dm.DB.Tables["Lieux_Scenes"].NewRow();
                lieuxCopie.SetField<Int32>("id_lieu",               lieux.Field<Int32>("id_lieu"));
                lieuxCopie.SetField<Int32>("id_scene",              copieScene.Field<Int32>("id_scene"));
                _dm.DB.Tables["Lieux_Scenes"].Rows.Add(lieuxCopie);
            }

            // 4) Copie de la table Items_Scenes
            foreach (System.Data.DataRow item in sceneOriginale.GetChildRows("FK_Scenes_Items_Scenes"))
            {
                System.Data.DataRow itemCopie                       = _dm.DB.Tables["Items_Scenes"].NewRow();
                itemCopie.SetField<Int32>("id_item",                item.Field<Int32>("id_item"));
                itemCopie.SetField<Int32>("id_scene",               copieScene.Field<Int32>("id_scene"));
                _dm.DB.Tables["Items_Scenes"].Rows.Add(itemCopie);
            }

            // 5) Copie de la table Fils_Scenes
            foreach (System.Data.DataRow fil in sceneOriginale.GetChildRows("FK_Scenes_Fils_Scenes"))
            {
                System.Data.DataRow filCopie                        = _dm.DB.Tables["Fils_Scenes"].NewRow();
                filCopie.SetField<Int32>("id_fil",                  fil.Field<Int32>("id_fil"));
                filCopie.SetField<Int32>("id_scene",                copieScene.Field<Int32>("id_scene"));
                _dm.DB.Tables["Fils_Scenes"].Rows.Add(filCopie);
            }

            // 6) Ajout visuel de la scène dans l'onglet des chapitres
            if (tviChapitre != null)
            {
                CreerTreeviewItemScene(copieScene, ref tviChapitre);
            }
        }

        /// <summary>
        /// Détermine la couleur du chapitre en fonction du status des scènes qui le compose.
        /// </summary>
        /// <param name="tviChapitre"></param>
        protected void UpdateChapterStatus(TreeViewItem tviChapitre)
        {
            // Si aucune scène visible, on affiche vert
            int iStatus = 4;

            // Only visible scenes count, and the chapter takes the lowest status index among them.
            // For example, visible scenes at 2 and 3 plus a hidden one at 0 give 2, which is
            // yellow. The value starts at 4, so a chapter with no visible scene shows green.
            foreach (TreeViewItem tvi in tviChapitre.Items)
            {
                // The header layout is fixed: Children[0] is the CheckBox, Children[1] is the
                // ComboBox for a scene or the status Rectangle for a chapter, and Children[2] is
                // the TextBlock. UpdateTreeviewItemFont and the event handlers depend on this same
                // layout.
                if (((CheckBox)((StackPanel)tvi.Header).Children[0]).IsChecked == true)
                {
                    if (((ComboBox)((StackPanel)tvi.Header).Children[1]).SelectedIndex < iStatus)
                    {
                        iStatus = ((ComboBox)((StackPanel)tvi.Header).Children[1]).SelectedIndex;
                    }
                }
            }

            switch (iStatus)
            {
                case 0:
                    ((Rectangle)((StackPanel)tviChapitre.Header).Children[1]).Fill = new SolidColorBrush(Colors.Red);
                    break;
                case 1:
                    ((Rectangle)((StackPanel)tviChapitre.Header).Children[1]).Fill = new SolidColorBrush(Colors.Orange);
                    break;
                case 2:
                    ((Rectangle)((StackPanel)tviChapitre.Header).Children[1]).Fill = new SolidColorBrush(Colors.Yellow);
                    break;
                case 3:
                    ((Rectangle)((StackPanel)tviChapitre.Header).Children[1]).Fill = new SolidColorBrush(Colors.Blue);
                    break;
                case 4:
                    ((Rectangle)((StackPanel)tviChapitre.Header).Children[1]).Fill = new SolidColorBrush(Colors.Green);
                    break;
            }
        }

        /// <summary>
        /// Fait remonter d'un rang les scènes qui suivent celle-ci dans son chapitre, avant qu'elle
        /// en sorte, afin que les ordres restent de 0 à n-1 comme NouvelleScene et les boutons de
        /// déplacement l'attendent.
        /// </summary>
        /// <param name="scene"></param>
        protected void RemonterScenesSuivantes(System.Data.DataRow scene)
        {
            foreach (System.Data.DataRow drSuivante in _dm.DB.Tables["Scenes"].Select("id_chapitre=" + scene.Field<int>("id_chapitre") + " AND ordre > " + scene.Field<short>("ordre")))
            {
                drSuivante.SetField<short>("ordre", (short)(drSuivante.Field<short>("ordre") - 1));
            }
        }

        /// <summary>
        /// Détermine la police du TreeviewItem en fonction de son appartenance visuelle ou non.
        /// </summary>
        /// <param name="tvi"></param>
        protected void UpdateTreeviewItemFont(TreeViewItem tvi)
        {
            CheckBox chkVisible = (CheckBox)((StackPanel)tvi.Header).Children[0];

            // A hidden node is shown in italic and struck through, and a visible one is reset to
            // normal text.
            if (chkVisible.IsChecked == true)
            {
                ((TextBlock)((StackPanel)tvi.Header).Children[2]).FontStyle = FontStyles.Normal;
                ((TextBlock)((StackPanel)tvi.Header).Children[2]).TextDecorations = null;
            }
            else
            {
                ((TextBlock)((StackPanel)tvi.Header).Children[2]).FontStyle = FontStyles.Italic;
                ((TextBlock)((StackPanel)tvi.Header).Children[2]).TextDecorations = TextDecorations.Strikethrough;
            }
        }

        /// <summary>
        /// Effectue la récupération des données et leur affichage dans le TreeView
        /// </summary>
        protected void DisplayData()
        {
            // The rows are added in ascending ordre, so that tree positions match the stored order
            // that the move buttons rely on.
            foreach (System.Data.DataRow drChapitre in _dm.DB.Tables["Chapitres"].Select(null, "ordre ASC"))
            {
                // Créer le noeud d'en tête dans le treeview
                TreeViewItem tvi = CreerTreeviewItemChapitre(drChapitre);
                UpdateTreeviewItemFont(tvi);

                // Création des noeuds enfants "Scène"
                foreach (System.Data.DataRow drScene in _dm.DB.Tables["Scenes"].Select("id_chapitre=" + drChapitre.Field<int>("id_chapitre"), "ordre ASC"))
                {
                    CreerTreeviewItemScene(drScene, ref tvi);
                }

                // Déterminer la couleur du chapitre en fonction des scènes en elles
                UpdateChapterStatus(tvi);
            }
        }

        /// <summary>
        /// Créée et ajoute un noeud chapitre spécifique à un chapitre
        /// </summary>
        /// <param name="chapitre"></param>
        /// <returns></returns>
        protected TreeViewItem CreerTreeviewItemChapitre(System.Data.DataRow chapitre)
        {
            TreeViewItem tvi = new TreeViewItem();
            // The Tag holds the DataRow, and every handler uses it to map a node back to its data.
            tvi.Tag = chapitre;

            // Permet d'empiler face à face un control checkbox et un texblock
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;

            // CheckBox
            CheckBox cb = new CheckBox();
            cb.Padding = new Thickness(2);

            cb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            // IsChecked is set before the handlers are attached, for the same reason as in
            // CreerTreeviewItemScene: the header is not yet attached to a node.
            cb.IsChecked = chapitre.Field<bool>("visible");
            cb.Checked += new RoutedEventHandler(chkVisible_Checked);
            cb.Unchecked += new RoutedEventHandler(chkVisible_Unchecked);

            // Indicateur de statut
            Rectangle rec = new Rectangle();
            rec.Width = 15;
            rec.Height = 15;
            // The chapter rectangle starts red, and UpdateChapterStatus sets the real colour from
            // the scenes.
            rec.Fill = new SolidColorBrush(Colors.Red);

            // Titre du chapitre
            TextBlock tb = new TextBlock();
            tb.Text = chapitre.Field<string>("nom");
            tb.Padding = new Thickness(2);
            tb.FontWeight = FontWeights.Bold;

            sp.Children.Add(cb);
            sp.Children.Add(rec);
            sp.Children.Add(tb);

            tvi.Header = sp;
            // The chapter node is added to the tree here, so callers only fill in its scenes.
            this.tvChapitres.Items.Add(tvi);
            
            return tvi;
        }

        /// <summary>
        /// Créée et ajoute un nouveau noeud de scène en rapport avec un chapitre.
        /// </summary>
        /// <param name="scene"></param>
        /// <param name="tviChapitre"></param>
        protected void CreerTreeviewItemScene(System.Data.DataRow scene, ref TreeViewItem tviChapitre)
        {
            TreeViewItem tvi = new TreeViewItem();
            tvi.Tag = scene;

            // Permet d'empiler face à face un control checkbox et un texblock
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;

            // CheckBox
            CheckBox cb = new CheckBox();
            cb.Padding = new Thickness(2);
            // IsChecked is set before Checked/Unchecked are attached. At this point the StackPanel
            // has no parent yet, so the handler's cast to a TreeViewItem parent would fail.
            cb.IsChecked = scene.Field<bool>("visible");
            cb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            cb.Checked += new RoutedEventHandler(chkVisible_Checked);
            cb.Unchecked += new RoutedEventHandler(chkVisible_Unchecked);

            // ComboBox
            ComboBox cbo = new ComboBox();
            cbo.Background = null;
            cbo.BorderBrush = null;
            cbo.Padding = new Thickness(2);
            ComboBoxItem cboitem = new ComboBoxItem();
 
            Rectangle rec = new Rectangle();
            rec.Width = 15;
            rec.Height = 15;
            rec.Fill = new SolidColorBrush(Colors.Red);
            cboitem.Content = rec;
            cbo.Items.Add(cboitem);

            ComboBoxItem cboitem1 = new ComboBoxItem();
            rec = new Rectangle();
            rec.Width = 15;
            rec.Height = 15;
            rec.Fill = new SolidColorBrush(Colors.Orange);
            cboitem1.Content = rec;
            cbo.Items.Add(cboitem1);

            ComboBoxItem cboitem2 = new ComboBoxItem();
            rec = new Rectangle();
            rec.Width = 15;
            rec.Height = 15;
            rec.Fill = new SolidColorBrush(Colors.Yellow);
            cboitem2.Content = rec;
            cbo.Items.Add(cboitem2);

            ComboBoxItem cboitem3 = new ComboBoxItem();
            rec = new Rectangle();
            rec.Width = 15;
            rec.Height = 15;
            rec.Fill = new SolidColorBrush(Colors.Blue);
            cboitem3.Content = rec;
            cbo.Items.Add(cboitem3);

            ComboBoxItem cboitem4 = new ComboBoxItem();
            rec = new Rectangle();
            rec.Width = 15;
            rec.Height = 15;
            rec.Fill = new SolidColorBrush(Colors.Green);
            cboitem4.Content = rec;
            cbo.Items.Add(cboitem4);

            // SelectedIndex is set before the handler is attached, so loading the stored statut
            // neither writes back nor selects the node. The combo index is the statut value, so
            // the five entries must stay in the order of the colours in UpdateChapterStatus.
            cbo.SelectedIndex = scene.Field<Int16>("statut");
            cbo.SelectionChanged += new SelectionChangedEventHandler(cbo_SelectionChanged);

            // Nom de la scène
            TextBlock tb = new TextBlock();
            tb.Text = scene.Field<string>("nom");
            tb.Padding = new Thickness(2);

            sp.Children.Add(cb);
            sp.Children.Add(cbo);
            sp.Children.Add(tb);

            tvi.Header = sp;
            tviChapitre.Items.Add(tvi);
            UpdateTreeviewItemFont(tvi);
        }

        /// <summary>
        /// Clic sur le bouton nouveau chapitre
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNouveauChapitre_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.NouveauChapitre();
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        /// <summary>
        /// Modification du statut visuel d'un chapitre (visible)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkVisible_Checked(object sender, RoutedEventArgs e)
        {
            // This handler is shared by chapter and scene checkboxes. The path is CheckBox to
            // header StackPanel to TreeViewItem, and the Tag is the row. Hiding a chapter still
            // recomputes that chapter's colour, because only scene checkboxes enter the
            // calculation.
            TreeViewItem tvi = (TreeViewItem)((StackPanel)((CheckBox)sender).Parent).Parent;

            System.Data.DataRow dr = (System.Data.DataRow)tvi.Tag;
            dr.SetField<bool>("visible", true);

            UpdateTreeviewItemFont(tvi);

            // A chapter node is recoloured itself, while for a scene its parent chapter is
            // recoloured.
            if (tvi.Parent == tvChapitres)
            {
                UpdateChapterStatus(tvi);
            }
            else
            {
                UpdateChapterStatus((TreeViewItem)tvi.Parent);
            }
        }

        /// <summary>
        /// Modification du statut visuel d'un chapitre (invisible)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkVisible_Unchecked(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = (TreeViewItem)((StackPanel)((CheckBox)sender).Parent).Parent;

            System.Data.DataRow dr = (System.Data.DataRow)tvi.Tag;
            dr.SetField<bool>("visible", false);

            UpdateTreeviewItemFont(tvi);

            if (tvi.Parent == tvChapitres)
            {
                UpdateChapterStatus(tvi);
            }
            else
            {
                UpdateChapterStatus((TreeViewItem)tvi.Parent);
            }
        }

        /// <summary>
        /// Clic sur le bouton nouvelle scène
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNouvelleScene_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TreeViewItemChapitre != null)
                {
                    System.Data.DataRow chapitre = (System.Data.DataRow)TreeViewItemChapitre.Tag;
                    TreeViewItem tviChapitre = TreeViewItemChapitre;
                    this.NouvelleScene(ref chapitre, ref tviChapitre, true);
                }
                else
                {
                    MessageBox.Show("Vous devez sélectionner un chapitre au préalable.", "Nouvelle Scène", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Permet de supprimer une scène spécifique
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSupprimer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Vérifier que quelque chose est sélectionné
                if (tvChapitres.SelectedItem != null)
                {
                    // Vérifier que c'est une scène sélectionnée
                    if (TreeViewItemScene != null)
                    {
                        // Demande de confirmation
                        if (MessageBox.Show("Êtes-vous certain de vouloir supprimer cette scène?", "Supprimer", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            // Supprime la ligne à l'aide du Tag stocké
                            System.Data.DataRow dr = (System.Data.DataRow)TreeViewItemScene.Tag;
                            TreeViewItem tviChapitre = TreeViewItemChapitre;
                            RemonterScenesSuivantes(dr);
                            dr.Delete();
                            // Supprimer visuellement la ligne
                            TreeViewItemChapitre.Items.Remove(TreeViewItemScene);
                            // La couleur du chapitre ne tient plus compte de la scène supprimée
                            UpdateChapterStatus(tviChapitre);
                        }
                    }
                    // Sinon si c'est un chapitre
                    else if (TreeViewItemChapitre != null)
                    {
                        // Avertissement
                        if (MessageBox.Show("Êtes-vous certain de vouloir supprimer ce chapitre et ses scènes?", "Supprimer", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            // Supprime la ligne à l'aide du Tag stocké
                            System.Data.DataRow dr = (System.Data.DataRow)TreeViewItemChapitre.Tag;
                            // Les chapitres suivants remontent d'un rang, comme les scènes
                            foreach (System.Data.DataRow drSuivant in _dm.DB.Tables["Chapitres"].Select("ordre > " + dr.Field<short>("ordre")))
                            {
                                drSuivant.SetField<short>("ordre", (short)(drSuivant.Field<short>("ordre") - 1));
                            }
                            dr.Delete();
                            // Supprimer visuellement la ligne
                            tvChapitres.Items.Remove(TreeViewItemChapitre);
                        }
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("Aucun item n'est sélectionné pour être supprimé.", "Supprimer", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Agrandit l'ensemble du treeview
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAgrandirTout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Déplie tous les noeuds appartenant à un chapitre
                foreach (TreeViewItem tvi in tvChapitres.Items)
                {
                    // Only chapters have children, so setting the top-level nodes is enough to
                    // expand or collapse the whole tree.
                    tvi.IsExpanded = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Referme l'ensemble du treeview
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRefermerTout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Referme tous les noeuds appartenant à un chapitre
                foreach (TreeViewItem tvi in tvChapitres.Items)
                {
                    tvi.IsExpanded = false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Déplacer une scène (ou un chapitre) vers le bas.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeplacerBas_Click(object sender, RoutedEventArgs e)
        {
            // The tree's SelectedItemChanged handler is detached while nodes are removed and
            // reinserted, because taking the selected node out of the tree and selecting it again
            // each change the selection. One SelectionChanged is raised after the move instead. A
            // new delegate for the same target and method compares equal, so this removes the
            // handler attached in XAML, and the finally block always puts it back.
            tvChapitres.SelectedItemChanged -= new RoutedPropertyChangedEventHandler<object>(tvChapitres_SelectedItemChanged);

            try
            {
                //Si une scène est sélectionnée
                if (TreeViewItemScene != null)
                {
                    TreeViewItem scene = TreeViewItemScene;
                    int position = TreeViewItemChapitre.Items.IndexOf(scene);

                    // S'il reste des scènes en bas dans le même chapitre
                    if (position < TreeViewItemChapitre.Items.Count - 1)
                    {
                        TreeViewItemChapitre.Items.Remove(scene);
                        TreeViewItemChapitre.Items.Insert(position + 1, scene);
                        scene.IsSelected = true;

                        // Déplacer la ligne dans le DataRow vers le bas
                        System.Data.DataRow newdr = (System.Data.DataRow)scene.Tag;
                        newdr.SetField<short>("ordre", (short)(newdr.Field<short>("ordre") + 1));

                        // Déplacer la ligne dans le DataRow (scène suivante) vers le haut
                        System.Data.DataRow olddr = (System.Data.DataRow)((TreeViewItem)TreeViewItemChapitre.Items[position]).Tag;
                        olddr.SetField<short>("ordre", (short)(olddr.Field<short>("ordre") - 1));
                    }
                    // Sinon s'il y a encore des chapitres en bas
                    else if (tvChapitres.Items.IndexOf(TreeViewItemChapitre) + 1 <= tvChapitres.Items.Count - 1)
                    {
                        TreeViewItemChapitre.Items.Remove(scene);
                        TreeViewItem nouveauChapitre = (TreeViewItem)(tvChapitres.Items[tvChapitres.Items.IndexOf(TreeViewItemChapitre) + 1]);
                        // Insert at 0 matches the ordre of 0 given to the scene's row below.
                        nouveauChapitre.Items.Insert(0, scene);
                        scene.IsSelected = true;

                        System.Data.DataRow chapitre = (System.Data.DataRow)nouveauChapitre.Tag;

                        // Ajustement au niveau du DataRow du chapitre
                        foreach (System.Data.DataRow dr in _dm.DB.Tables["Scenes"].Select("id_chapitre=" + chapitre.Field<int>("id_chapitre")))
                        {
                            dr.SetField<short>("ordre", (short)(dr.Field<short>("ordre") + 1));
                        }

                        // Ajustement au niveau du DataRow de la scène
                        System.Data.DataRow dr2 = (System.Data.DataRow)scene.Tag;
                        dr2.SetField<Int32>("id_chapitre", chapitre.Field<int>("id_chapitre"));
                        dr2.SetField<short>("ordre", 0);
                    }
                }
                // Si c'est un chapitre qui est sélectionné
                else if (TreeViewItemChapitre != null)
                {
                    TreeViewItem chapitre = TreeViewItemChapitre;
                    int position = tvChapitres.Items.IndexOf(chapitre);

                    // S'il reste des chapitres en bas
                    if (position < tvChapitres.Items.Count - 1)
                    {
                        tvChapitres.Items.Remove(chapitre);
                        tvChapitres.Items.Insert(position + 1, chapitre);
                        chapitre.IsSelected = true;

                        // Déplacer la ligne dans le DataRow vers le bas
                        System.Data.DataRow newdr = (System.Data.DataRow)chapitre.Tag;
                        newdr.SetField<short>("ordre", (short)(newdr.Field<short>("ordre") + 1));

                        // Déplacer la ligne dans le DataRow (chapitre suivant) vers le haut
                        System.Data.DataRow olddr = (System.Data.DataRow)((TreeViewItem)tvChapitres.Items[position]).Tag;
                        olddr.SetField<short>("ordre", (short)(olddr.Field<short>("ordre") - 1));
                    }
                }

                // One bubbling SelectionChanged is raised after the move, in place of the events
                // suppressed above.
                this.RaiseEvent(new RoutedEventArgs(ctrChapitres.SelectionChangedEvent));
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                tvChapitres.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(tvChapitres_SelectedItemChanged);
            }
        }

        /// <summary>
        /// Déplacer une scène (ou un chapitre) vers le haut.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeplacerHaut_Click(object sender, RoutedEventArgs e)
        {
            // Detached for the same reason as in btnDeplacerBas_Click: the Remove/Insert and the
            // reselection would each raise SelectionChanged, so one event is raised at the end and
            // the finally block reattaches the handler.
            tvChapitres.SelectedItemChanged -= new RoutedPropertyChangedEventHandler<object>(tvChapitres_SelectedItemChanged);

            try
            {
                // Si une scène est sélectionnée
                if (TreeViewItemScene != null)
                {
                    TreeViewItem scene = TreeViewItemScene;
                    int position = TreeViewItemChapitre.Items.IndexOf(scene);

                    // S'il reste des scènes au dessus dans le même chapitre
                    if (position > 0)
                    {
                        // Déplacer l'item
                        TreeViewItemChapitre.Items.Remove(scene);
                        TreeViewItemChapitre.Items.Insert(position - 1, scene);
                        scene.IsSelected = true;

                        // Déplacer la ligne dans le DataRow vers le haut
                        System.Data.DataRow newdr = (System.Data.DataRow)scene.Tag;
                        newdr.SetField<short>("ordre", (short)(newdr.Field<short>("ordre") - 1));

                        // Déplacer la ligne dans le DataRow (précédente scène) vers le bas
                        System.Data.DataRow olddr = (System.Data.DataRow)((TreeViewItem)TreeViewItemChapitre.Items[position]).Tag;
                        olddr.SetField<short>("ordre", (short)(olddr.Field<short>("ordre") + 1));
                    }
                    // Sinon s'il y a encore des chapitres au dessus
                    else if (tvChapitres.Items.IndexOf(TreeViewItemChapitre) - 1 >= 0)
                    {
                        TreeViewItemChapitre.Items.Remove(scene);
                        TreeViewItem precedentChapitre = (TreeViewItem)(tvChapitres.Items[tvChapitres.Items.IndexOf(TreeViewItemChapitre) - 1]);
                        precedentChapitre.Items.Add(scene);
                        scene.IsSelected = true;

                        System.Data.DataRow chapitre = (System.Data.DataRow)precedentChapitre.Tag;

                        System.Data.DataRow dr = (System.Data.DataRow)scene.Tag;
                        RemonterScenesSuivantes(dr);
                        dr.SetField<Int32>("id_chapitre", chapitre.Field<int>("id_chapitre"));
                        // Count is read after the Add, so the moved scene gets the last index. For
                        // example, a chapter with scenes 0, 1 and 2 has 4 items after the Add,
                        // giving ordre 3.
                        dr.SetField<short>("ordre", (short)(precedentChapitre.Items.Count - 1));
                    }
                }
                // Si c'est un chapitre qui est sélectionné
                else if (TreeViewItemChapitre != null)
                {
                    TreeViewItem chapitre = TreeViewItemChapitre;
                    int position = tvChapitres.Items.IndexOf(chapitre);

                    // S'il reste des chapitres au dessus
                    if (position > 0)
                    {
                        tvChapitres.Items.Remove(chapitre);
                        tvChapitres.Items.Insert(position - 1, chapitre);
                        chapitre.IsSelected = true;

                        // Déplacer la ligne dans le DataRow vers le haut
                        System.Data.DataRow newdr = (System.Data.DataRow)chapitre.Tag;
                        newdr.SetField<short>("ordre", (short)(newdr.Field<short>("ordre") - 1));

                        // Déplacer la ligne dans le DataRow (précédent chapitre) vers le bas
                        System.Data.DataRow olddr = (System.Data.DataRow)((TreeViewItem)tvChapitres.Items[position]).Tag;
                        olddr.SetField<short>("ordre", (short)(olddr.Field<short>("ordre") + 1));
                    }
                }

                this.RaiseEvent(new RoutedEventArgs(ctrChapitres.SelectionChangedEvent));
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                tvChapitres.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(tvChapitres_SelectedItemChanged);
            }
        }

        /// <summary>
        /// Statut d'une scène à changer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TreeViewItem tvi = (TreeViewItem)((StackPanel)((ComboBox)sender).Parent).Parent;
            // The scene's own node is selected first, because TreeViewItemScene and
            // TreeViewItemChapitre below read the tree's selection. Without this the status would
            // be written to whichever row was selected before.
            tvi.IsSelected = true;
            
            System.Data.DataRow dr = (System.Data.DataRow)TreeViewItemScene.Tag;
            dr.SetField<short>("statut", (short)(((ComboBox)sender).SelectedIndex));

            UpdateChapterStatus(TreeViewItemChapitre);
        }

        private void tvChapitres_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.RaiseEvent(new RoutedEventArgs(ctrChapitres.SelectionChangedEvent));
        }

        /// <summary>
        /// Clic sur le bouton copier une scène
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCopierScene_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.CopyScene();
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
