/*
 * A toggle button that opens its ContextMenu directly below itself when clicked. IsChecked is
 * bound to the menu's IsOpen, so the button shows as pressed exactly while the menu is open,
 * however the menu gets closed.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

namespace JalsaLia.UI.Core.Controls {
    public sealed class DropDownMenuButton : ToggleButton {

        public static readonly DependencyProperty DropDownContextMenuProperty =
            DependencyProperty.Register("DropDownContextMenu", typeof(ContextMenu),
            typeof(DropDownMenuButton), new UIPropertyMetadata(null));

        public DropDownMenuButton() {
            // The path starts at DropDownContextMenu, so the binding follows any menu assigned
            // later. With no menu set, the path resolves to nothing.
            Binding bindIsOpen = new Binding(
                "DropDownContextMenu.IsOpen") { Source = this };
            this.SetBinding(DropDownMenuButton.IsCheckedProperty, bindIsOpen);
        }

        public ContextMenu DropDownContextMenu {
            get { return this.GetValue(DropDownContextMenuProperty) as ContextMenu; }
            set { this.SetValue(DropDownContextMenuProperty, value); }
        }

        /// <summary>
        /// The base method is not called, so ToggleButton's own toggling is skipped. IsChecked
        /// changes only through the IsOpen binding.
        /// </summary>
        protected override void OnClick() {
            if (this.DropDownContextMenu == null) {
                return;
            }
            this.DropDownContextMenu.PlacementTarget = this;
            this.DropDownContextMenu.Placement = PlacementMode.Bottom;
            // Clicking again while the menu is open closes it.
            this.DropDownContextMenu.IsOpen = !this.DropDownContextMenu.IsOpen;
        }
    }

}
