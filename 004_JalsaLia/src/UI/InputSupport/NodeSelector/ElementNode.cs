/*
 * Wraps an XML tree as view-model nodes for a tree selector. ElementNodeBase reads display hints
 * from attributes on its node: xExpand for initial expansion, xBackColor for background,
 * xRowHeight for visibility, and xName and xDomain for labels. It builds Children lazily, making
 * an ElementContainer, ElementItem or ElementList for each child element whose name matches. The
 * subclasses differ only in how Value is produced: containers and items ask
 * StyleUtility.EvalNodeStyle for text, and lists return an empty string. Attribute reads swallow
 * exceptions and fall back to defaults instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using JalsaLia.UI.Core.Util;
using TalbeRel;

namespace JalsaLia.UI.InputSupport.NodeSelector
{
    public class ElementNodeBase : VMBase
    {
        /// <summary>
        /// Cache for Children; null means not built yet, and once built it is never rebuilt, so
        /// later edits to the XML children are not reflected.
        /// </summary>
        protected List<ElementNodeBase> _list = null;
        protected XmlNode _node = null;
        /// <summary>
        /// Defaults to expanded; only xExpand="0" on the node turns this off.
        /// </summary>
        protected bool _isExpanded = true;
        /// <summary>
        /// Stays White unless xBackColor picks another brush in the constructor.
        /// </summary>
        protected Brush _background = Brushes.White;
        /// <summary>
        /// Leaves _node null, so Name and Domain return null, Value returns empty,
        /// ElementVisibility is Collapsed and Children is an empty list.
        /// </summary>
        public ElementNodeBase()
        { 
        }

        public ElementNodeBase(XmlNode node)
        {
            _node = node;

            if (node != null)
            { 
                // 12-08-16 通電感知対応例 start
                // 通電感知対応例（ドメイン属性により初期で展開）
                try
                {
                    // Attributes is null for nodes that are not elements, so indexing it throws;
                    // the empty catch then keeps the expanded default.
                    XmlAttribute att = _node.Attributes["xExpand"];
                    if (att != null)
                    {
                        // Exact string match: "0" collapses, while "false", " 0" or a missing
                        // attribute leave the node expanded.
                        if (att.Value == "0")
                        {
                            _isExpanded = false;
                        }
                    }
                }
                catch 
                {
                } 
                // 12-08-16 通電感知対応例 end
                // 背景色
                try
                {
                    XmlAttribute att = _node.Attributes["xBackColor"];
                    if (att != null)
                    {
                        // Compared in lower case, so "Gray" and "GRAY" also give LightGray; any
                        // other colour name keeps White.
                        switch(att.Value.ToLower())
                        {
                            case "gray":
                            _background = Brushes.LightGray;
                            break;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        // 12-08-21 対応例 start
        /// <summary>
        /// UI表示。xml 属性　xRowHeight="0" で非表示
        /// </summary>
        public Visibility ElementVisibility
        {
            get
            {
                // A node with no XML behind it is hidden.
                if (this._node == null)
                {
                    return Visibility.Collapsed;
                }
                try
                {
                    XmlAttribute att = _node.Attributes["xRowHeight"];
                    if (att != null)
                    {
                        // For example, xRowHeight="0" hides the node, while xRowHeight="20" or no
                        // attribute leaves it visible; if the lookup or conversion throws, control
                        // falls through to Visible.
                        if (CastUtility.ToInt(att.Value) == 0)
                        {
                            return Visibility.Collapsed;
                        }
                    }
                }
                catch 
                {
                }
                return Visibility.Visible;
            }
        }
        // 12-08-21 対応例 end
        
        public bool IsExpanded
        {
            get
            {
            return _isExpanded;
            }
            set
            {
                // The setter raises the change notification; the constructor writes the field
                // directly, before any binding can exist.
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public Brush Background
        {
            get
            {
                return _background;
            }
        }

        public string Name
        {
            get
            {
                if (_node == null)
                {
                    return null;
                }
                try
                {
                    // Returns the xName text, or null when there is no node, no attribute, or the
                    // lookup throws.
                    XmlAttribute att = _node.Attributes["xName"];
                    if (att != null)
                    {
                        return att.Value;
                    }
                }
                catch
                {
                }
                return null;
            }
        }
        public string Domain
        {
            get
            {
                if (_node == null)
                {
                    return null;
                }
                try
                {
                    // Same fallbacks as Name, for the xDomain attribute.
                    XmlAttribute att = _node.Attributes["xDomain"];
                    if (att != null)
                    {
                        return att.Value;
                    }
                }
                catch
                {
                }
                return null;
            }
        }
        /// <summary>
        /// The base version gives an empty string in every case; subclasses override it.
        /// </summary>
        public virtual string Value
        {
            get
            {
                if (_node == null)
                {
                    return string.Empty;
                }
                string val = string.Empty;
                return val;
            }
        }
        public XmlNode Node
        {
            get
            {
                return _node;
            }
        }
        public IList<ElementNodeBase> Children
        {
            get
            {
                // The scan runs on the first access only; later reads return the same list.
                if (_list == null)
                {
                    _list = new List<ElementNodeBase>();
                    if (_node != null)
                    {
                        // ChildNodes also holds text and comment nodes; their names, such as
                        // "#text", match no case and are dropped.
                        foreach (XmlNode child in _node.ChildNodes)
                        {
                            ElementNodeBase item = null;
                            // Matching uses the lower-cased element name, so "Container", "ITEM"
                            // and "List" are recognised, and "任意整理" is treated the same as
                            // "container".
                            switch (child.Name.ToLower())
                            {
                                case "container":
                                case "任意整理":
                                    item = new ElementContainer(child);
                                    break;
                                case "item":
                                    item = new ElementItem(child);
                                    break;
                                case "list":
                                    item = new ElementList(child);
                                    break;
                            }
                            //  12-08-21 対応例 start
                            if (item != null && item.ElementVisibility == Visibility.Visible)
                            {
                                _list.Add(item);
                            }
                            //  12-08-21 対応例 end
                        }
                    }
                }
                return _list;
            }
        }

        
    }

    public class ElementContainer : ElementNodeBase
    {
        public ElementContainer(XmlNode nd) :
            base(nd)
        {
        }

        public override string Value
        {
            get 
            {
                string val = string.Empty;
                // Passes "一覧表示" and returns whatever EvalNodeStyle writes into val, or an empty
                // string if it leaves val unchanged.
                Model.Style.StyleUtility.EvalNodeStyle(_node,"一覧表示",ref val);
                return val;
            }
        }
    }

    public class ElementItem : ElementNodeBase
    {
        public ElementItem(XmlNode nd) :
            base(nd)
        {
        }

        public override string Value
        {
            get
            {
                string val = string.Empty;
                // Same as ElementContainer but passes an empty string as the second argument.
                Model.Style.StyleUtility.EvalNodeStyle(_node, "", ref val);
                return val;
            }
        }
    }

    public class ElementList : ElementNodeBase
    {
        public ElementList(XmlNode nd) :
            base(nd)
        {
        }
        public override string Value
        {
            get
            {
                // List nodes show no value text of their own; their content appears only through
                // Children.
                return string.Empty;
            }
        }
    }
}
