/*
 * Lets the user choose fonts and sizes for chapter summaries, scene summaries and scene text, and
 * stores them in the application's user settings. On Loaded, the six combo boxes are filled first
 * and then set to the saved values, because a selection can only match an item already in the
 * list. OK copies each selection back into Settings, keeping the old value where a box is empty,
 * then saves and closes. Cancel closes without touching Settings.
 */
using Historia.Properties;

namespace Historia.Formulaires
{
    /// <summary>
    /// Interaction logic for frmOptions.xaml
    /// </summary>
    public partial class frmOptions
    {
        #region "Constructors"

            public frmOptions()
            {
                InitializeComponent();
            }

        #endregion

        #region "Functions"

            /// <summary>
            /// Loads the ComboBox with values
            /// </summary>
            protected void LoadData()
            {
                System.Collections.Generic.List<string> fontNames = new System.Collections.Generic.List<string>();
                // Sizes are doubles so the (double?) casts in btnOK_Click can unbox them. A stored
                // size not in this list, such as 13, leaves its box unselected.
                System.Collections.Generic.List<double> fontSizes = new System.Collections.Generic.List<double>
                    {8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72};

                // Lists installed font families through System.Drawing and keeps only those with a
                // Regular style, so a family offering only bold or italic faces never appears.
                foreach (System.Drawing.FontFamily family in System.Drawing.FontFamily.Families)
                {
                    if (family.IsStyleAvailable(System.Drawing.FontStyle.Regular))
                        fontNames.Add(family.Name);
                }

                // The same two lists back all three pairs of font and size boxes.
                cboChapterSummaryFont.ItemsSource = fontNames;
                cboChapterSummaryFontSize.ItemsSource = fontSizes;
                cboSceneSummaryFont.ItemsSource = fontNames;
                cboSceneSummaryFontSize.ItemsSource = fontSizes;
                cboSceneTextFont.ItemsSource = fontNames;
                cboSceneTextFontSize.ItemsSource = fontSizes;
            }

            /// <summary>
            /// Displays data
            /// </summary>
            protected void DisplayData()
            {
                // With no SelectedValuePath, each SelectedValue is matched against the items
                // themselves, so a saved font name that is not installed here leaves its box
                // empty.
                cboChapterSummaryFont.SelectedValue = Settings.Default.ChapterSummaryFont;
                cboChapterSummaryFontSize.SelectedValue = Settings.Default.ChapterSummaryFontSize;
                cboSceneSummaryFont.SelectedValue = Settings.Default.SceneSummaryFont;
                cboSceneSummaryFontSize.SelectedValue = Settings.Default.SceneSummaryFontSize;
                cboSceneTextFont.SelectedValue = Settings.Default.SceneTextFont;
                cboSceneTextFontSize.SelectedValue = Settings.Default.SceneTextFontSize;
            }

        #endregion

        #region "Event Handlers"

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                LoadData();
                // LoadData must run first, because DisplayData selects among the items it
                // supplies.
                DisplayData();  
            }
            catch (System.Exception)
            {
                throw;
            }

        }

        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // A box left with no selection keeps the saved value.
                Settings.Default.ChapterSummaryFont = cboChapterSummaryFont.SelectedValue?.ToString() ?? Settings.Default.ChapterSummaryFont;
                Settings.Default.ChapterSummaryFontSize = (double?)cboChapterSummaryFontSize.SelectedValue ?? Settings.Default.ChapterSummaryFontSize;
                Settings.Default.SceneSummaryFont = cboSceneSummaryFont.SelectedValue?.ToString() ?? Settings.Default.SceneSummaryFont;
                Settings.Default.SceneSummaryFontSize = (double?)cboSceneSummaryFontSize.SelectedValue ?? Settings.Default.SceneSummaryFontSize;
                Settings.Default.SceneTextFont = cboSceneTextFont.SelectedValue?.ToString() ?? Settings.Default.SceneTextFont;
                Settings.Default.SceneTextFontSize = (double?)cboSceneTextFontSize.SelectedValue ?? Settings.Default.SceneTextFontSize;
                // Save persists the changed user settings; until then the assignments above exist
                // only in memory.
                Settings.Default.Save();
                // DialogResult is never set here. If the window was opened with ShowDialog, the
                // caller gets false whether OK or Cancel closed it.
                Close();
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Nothing is written to Settings, so the values saved earlier stay as they were.
                Close();
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
