/*
 * A checkbox showing a name, with a delete button docked to its right. The IsSelected setter keeps
 * the field and the checkbox in step and raises OnSelect once per real change, whether the user
 * clicked or code set it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ExcelAddIn1.Controls
{
    /// <summary>
    /// A checkable name in a list, with a delete button that can be hidden. Checking or
    /// unchecking it, by the user or through IsSelected, raises OnSelect.
    /// </summary>
    public class GoDBItem : UserControl
    {
        private readonly CheckBox check = new CheckBox();
        private readonly Button delete = new Button() { Content = "X" };
        private bool isSelected;

        public event Action<GoDBItem> OnSelect;

        public GoDBItem()
        {
            check.Checked += (s, e) => IsSelected = true;
            check.Unchecked += (s, e) => IsSelected = false;
            DockPanel panel = new DockPanel();
            // The delete button is added first and docked right, so the checkbox, added last,
            // fills the rest of the panel.
            DockPanel.SetDock(delete, Dock.Right);
            panel.Children.Add(delete);
            panel.Children.Add(check);
            Content = panel;
        }

        public string GoName
        {
            get { return check.Content as string; }
            set { check.Content = value; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // This ends the loop: setting check.IsChecked raises Checked or Unchecked, which
                // call this setter again with the same value and return here.
                if (isSelected == value)
                {
                    return;
                }
                isSelected = value;
                check.IsChecked = value;
                OnSelect?.Invoke(this);
            }
        }

        public Visibility HideDelete
        {
            get { return delete.Visibility; }
            set { delete.Visibility = value; }
        }
    }
}
