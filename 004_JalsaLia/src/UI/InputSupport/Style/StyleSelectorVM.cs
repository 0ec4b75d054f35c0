/*
 * Exposes the styles of a StyleSet as a list to choose from; SelectedItem raises a change
 * notification when the user picks one.
 */
using System.Collections.Generic;
using System.Windows;
using JalsaLia.UI.Core.Util;
using JalsaLia.Model.Style;

namespace JalsaLia.UI.InputSupport.Style
{
    public class StyleSelectorVM : VMBase
    {
        private StyleContent _selectedItem = null ;

        
        public StyleSelectorVM(StyleSet styleset)
        {
            // A null styleset leaves the list empty. The copy is made once, so later changes to
            // the StyleSet do not show here.
            if (styleset != null)
            {
                foreach (StyleContent item in styleset.Values)
                {
                    _list.Add(item);
                }
            }
        }
        
        /// <summary>
        /// The initializer runs before the constructor body even though it is declared later, so
        /// _list is never null when the loop fills it.
        /// </summary>
        private List<StyleContent> _list = new List<StyleContent>();
        public IList<StyleContent> List
        {
            get
            {
                return _list;
            }
        }

        public StyleContent SelectedItem
        {
            get
            {
                return _selectedItem;
            }

            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

    }
}
