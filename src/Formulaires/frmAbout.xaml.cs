/*
 * Dialog showing the application's version, taken from the running assembly, with a button that
 * closes it.
 */
using System;
using System.Reflection;
using System.Windows;

namespace Historia.Formulaires
{
    /// <summary>
    /// Interaction logic for frmAbout.xaml
    /// </summary>
    public partial class frmAbout : Window
    {
        public frmAbout()
        {
            InitializeComponent();
            txtVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        private void btnFermer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
