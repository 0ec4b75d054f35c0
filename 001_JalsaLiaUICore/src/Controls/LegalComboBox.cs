/*
 * A ComboBox that, while its dropdown is open, narrows its items to those whose property named by
 * FilterName starts with the letters and digits typed so far. The filter is put on the default
 * collection view of ItemsSource through a FilterSet, which shows an item only when every
 * predicate attached to that view accepts it. Typed keys build filterValue, and a key is refused
 * when no listed item would still match. IsValueOK reads filterValue on each call, so
 * RefreshFilter must run after any change to it for the list to follow.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections;
using System.Reflection;

namespace JalsaLia.UI.Core.Controls
{
    /// <summary>
    /// Legal extension combobox
    /// </summary>
    public class LegalComboBox : ComboBox
    {
        /// <summary>
        /// Typed prefix, built only from digits and upper-case letters, so it can be compared with
        /// upper-cased property text.
        /// </summary>
        private string filterValue = "";
        private string filterName = "";

        /// <summary>
        /// Default ctr.
        /// </summary>
        public LegalComboBox()
        {
            this.GotFocus += new RoutedEventHandler(GotFocusHandler);
        }

        /// <summary>
        /// Filter name
        /// </summary>
        public string FilterName
        {
            get
            {
                return filterName;
            }
            set
            {
                filterName = value;
            }
        }


        private void GotFocusHandler(object sender, RoutedEventArgs e)
        {
            // The below code controls how the combobox intereacts with Korean Input when
            // IME state is enabled.
            if (this.IsEditable)
            {
                TextBox textbox = (UIUtil.getChildDependencyObject<TextBox>(this));
                if (textbox != null)
                    InputMethod.SetPreferredImeState(textbox, InputMethod.GetPreferredImeState(this));
            }
        }

        /// <summary>
        /// Do items filter
        /// </summary>
        /// <param name="oldValue">oldValue</param>
        /// <param name="newValue">newValue</param>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (newValue != null)
            {
                // The default view is shared by every control bound to the same collection, so
                // this filter also affects them. An item shows only while every attached filter
                // accepts it.
                var dView = System.Windows.Data.CollectionViewSource.GetDefaultView(newValue);
                // Reuses a FilterSet already on this view; otherwise wraps any existing plain
                // filter, possibly null, so it keeps working alongside this one.
                FilterSet set = dView.Filter?.Target as FilterSet ?? new FilterSet { Filters = dView.Filter };
                set.Filters += IsValueOK;
                dView.Filter = set.Accept;
            }

            if (oldValue != null)
            {
                var dView = System.Windows.Data.CollectionViewSource.GetDefaultView(oldValue);
                // Only a FilterSet is detached from; a plain filter set by other code is left as
                // it is.
                FilterSet set = dView.Filter?.Target as FilterSet;
                if (set != null)
                {
                    set.Filters -= IsValueOK;
                    dView.Filter = set.Accept;
                }
            }

            // Runs after the filter is moved, so the base sees the new source already filtered.
            base.OnItemsSourceChanged(oldValue, newValue);

        }

        /// <summary>
        /// Process key down
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (this.IsDropDownOpen)// Meaning we are searching on items
            {

                if (!string.IsNullOrEmpty(this.FilterName))
                {
                    if (e.Key >= Key.D0 && e.Key <= Key.Z)
                    {
                        // Kept so a key that would leave no match can be undone.
                        string lastFilterValue = this.filterValue;
                        // Digit keys are named D0 to D9, so only their digit is added.
                        this.filterValue += e.Key <= Key.D9 ? (e.Key - Key.D0).ToString() : e.Key.ToString().ToUpper();
                        //search now
                        bool found = false;
                        // Items reflects the filtered view, so only items still shown are tested
                        // against the longer prefix.
                        foreach (object item in this.Items)
                        {
                            if (IsValueOK(item))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            this.filterValue = lastFilterValue;
                            // Example: prefix "AB" plus key C gives "ABC"; if no item starts with
                            // "ABC", the prefix returns to "AB" and the key is not passed to the
                            // base handler.
                            return;
                        }

                        this.RefreshFilter();
                    }
                    else if (e.Key == Key.Back)
                    {
                        if (this.filterValue.Length > 0)
                        {
                            // Example: "ABC" becomes "AB", which widens the list again.
                            this.filterValue = this.filterValue.Substring(0, this.filterValue.Length - 1);
                            this.RefreshFilter();
                            e.Handled = true;
                        }
                    }
                    else if (e.Key == Key.Delete)
                    {
                        if (this.filterValue.Length > 0)
                        {
                            this.filterValue = "";//just clear everything 
                            this.RefreshFilter();
                            e.Handled = true;
                        }
                    }
                    else if (e.Key == Key.Down)
                    {
                        if (this.IsFocused && this.IsDropDownOpen)
                        {
                            // Down is swapped for a Home key press sent through the input manager,
                            // and the original Down is marked handled so the base never sees it.
                            KeyEventArgs ke = new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, Key.Home);
                            ke.RoutedEvent = Keyboard.KeyDownEvent;
                            InputManager.Current.ProcessInput(ke);
                            e.Handled = true;
                        }
                    }
                }
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// The filters of every combobox sharing one view; a multicast predicate would return
        /// only the last one's result.
        /// </summary>
        private class FilterSet
        {
            public Predicate<object> Filters;

            public bool Accept(object value)
            {
                // With no predicates left, every item is shown.
                if (Filters == null) return true;
                // Each predicate is called on its own so that every result counts, not only the
                // last.
                foreach (Predicate<object> filter in Filters.GetInvocationList())
                {
                    if (!filter(value)) return false;
                }
                return true;
            }
        }

        private void RefreshFilter()
        {
            CollectionViewSource.GetDefaultView(this.ItemsSource).Refresh();
            // Keeps the dropdown open, since typing depends on IsDropDownOpen.
            this.IsDropDownOpen = true;
        }
        /// <summary>
        /// Check if item match filter
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsValueOK(object value)
        {
            // With no property name, every item passes.
            if (string.IsNullOrEmpty(filterName)) return true;
            // Reads the named property from the item by reflection, so items of different types
            // can be filtered as long as each has it.
            Object propertyValue = value.GetType().InvokeMember(filterName, BindingFlags.GetProperty, null, value, new object[] { });

            if (propertyValue == null)
            {
                // An item whose property is null passes only while nothing has been typed.
                if (string.IsNullOrEmpty(this.filterValue))
                    return true;
                else
                    return false;
            }
            else
            {
                int length = this.filterValue.Length;
                // Guards Substring: a prefix "ABCD" against a value "ab" would otherwise throw.
                if (length > propertyValue.ToString().Length)
                {
                    return false;
                }
                // Example: value "abc" becomes "ABC", whose first two characters "AB" match the
                // prefix "AB".
                return (propertyValue.ToString().ToUpper().Substring(0, length) == this.filterValue);
            }
        }
    }
}
