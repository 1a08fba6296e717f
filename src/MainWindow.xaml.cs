/*
 * Runs the main window of a document editor that keeps one DataManager for the open .hst project
 * and wires it to the menus, commands and embedded controls. New, Open and the recent-file entries
 * create or load the manager, then pass it by ref to the chapter and element controls and re-run
 * ApplySecurity so project menus follow the open state. Element menus open modal forms on the same
 * manager and then redisplay the element list. AssignElement toggles a link between the clicked
 * element and the selected scene in one of four junction tables. The recent-file list lives in
 * five application settings: the menu is built from them at load, and they are reordered and saved
 * on each open or save-as.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Historia.Classes;
using Historia.Formulaires;
using Microsoft.Win32;
using Historia.Properties;

namespace Historia
{
  /// <summary>
  /// MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    /// <summary>
    /// Null until a project is created or opened, and replaced on each new or open. It is passed by
    /// ref to controls and forms, so a callee that assigns its parameter replaces this field.
    /// </summary>
    DataManager _dm;

    public MainWindow()
    {
      InitializeComponent();
    }

    /// <summary>
    /// True only when a manager exists and its DataSet is loaded. Menu enabling and the save
    /// command's CanExecute both read it.
    /// </summary>
    public bool IsProjetOpened
    {
      get
      {
        return _dm != null && _dm.DB != null;
      }
    }

    /// <summary>
    /// Call after any change to _dm or to the recent-file items. HasItems is false until
    /// CreateOpenRecentlyMenu has added at least one entry, so the recent menu stays disabled when
    /// every setting is empty.
    /// </summary>
    protected void ApplySecurity()
    {
      mnuInformationProjet.IsEnabled = IsProjetOpened;
      mnuPersonnages.IsEnabled = IsProjetOpened;
      mnuLieux.IsEnabled = IsProjetOpened;
      mnuItems.IsEnabled = IsProjetOpened;
      mnuRecherches.IsEnabled = IsProjetOpened;
      mnuFils.IsEnabled = IsProjetOpened;
      mnuOuvertRecemment.IsEnabled = mnuOuvertRecemment.HasItems;
    }

    /// <summary>
    /// If the dialog is cancelled, _dm keeps its previous value and only the menu state is
    /// refreshed. A new project is not added to the recent-file settings.
    /// </summary>
    protected void NouveauProjet()
    {
      var dlg = new SaveFileDialog();
      dlg.DefaultExt = ".hst";
      dlg.FileName = "Document";
      dlg.Filter = "Historia documents |*.hst|All files|*.*";

      var result = dlg.ShowDialog();
      if (result == true)
      {
        _dm = new DataManager(dlg.FileName);
        // The file must be created before UpdateTitle, which reads the Projet table of the new
        // DataSet.
        _dm.CreerNouveauFichier();
        UpdateTitle();

        grdMain.Visibility = Visibility.Visible;
        // Both controls get a ref to the field itself, not a copy of the reference.
        ctrlChapitres.Init(ref _dm);
        ctrElements.Init(ref _dm);
      }
      ApplySecurity();
    }

    /// <summary>
    /// A non-empty fileName, as passed by a recent-file menu item, skips the dialog. In that case
    /// result stays null and only the fileName test below lets the open proceed.
    /// </summary>
    protected void OuvrirProjet(string fileName = null)
    {
      bool? result = null;
      OpenFileDialog dlg = null;
      if (string.IsNullOrEmpty(fileName))
      {
        dlg = new OpenFileDialog();
        dlg.DefaultExt = ".hst";
        dlg.Filter = "Historia documents |*.hst|All files|*.*";

        result = dlg.ShowDialog();
        fileName = dlg.FileName;
      }
      // A cancelled dialog leaves FileName empty and result false, so both tests fail and nothing
      // is opened.
      if ((result == true) || (!string.IsNullOrEmpty(fileName)))
      {
        _dm = new DataManager(fileName);
        _dm.OuvrirFichier(fileName);
        UpdateTitle();

        grdMain.Visibility = Visibility.Visible;
        ctrlChapitres.Init(ref _dm);
        ctrElements.Init(ref _dm);
       
        // Only the stored settings are reordered here. The menu items themselves are built from
        // those settings in CreateOpenRecentlyMenu.
        UpdateOpenRecentlyMenu(fileName);
      }
      ApplySecurity();
    }

    /// <summary>
    /// Takes the titre of the Projet row whose id_projet is 1. For example, titre "Roman" gives
    /// "Historia - Roman". First throws InvalidOperationException if no such row exists.
    /// </summary>
    protected void UpdateTitle()
    {
      var projet = from prj in _dm.DB.Tables["Projet"].AsEnumerable()
                   where prj.Field<int>("id_projet") == 1
                   select new
                   {
                     titreProjet = prj.Field<string>("titre")
                   };

      this.Title = "Historia - " + projet.First().titreProjet;
    }

    /// <summary>
    /// Suggests the project title as the name when the manager has no file name yet. Otherwise it
    /// suggests the current file name without its folder. It returns the manager's save result, or
    /// false when the dialog is cancelled.
    /// </summary>
    protected bool EnregistrerSous()
    {
      var dlg = new SaveFileDialog();
      if (string.IsNullOrEmpty(_dm.NomFichier))
      {
        dlg.FileName = _dm.DB.Tables["Projet"].Rows[0].Field<string>("titre");
      }
      else
      {
        // For "C:\docs\livre.hst" the last separator is at index 7, so Substring(8) gives
        // "livre.hst". With no separator, LastIndexOf returns -1 and Substring(0) keeps the whole
        // name.
        dlg.FileName = _dm.NomFichier.Substring(_dm.NomFichier.LastIndexOf(Path.DirectorySeparatorChar) + 1);
      }
      dlg.DefaultExt = ".hst";
      dlg.Filter = "Historia documents (.hst)|*.hst";

      var result = dlg.ShowDialog();
      if (result == true)
      {
        // The path enters the recent list before Enregistrer runs.
        UpdateOpenRecentlyMenu(dlg.FileName);
        return (_dm.Enregistrer(dlg.FileName));
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// The element's DataRow comes from the Tag of the clicked item, and the scene's DataRow from
    /// the Tag of the selected scene item. Nothing changes when no scene is selected.
    /// </summary>
    protected void AssignElement(AssignElementRoutedEventArgs e)
    {
      var row = (DataRow)e.Element.Tag;
      // Null when no scene is selected. The same test below keeps it from being dereferenced.
      var rowScene = ctrlChapitres.TreeViewItemScene != null ? (DataRow)ctrlChapitres.TreeViewItemScene.Tag : null;
      DataRow[] found = null;

      if (ctrlChapitres.TreeViewItemScene != null)
      {
        switch (e.ElementType)
        {
          case AssignElementRoutedEventArgs.AssignElementTypeEnum.Personnage:
            // With scene 3 and personnage 7, the filter is "id_scene = 3 AND id_personnage = 7".
            // Select returns current rows only, so rows deleted by an earlier toggle are not found
            // again and the next click re-adds the link.
            found = _dm.DB.Tables["Personnages_Scenes"].Select("id_scene = " + rowScene.Field<int>("id_scene").ToString() + " AND id_personnage = " + row.Field<int>("id_personnage").ToString());
            if (found.Length > 0)
            {
              foreach (var foundrow in found)
              {
                // An existing link means this click unassigns. Delete marks the row for removal
                // from the DataSet, or drops it at once if it was added since the last
                // AcceptChanges.
                foundrow.Delete();
              }
            }
            else
            {
              // No link yet, so this click assigns the personnage to the scene through a new
              // junction row.
              var newRow = _dm.DB.Tables["Personnages_Scenes"].NewRow();
              newRow.SetField<int>("id_personnage", row.Field<int>("id_personnage"));
              newRow.SetField<int>("id_scene", rowScene.Field<int>("id_scene"));
              _dm.DB.Tables["Personnages_Scenes"].Rows.Add(newRow);
            }
            break;
          case AssignElementRoutedEventArgs.AssignElementTypeEnum.Lieu:
            // Same toggle as for personnages, keyed on id_lieu in Lieux_Scenes.
            found = _dm.DB.Tables["Lieux_Scenes"].Select("id_scene = " + rowScene.Field<int>("id_scene").ToString() + " AND id_lieu = " + row.Field<int>("id_lieu").ToString());
            if (found.Length > 0)
            {
              foreach (var foundrow in found)
              {
                foundrow.Delete();
              }
            }
            else
            {
              var newRow = _dm.DB.Tables["Lieux_Scenes"].NewRow();
              newRow.SetField<int>("id_lieu", row.Field<int>("id_lieu"));
              newRow.SetField<int>("id_scene", rowScene.Field<int>("id_scene"));
              _dm.DB.Tables["Lieux_Scenes"].Rows.Add(newRow);
            }
            break;
          case AssignElementRoutedEventArgs.AssignElementTypeEnum.Item:
            // Same toggle, keyed on id_item in Items_Scenes.
            found = _dm.DB.Tables["Items_Scenes"].Select("id_scene = " + rowScene.Field<int>("id_scene").ToString() + " AND id_item = " + row.Field<int>("id_item").ToString());
            if (found.Length > 0)
            {
              foreach (var foundrow in found)
              {
                foundrow.Delete();
              }
            }
            else
            {
              var newRow = _dm.DB.Tables["Items_Scenes"].NewRow();
              newRow.SetField<int>("id_item", row.Field<int>("id_item"));
              newRow.SetField<int>("id_scene", rowScene.Field<int>("id_scene"));
              _dm.DB.Tables["Items_Scenes"].Rows.Add(newRow);
            }
            break;
          case AssignElementRoutedEventArgs.AssignElementTypeEnum.Fil:
            // Same toggle, keyed on id_fil in Fils_Scenes.
            found = _dm.DB.Tables["Fils_Scenes"].Select("id_scene = " + rowScene.Field<int>("id_scene").ToString() + " AND id_fil = " + row.Field<int>("id_fil").ToString());
            if (found.Length > 0)
            {
              foreach (var foundrow in found)
              {
                foundrow.Delete();
              }
            }
            else
            {
              var newRow = _dm.DB.Tables["Fils_Scenes"].NewRow();
              newRow.SetField<int>("id_fil", row.Field<int>("id_fil"));
              newRow.SetField<int>("id_scene", rowScene.Field<int>("id_scene"));
              _dm.DB.Tables["Fils_Scenes"].Rows.Add(newRow);
            }
            break;
        }

        // Redraws the scene so the changed assignments appear.
        ctrlTexte.AfficherScene();
      }
    }

    /// <summary>
    /// Adds one item per non-empty setting, in the order LastOpen1 to LastOpen5. The header holds
    /// the full path, which the click handler passes back to OuvrirProjet. Existing items are not
    /// cleared, so each call appends another set.
    /// </summary>
    protected void CreateOpenRecentlyMenu()
    {
      if (!string.IsNullOrEmpty(Settings.Default.LastOpen1))
      {
        System.Windows.Controls.MenuItem menuToAdd = new System.Windows.Controls.MenuItem();
        menuToAdd.Header = Settings.Default.LastOpen1;
        menuToAdd.Click += new RoutedEventHandler(mnuOuvertRecemment_Click);
        mnuOuvertRecemment.Items.Add(menuToAdd);
      }

      if (!string.IsNullOrEmpty(Settings.Default.LastOpen2))
      {
        System.Windows.Controls.MenuItem menuToAdd = new System.Windows.Controls.MenuItem();
        menuToAdd.Header = Settings.Default.LastOpen2;
        menuToAdd.Click += new RoutedEventHandler(mnuOuvertRecemment_Click);
        mnuOuvertRecemment.Items.Add(menuToAdd);
      }

      if (!string.IsNullOrEmpty(Settings.Default.LastOpen3))
      {
        System.Windows.Controls.MenuItem menuToAdd = new System.Windows.Controls.MenuItem();
        menuToAdd.Header = Settings.Default.LastOpen3;
        menuToAdd.Click += new RoutedEventHandler(mnuOuvertRecemment_Click);
        mnuOuvertRecemment.Items.Add(menuToAdd);
      }

      if (!string.IsNullOrEmpty(Settings.Default.LastOpen4))
      {
        System.Windows.Controls.MenuItem menuToAdd = new System.Windows.Controls.MenuItem();
        menuToAdd.Header = Settings.Default.LastOpen4;
        menuToAdd.Click += new RoutedEventHandler(mnuOuvertRecemment_Click);
        mnuOuvertRecemment.Items.Add(menuToAdd);
      }

      if (!string.IsNullOrEmpty(Settings.Default.LastOpen5))
      {
        System.Windows.Controls.MenuItem menuToAdd = new System.Windows.Controls.MenuItem();
        menuToAdd.Header = Settings.Default.LastOpen5;
        menuToAdd.Click += new RoutedEventHandler(mnuOuvertRecemment_Click);
        mnuOuvertRecemment.Items.Add(menuToAdd);
      }
    }

    /// <summary>
    /// Moves fileName to the front of a five-slot most-recently-used list. A path already present
    /// keeps its place relative to the others; a new path pushes the fifth entry out. For example,
    /// with [A,B,C,D,E], opening C shifts slots 2..1 to give [A,A,B,D,E], and slot 0 becomes C:
    /// [C,A,B,D,E]. A new path F starts from index 4 and gives [F,A,B,C,D].
    /// </summary>
    protected void UpdateOpenRecentlyMenu(string fileName)
    {
      int indexFileName = 0;
      var lastOpenedFiles = new List<string>(); 
      lastOpenedFiles.Add(Settings.Default.LastOpen1);
      lastOpenedFiles.Add(Settings.Default.LastOpen2);
      lastOpenedFiles.Add(Settings.Default.LastOpen3);
      lastOpenedFiles.Add(Settings.Default.LastOpen4);
      lastOpenedFiles.Add(Settings.Default.LastOpen5);

      // IndexOf returns the first match. When several slots are empty and fileName is also empty,
      // the earliest empty slot is moved.
      if (lastOpenedFiles.Contains(fileName))
      {
        indexFileName = lastOpenedFiles.IndexOf(fileName);
      }
      else
      {
        indexFileName = 4;
      }

      // Copies each slot from the one before it, from indexFileName down to 1. This overwrites the
      // old position of fileName and opens slot 0. At index 0 the loop does not run.
      for (int i = indexFileName; i > 0; i--)
      {
        lastOpenedFiles[i] = lastOpenedFiles[i - 1];
      }
      
      Settings.Default.LastOpen5 = lastOpenedFiles[4];
      Settings.Default.LastOpen4 = lastOpenedFiles[3];
      Settings.Default.LastOpen3 = lastOpenedFiles[2];
      Settings.Default.LastOpen2 = lastOpenedFiles[1];
      // Slot 0 is written straight from fileName, because the list still holds the old value
      // there.
      Settings.Default.LastOpen1 = fileName;

      // Persists the five settings so CreateOpenRecentlyMenu sees them on the next start.
      Settings.Default.Save();
    }

    #region EventHandler

    private void mnuQuitter_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }

    /// <summary>
    /// The catch rethrows with the original stack, so errors propagate as if there were no try.
    /// </summary>
    private void NewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      try
      {
        NouveauProjet();
      }
      catch (Exception)
      {
        
        throw;
      }
    }

    private void OpenCommand_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      try
      {
        OuvrirProjet();
      }
      catch (Exception)
      {
        
        throw;
      }
    }

    /// <summary>
    /// A project that has never had a file name goes through Save As. Otherwise it is written back
    /// to its current path. The boolean results are not used.
    /// </summary>
    private void SaveCommand_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      try
      {
        if (string.IsNullOrEmpty(_dm.NomFichier))
        {
          EnregistrerSous();
        }
        else
        {
          _dm.Enregistrer(_dm.NomFichier);
        }
      }
      catch (Exception)
      {
        
        throw;
      }
    }

    private void SaveAsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      try
      {
        EnregistrerSous();
      }
      catch (Exception)
      {
        
        throw;
      }
    }

    /// <summary>
    /// The title is refreshed only when the form returns true. Value throws if ShowFormDialog
    /// returns null.
    /// </summary>
    private void mnuProjet_Click(object sender, RoutedEventArgs e)
    {
      var frmProjet = new frmProjet();
      frmProjet.Owner = this;
      if (frmProjet.ShowFormDialog(ref _dm).Value)
      {
        UpdateTitle();
      }
    }

    /// <summary>
    /// Keeps the command disabled while no project is open. Any exception from the check also
    /// disables it.
    /// </summary>
    private void SaveCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      try
      {
        e.CanExecute = IsProjetOpened;
      }
      catch (Exception)
      {
        e.CanExecute = false;
      }
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        // The menu items must exist before ApplySecurity, which enables the recent menu from
        // HasItems.
        CreateOpenRecentlyMenu();
        ApplySecurity();        
      }
      catch (Exception)
      {
        
        throw;
      }
    }

    private void mnuNouveauPersonnage_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        var frmPersonnage = new frmPersonnage();
        frmPersonnage.Owner = this;
        frmPersonnage.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        // The form edits tables through the shared manager, so the element list is redisplayed
        // whatever the dialog result.
        frmPersonnage.ShowFormDialog(ref _dm);
        ctrElements.DisplayData();
      }
      catch (Exception)
      {
        
        throw;
      }
    }

    private void mnuGererPersonnages_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        var frmListePersonnages = new frmListePersonnages();
        frmListePersonnages.Owner = this;
        frmListePersonnages.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        // The same pattern applies to every element form below: a modal dialog on _dm, then a
        // refresh of the element list.
        frmListePersonnages.ShowFormDialog(ref _dm);
        ctrElements.DisplayData();
      }
      catch (Exception)
      {
        throw;
      }
    }

    private void mnuNouveauLieu_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        var frmLieu = new frmLieu();
        frmLieu.Owner = this;
        frmLieu.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        frmLieu.ShowFormDialog(ref _dm);
        ctrElements.DisplayData();
      }
      catch (Exception)
      {
        
        throw;
      }
    }

    private void mnuGererLieux_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        var frmListeLieux = new frmListeLieux();
        frmListeLieux.Owner = this;
        frmListeLieux.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        frmListeLieux.ShowFormDialog(ref _dm);
        ctrElements.DisplayData();
      }
      catch (Exception)
      {
        
        throw;
      }
    }

    private void mnuNouvelItem_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        var frm = new frmItem();
        frm.Owner = this;
        frm.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        frm.ShowFormDialog(ref _dm);
        ctrElements.DisplayData();
      }
      catch (Exception)
      {
        
        throw;
      }
    }

    private void mnuGererItems_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        var frm = new frmListeItems();
        frm.Owner = this;
        frm.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        frm.ShowFormDialog(ref _dm);
        ctrElements.DisplayData();
      }
      catch (Exception)
      {
        
        throw;
      }
    }

    private void mnuNouvelleRecherche_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        var frm = new frmRecherche();
        frm.Owner = this;
        frm.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        frm.ShowFormDialog(ref _dm);
        ctrElements.DisplayData();
      }
      catch (Exception)
      {
        
        throw;
      }
    }

    private void mnuGererRecherches_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        var frm = new frmListeRecherches();
        frm.Owner = this;
        frm.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        frm.ShowFormDialog(ref _dm);
        ctrElements.DisplayData();
      }
      catch (Exception)
      {
        
        throw;
      }
    }

    private void mnuNouveauFil_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        var frm = new frmFil();
        frm.Owner = this;
        frm.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        frm.ShowFormDialog(ref _dm);
        ctrElements.DisplayData();
      }
      catch (Exception)
      {
        
        throw;
      }
    }

    private void mnuGererFils_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        var frm = new frmListeFils();
        frm.Owner = this;
        frm.WindowStartupLocation = WindowStartupLocation.CenterScreen;

        frm.ShowFormDialog(ref _dm);
        ctrElements.DisplayData();
      }
      catch (Exception)
      {
        
        throw;
      }
    }

    /// <summary>
    /// Mirrors the chapter tree's current chapter and scene into the text control. A chapter can be
    /// selected with no scene, leaving Scene null. The control is hidden only when no chapter is
    /// selected.
    /// </summary>
    private void ctrlChapitres_SelectionChanged(object sender, RoutedEventArgs e)
    {
      ctrlTexte.Chapitre = ctrlChapitres.TreeViewItemChapitre;
      ctrlTexte.Scene = ctrlChapitres.TreeViewItemScene;
      if (ctrlTexte.Chapitre == null)
      {
        ctrlTexte.Visibility = Visibility.Hidden;
      }
      else
      {
        ctrlTexte.Visibility = Visibility.Visible;
      }
    }

    private void ctrElements_AssignElementClick(object sender, RoutedEventArgs e)
    {
      try
      {
        // The element control raises this event with AssignElementRoutedEventArgs. Any other args
        // type throws InvalidCastException here.
        AssignElement((AssignElementRoutedEventArgs)e);
      }
      catch (Exception)
      {
        
        throw;
      }
    }

    private void mnuOuvertRecemment_Click(object sender, RoutedEventArgs e)
    {
      // The header is the full path set in CreateOpenRecentlyMenu, so it is used directly as the
      // file name.
      this.OuvrirProjet(((System.Windows.Controls.MenuItem)sender).Header.ToString());
    }

    private void mnuAbout_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        var frmAbout = new frmAbout();
        frmAbout.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        frmAbout.ShowDialog();
      }
      catch (Exception)
      {
        
        throw;
      }
    }

    private void mnuOptions_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        var frmOptions = new frmOptions();
        frmOptions.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        frmOptions.ShowDialog();
        // Reapplies the font after the options dialog closes, whatever its result, so a changed
        // font setting shows at once.
        ctrlTexte.UpdateTextboxFont();
      }
      catch (Exception)
      {
        throw;
      }
    }

    #endregion
  }
}
