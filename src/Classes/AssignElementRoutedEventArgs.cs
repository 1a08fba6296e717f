using System.Windows;
using System.Windows.Controls;

namespace Historia.Classes
{
    /// <summary>
    /// Arguments of ctrElements.AssignElementClick: the kind of element and its tree node, whose
    /// Tag holds the DataRow to link to the selected scene.
    /// </summary>
    public class AssignElementRoutedEventArgs : RoutedEventArgs
    {
        public enum AssignElementTypeEnum { Personnage, Lieu, Item, Fil }

        public AssignElementRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        public AssignElementTypeEnum ElementType { get; set; }
        public TreeViewItem Element { get; set; }
    }
}
