/*
 * Keeps a project as a zip archive whose "data.xml" entry holds the DataSet written with its
 * schema, next to picture entries under "images\". CreerNouveauFichier builds the first rows and
 * saves, OuvrirFichier loads the DataSet back, and Enregistrer writes it out; each of them sets
 * _nomFichier, which the picture methods then open as the archive. Forms edit the tables of _db in
 * memory through DB, and these edits reach the archive only when Enregistrer runs, while
 * CopierFichier and RemoveFile rewrite the archive at once.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Ionic.Zip;

namespace Historia
{
    public class DataManager
    {
        /// <summary>
        /// Table names used to index DB.Tables; after OuvrirFichier the tables come from the schema
        /// stored in data.xml, so these names must match it.
        /// </summary>
        public const string DBINFO = "DBInfo";
        public const string PROJET = "Projet";
        public const string PERSONNAGES = "Personnages";
        public const string PERSONNAGES_SCENES = "Personnages_Scenes";
        public const string LIEUX = "Lieux";
        public const string LIEUX_SCENES = "Lieux_Scenes";
        public const string ITEMS = "Items";
        public const string ITEMS_SCENES = "Items_Scenes";
        public const string RECHERCHES = "Recherches";
        public const string FILS = "Fils";
        public const string FILS_SCENES = "Fils_Scenes";
        public const string CHAPITRES = "Chapitres";
        public const string SCENES = "Scenes";
        public const string REPERTOIRE_IMAGE = "Images";

        protected string _nomFichier;
        /// <summary>
        /// Null until CreerNouveauFichier runs, or OuvrirFichier finds an existing file;
        /// Enregistrer and DB rely on it being set.
        /// </summary>
        protected DataSet _db;

        /// <summary>
        /// Only stores the archive path; no file is read or created until another method runs.
        /// </summary>
        public DataManager(string nomFichier)
        {
            _nomFichier = nomFichier;
        }

        public string NomFichier { get { return _nomFichier; } }
        public DataSet DB { get { return _db; } }

        public void CreerNouveauFichier()
        {
            _db = new Data.HistoriaDataSet();
            DataRow row = _db.Tables[DBINFO].NewRow();
            row["version"] = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Revision;
            _db.Tables[DBINFO].Rows.Add(row);
            // AcceptChanges marks the row as unchanged, so a later RejectChanges on this table
            // keeps it.
            _db.Tables[DBINFO].AcceptChanges();

            DataRow newRow = _db.Tables[PROJET].NewRow();
            // The title is the file name without folder or extension: "C:\docs\Roman.hist" gives
            // "Roman".
            newRow["titre"] = Path.GetFileNameWithoutExtension(_nomFichier);
            newRow["date_debut"] = DateTime.Now.Date;
            _db.Tables[PROJET].Rows.Add(newRow);
            _db.Tables[PROJET].AcceptChanges();

            // A file already there has been confirmed for replacement, so none of its entries are
            // kept.
            File.Delete(_nomFichier);
            // The file was just deleted, so Enregistrer takes its branch that builds a fresh
            // archive.
            this.Enregistrer(_nomFichier);
        }

        /// <summary>
        /// Writes the whole DataSet with its schema into "data.xml", leaving other entries such as
        /// images untouched when the archive already exists. Under another name, the current archive
        /// is first copied there, so that its images follow.
        /// </summary>
        public bool Enregistrer(string nomFichier)
        {
            if (nomFichier != _nomFichier && File.Exists(_nomFichier))
            {
                // The last argument allows overwriting, so a file already at the new path is
                // replaced by the current archive.
                File.Copy(_nomFichier, nomFichier, true);
            }
            _nomFichier = nomFichier;
            // Pending edits become committed values in memory as well, so a later RejectChanges
            // cannot undo anything saved here.
            _db.AcceptChanges();

            if (!File.Exists(nomFichier))
            {
                // Create zip file
                using (ZipFile zip = new ZipFile())
                {
                    using (MemoryStream dataStream = new MemoryStream())
                    {
                        _db.WriteXml(dataStream, XmlWriteMode.WriteSchema);
                        dataStream.Flush();
                        // The stream is rewound so the entry is read from its first byte rather
                        // than from the end left by WriteXml.
                        dataStream.Position = 0;
                        zip.UpdateEntry("data.xml", dataStream);

                        // Save is called while the stream is still open, because DotNetZip reads
                        // the stream content when it saves.
                        zip.Save(nomFichier);
                        dataStream.Close();
                    }
                }
            }
            else
            {
                // Reading the archive loads its existing entries, so UpdateEntry replaces only
                // data.xml and the images stay.
                using (ZipFile zip = ZipFile.Read(nomFichier))
                {
                    using (MemoryStream dataStream = new MemoryStream())
                    {
                        _db.WriteXml(dataStream, XmlWriteMode.WriteSchema);
                        dataStream.Flush();
                        dataStream.Position = 0;
                        zip.UpdateEntry("data.xml", dataStream);

                        zip.Save(nomFichier);
                        dataStream.Close();
                    }
                }
            }

            // Every path that reaches this line returns true; failures surface as exceptions
            // instead.
            return true;
        }

        /// <summary>
        /// _nomFichier changes even when the file is missing; _db then keeps its previous DataSet,
        /// or stays null.
        /// </summary>
        public void OuvrirFichier(string nomFichier)
        {
            _nomFichier = nomFichier;
            if (File.Exists(_nomFichier))
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    using (ZipFile zip = ZipFile.Read(_nomFichier))
                    {
                        ZipEntry e = zip["data.xml"];
                        e.Extract(stream);
                    }
                    stream.Position = 0;
                    // A plain DataSet is used; its tables and columns come from the schema that
                    // Enregistrer wrote inline.
                    _db = new DataSet();
                    _db.ReadXml(stream);
                    stream.Close();
                    // Loaded rows count as unchanged, so a form's RejectChanges returns to the
                    // values read from the file.
                    _db.AcceptChanges();
                }
            }
        }
        #region Méthodes des fichiers
        /// <summary>
        /// Removes images\ancienFichier when present, adds the file at path nomFichier as
        /// images\newFileName, and saves the archive at once. For example ("C:\p\a.jpg",
        /// "lieu_Port.png", "lieu_Port.jpg") drops images\lieu_Port.png and stores a.jpg as
        /// images\lieu_Port.jpg. An empty nomFichier returns true with nothing changed; any
        /// exception gives false.
        /// </summary>
        public bool CopierFichier(string nomFichier, string ancienFichier, string newFileName)
        {
            try
            {
                if (nomFichier != null && nomFichier.Length > 0)
                {
                    using (ZipFile zip = ZipFile.Read(_nomFichier))
                    {
                        // removing old file
                        if (!string.IsNullOrEmpty(ancienFichier))
                        {
                            ZipEntry f = zip["images\\" + ancienFichier];
                            if (f != null)
                            {
                                zip.RemoveEntry("images\\" + ancienFichier);
                            }
                        }
                        // we don't inherit paths from the file system
                        if (!string.IsNullOrEmpty(newFileName))
                        {
                            ZipEntry entry = zip.AddFile(nomFichier, "images");
                            // The entry is renamed so its name follows newFileName instead of the
                            // source file's name.
                            entry.FileName = "images\\" + newFileName;

                        }
                        zip.Save(_nomFichier);
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes images\fileName and saves the archive; a null or empty name returns true without
        /// opening it, and a name with no entry still saves. Any exception gives false.
        /// </summary>
        public bool RemoveFile(string fileName)
        {
            try
            {
                if (fileName != null && fileName.Length > 0)
                {
                    using (ZipFile zip = ZipFile.Read(_nomFichier))
                    {
                        // removing old file
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            ZipEntry f = zip["images\\" + fileName];
                            if (f != null)
                            {
                                zip.RemoveEntry("images\\" + fileName);
                            }
                        }
                        zip.Save(_nomFichier);
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Extracts images\fileName into memory and decodes it 200 pixels wide, the height
        /// following the aspect ratio. A name with no entry leaves e null, and Extract then throws.
        /// </summary>
        public BitmapImage GetImage(string fileName)
        {
            MemoryStream stream = new MemoryStream();
            using (ZipFile zip = ZipFile.Read(_nomFichier))
            {
                ZipEntry e = zip["images\\" + fileName];
                e.Extract(stream);
                BitmapImage image = new BitmapImage();
                stream.Position = 0;
                image.BeginInit();
                image.StreamSource = stream;
                image.DecodePixelWidth = 200;
                image.EndInit();
                // Freezing makes the image read-only, so it can be shared across threads.
                image.Freeze();

                return image;
            }
        }
        #endregion
    }
}
