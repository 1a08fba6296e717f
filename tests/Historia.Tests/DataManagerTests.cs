/*
 * Exercises DataManager on real project archives in a temporary folder: creating a project, saving
 * and reopening it, copying and removing pictures inside the archive, and the schema's cascade
 * deletes. Two static helpers add chapters, scenes, characters and their links, and Entrees lists
 * the archive's entries in sorted order so each test can compare them as one array. xUnit builds a
 * fresh instance for each test, so each gets its own folder, which Dispose deletes.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Historia;
using Ionic.Zip;
using Xunit;

namespace Historia.Tests
{
    /// <summary>
    /// DataManager and the data schema, used the way MainWindow, ctrChapitres and the element
    /// windows use them, on project files in a temporary folder.
    /// </summary>
    public class DataManagerTests : IDisposable
    {
        /// <summary>
        /// A new Guid in the name keeps the folders of tests running side by side apart.
        /// </summary>
        private readonly string _dossier = Path.Combine(Path.GetTempPath(), "historia-" + Guid.NewGuid().ToString("N"));
        private readonly string _fichier;

        public DataManagerTests()
        {
            Directory.CreateDirectory(_dossier);
            _fichier = Path.Combine(_dossier, "Roman.hst");
        }

        public void Dispose()
        {
            // Deletes recursively, so the archives and the picture the tests write go with it.
            Directory.Delete(_dossier, true);
        }

        private DataManager NouveauProjet()
        {
            var dm = new DataManager(_fichier);
            dm.CreerNouveauFichier();
            return dm;
        }

        private string[] Entrees(string fichier = null)
        {
            using (ZipFile zip = ZipFile.Read(fichier ?? _fichier))
            {
                // Sorting makes the comparison independent of the order of entries in the archive.
                return zip.EntryFileNames.OrderBy(n => n).ToArray();
            }
        }

        // As ctrChapitres.NouveauChapitre and NouvelleScene build them.
        private static DataRow AjouterChapitreEtScene(DataSet db, out DataRow scene)
        {
            DataRow chapitre = db.Tables[DataManager.CHAPITRES].NewRow();
            chapitre.SetField<string>("nom", "Chapitre 1");
            chapitre.SetField<short>("ordre", 0);
            db.Tables[DataManager.CHAPITRES].Rows.Add(chapitre);

            scene = db.Tables[DataManager.SCENES].NewRow();
            // The scene takes the chapter's generated id, which links it through
            // FK_Chapitres_Scenes; the chapter is added first so its parent row is in the table
            // when the scene joins.
            scene.SetField<int>("id_chapitre", chapitre.Field<int>("id_chapitre"));
            scene.SetField<short>("statut", 0);
            scene.SetField<string>("nom", "Scène 1");
            scene.SetField<short>("ordre", 0);
            db.Tables[DataManager.SCENES].Rows.Add(scene);
            return chapitre;
        }

        // As frmPersonnage's OK and MainWindow.AssignElement add them.
        private static DataRow AjouterPersonnageDansScene(DataSet db, DataRow scene)
        {
            DataRow personnage = db.Tables[DataManager.PERSONNAGES].NewRow();
            personnage.SetField<short>("ordre", 1);
            personnage.SetField<string>("nom", "Anne");
            personnage.SetField<string>("abreviation", "AN");
            db.Tables[DataManager.PERSONNAGES].Rows.Add(personnage);
            // Committing the characters table before adding the link mirrors the dialog's OK,
            // which commits before the link is made.
            db.Tables[DataManager.PERSONNAGES].AcceptChanges();

            DataRow lien = db.Tables[DataManager.PERSONNAGES_SCENES].NewRow();
            lien.SetField<int>("id_personnage", personnage.Field<int>("id_personnage"));
            lien.SetField<int>("id_scene", scene.Field<int>("id_scene"));
            db.Tables[DataManager.PERSONNAGES_SCENES].Rows.Add(lien);
            return personnage;
        }

        [Fact]
        public void NouveauProjet_EcritUneArchiveQuiSeRouvreAvecToutesLesTables()
        {
            NouveauProjet();

            // A new project archive holds only data.xml; pictures appear under images/ once copied
            // in.
            Assert.Equal(new[] { "data.xml" }, Entrees());
            var dm = new DataManager(_fichier);
            dm.OuvrirFichier(_fichier);
            foreach (string table in new[] { DataManager.DBINFO, DataManager.PROJET, DataManager.CHAPITRES, DataManager.SCENES,
                DataManager.PERSONNAGES, DataManager.PERSONNAGES_SCENES, DataManager.LIEUX, DataManager.LIEUX_SCENES,
                DataManager.ITEMS, DataManager.ITEMS_SCENES, DataManager.FILS, DataManager.FILS_SCENES, DataManager.RECHERCHES })
            {
                Assert.NotNull(dm.DB.Tables[table]);
            }
            DataRow projet = Assert.Single(dm.DB.Tables[DataManager.PROJET].AsEnumerable());
            Assert.Equal(1, projet.Field<int>("id_projet"));
            // The title comes from the file name without extension: "Roman.hst" gives "Roman".
            Assert.Equal("Roman", projet.Field<string>("titre"));
        }

        [Fact]
        public void Enregistrer_PuisOuvrir_RendLesLignesEtLeursRelations()
        {
            DataManager dm = NouveauProjet();
            AjouterChapitreEtScene(dm.DB, out DataRow scene);
            AjouterPersonnageDansScene(dm.DB, scene);
            dm.Enregistrer(_fichier);

            var rouvert = new DataManager(_fichier);
            rouvert.OuvrirFichier(_fichier);
            DataRow sceneLue = Assert.Single(rouvert.DB.Tables[DataManager.SCENES].AsEnumerable());
            Assert.Equal("Chapitre 1", sceneLue.GetParentRow("FK_Chapitres_Scenes").Field<string>("nom"));
            DataRow lien = Assert.Single(sceneLue.GetChildRows("FK_Scenes_Personnages_Scenes"));
            Assert.Equal("AN", lien.GetParentRow("FK_Personnages_Personnages_Scenes").Field<string>("abreviation"));

            DataRow autre = AjouterChapitreEtScene(rouvert.DB, out DataRow autreScene);
            // Ids generated after reopening are larger than the loaded ones, so the auto-increment
            // continues past the saved rows instead of colliding with them.
            Assert.True(autre.Field<int>("id_chapitre") > sceneLue.Field<int>("id_chapitre"));
            Assert.True(autreScene.Field<int>("id_scene") > sceneLue.Field<int>("id_scene"));
            // The schema gives visible a default of true for new rows.
            Assert.True(autreScene.Field<bool>("visible"));
        }

        [Fact]
        public void Images_CopierRemplaceEnregistrerGardeEtRemoveFileRetire()
        {
            DataManager dm = NouveauProjet();
            string image = Path.Combine(_dossier, "quai.png");
            File.WriteAllBytes(image, new byte[] { 1, 2, 3 });

            Assert.True(dm.CopierFichier(image, null, "lieu_Port.png"));
            // Passing the old name "lieu_Port.png" replaces that picture, so only
            // images/lieu_Quai.png remains in the archive.
            Assert.True(dm.CopierFichier(image, "lieu_Port.png", "lieu_Quai.png"));
            Assert.Equal(new[] { "data.xml", "images/lieu_Quai.png" }, Entrees());

            dm.Enregistrer(_fichier);
            Assert.Equal(new[] { "data.xml", "images/lieu_Quai.png" }, Entrees());

            // Enregistrer sous, as MainWindow.EnregistrerSous: the copy keeps the pictures.
            string copie = Path.Combine(_dossier, "Copie.hst");
            // Saving under another name switches NomFichier to the copy and carries the pictures
            // into it.
            dm.Enregistrer(copie);
            Assert.Equal(copie, dm.NomFichier);
            Assert.Equal(new[] { "data.xml", "images/lieu_Quai.png" }, Entrees(copie));

            // With an empty source or an empty name both calls return true yet leave the archive's
            // entries unchanged.
            Assert.True(dm.CopierFichier("", "lieu_Quai.png", "autre.png"));
            Assert.True(dm.RemoveFile(""));
            Assert.Equal(new[] { "data.xml", "images/lieu_Quai.png" }, Entrees(copie));

            Assert.True(dm.RemoveFile("lieu_Quai.png"));
            Assert.Equal(new[] { "data.xml" }, Entrees(copie));
        }

        [Fact]
        public void Suppressions_EmportentLesLignesEnfants()
        {
            DataManager dm = NouveauProjet();
            DataRow chapitre = AjouterChapitreEtScene(dm.DB, out DataRow scene);
            AjouterPersonnageDansScene(dm.DB, scene);
            DataRow autreChapitre = AjouterChapitreEtScene(dm.DB, out DataRow autreScene);
            DataRow personnage = AjouterPersonnageDansScene(dm.DB, autreScene);
            dm.DB.AcceptChanges();

            Assert.True(chapitre.Field<bool>("visible"));
            Assert.True(scene.Field<bool>("visible"));

            chapitre.Delete();
            // Select() returns only current rows; deleting the first chapter took its scene and
            // that scene's character link, leaving one of each.
            Assert.Single(dm.DB.Tables[DataManager.SCENES].Select());
            Assert.Single(dm.DB.Tables[DataManager.PERSONNAGES_SCENES].Select());

            personnage.Delete();
            // Deleting the second character removes its link to the remaining scene while the
            // scene itself stays.
            Assert.Empty(dm.DB.Tables[DataManager.PERSONNAGES_SCENES].Select());
            Assert.Single(dm.DB.Tables[DataManager.SCENES].Select());
        }
    }
}
