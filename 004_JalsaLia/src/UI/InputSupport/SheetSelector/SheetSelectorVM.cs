/*
 * Turns a map from file name to IKVBag into a list of SheetContext entries that a dialog can bind
 * to and select from. SheetContext reads its display text from the bag by key, and its Title
 * setter writes back into the bag.
 */
using System.Collections.Generic;
using JalsaLia.UI.Core.Util;
using TalbeRel;

namespace JalsaLia.UI.InputSupport.SheetSelector
{
    public class SheetSelectorVM : VMBase
    {
        private SheetContext   _selectedItem   = null;
        private List<SheetContext> _list = new List<SheetContext>();
        
        /// <summary>
        /// Entries are added in the dictionary's enumeration order, and each key is stored as the
        /// entry's FileName.
        /// </summary>
        public SheetSelectorVM( System.Collections.Generic.IDictionary<string, IKVBag> kvbSet )
        {
            SheetContext sc;

            foreach( var entry in kvbSet )
            {
                sc = new SheetContext( entry.Value );
                sc.FileName = entry.Key;
                _list.Add( sc );
            }
        }

        public System.Collections.Generic.IList<SheetContext> List
        {
            get { return _list; }
        }

        public SheetContext SelectedItem
        {
            get { return _selectedItem; }
            set 
            {
                _selectedItem = value;
                OnPropertyChanged( "SelectedItem" );
            }
        }
    }

    public class SheetContext
    {
        private IKVBag _kvb;

        public SheetContext( IKVBag kvb )
        {
            _kvb = kvb; 
        }

        public string FileName
        {
            get; set;
        }

        public string Title
        {
            get { return _kvb["title"]; }
            set { _kvb.SetValue( "title", value ); }
        }

        public string Summary
        {
            get
            {
                string sum = string.Empty;

                sum += _kvb["事件番号"];
                sum += "\u3000";
                sum += _kvb["事件詳細区分"];
                sum += "\n";
                sum += "\u3000\u3000";
                sum += _kvb["事件名"];

                return sum;
            }
        }
    }
}
