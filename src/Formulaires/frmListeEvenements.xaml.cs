/*
 * Window whose behaviour comes entirely from its XAML layout; this code only loads it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Historia.Formulaires
{
    public partial class frmListeEvenements : Window
    {
        public frmListeEvenements()
        {
            InitializeComponent();
        }
    }
}
