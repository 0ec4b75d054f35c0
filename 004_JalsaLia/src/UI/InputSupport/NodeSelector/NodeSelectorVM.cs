/*
 * View model for the node picker, holding two trees built from the data source's main node and
 * reference node. Each tree is either a whole document or only the XML nodes that
 * HensuuUtility.EnumNode matches for a variable. ValueString is produced by
 * StyleUtility.EvalNodeStyle, which applies the current style to nodes. It is computed once during
 * setup and recomputed whenever SelectedNode or Style changes. The commands reuse
 * InputSupportManager.PopupDialog to pick a style or edit style settings, and they can ask the
 * data source for another sheet and then rebuild both trees. IsRootSelected and
 * IsReferenceSelected are two views of one flag that says which tree is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using JalsaLia.UI.Core.Util;
using JalsaLia.UI.ValnoTo;
using TalbeRel;
using JalsaLia.Model.Style;

namespace JalsaLia.UI.InputSupport.NodeSelector
{
    public class NodeSelectorVM : VMBase
    {
        /// <summary>
        /// Null until a constructor receives a non-null data source. Every setup path returns early
        /// while it is null.
        /// </summary>
        private IDocumentDataSource _ds       = null;
        /// <summary>
        /// Root of the reference-document tree; it stays null when a variable search finds no
        /// reference matches.
        /// </summary>
        private ElementNodeBase _refRoot      = null;
        /// <summary>
        /// Root of the main-document tree; it stays null when a variable search finds no main
        /// matches.
        /// </summary>
        private ElementNodeBase _ndRoot       = null;
        private ElementNodeBase _selectedNode = null;
        private bool _isRootSelected = false;
        private RelayCommandSet _cmdSet = new RelayCommandSet();

        string _title     = string.Empty;
        string _hensuu    = string.Empty;
        /// <summary>
        /// Default style, used when no style is given and whenever the Style setter receives a
        /// blank value.
        /// </summary>
        string _style     = "一覧表示";
        string _value      = string.Empty;
        string _valueString = string.Empty;

        /// <summary>
        /// With a null data source the constructor returns before storing anything, leaving the
        /// title blank, both trees null and both visibilities Collapsed.
        /// </summary>
        public NodeSelectorVM( IDocumentDataSource ds, string hensuuBody, string hensuuStyle )
        {
            if( null == ds ){ return; }
        
            _ds        = ds;
            _hensuu    = hensuuBody;
            _title     = hensuuBody;

            if( !StringUtility.IsBlank( hensuuStyle ) )
            {
                _style = hensuuStyle;
            }

            setupVM();
        }

        /// <summary>
        /// 全体を表示
        /// </summary>
        /// <param name="ds"></param>
        public NodeSelectorVM( IDocumentDataSource ds )
        {
            if( null == ds ){ return; }
            _ds = ds;
            setupVM();
        }

        /// <summary>
        /// 書面編集ウィンドウを開いた時に通る関数
        /// </summary>
        private void setupVM()
        {
            if( null == _ds ){ return; }

            try
            {
                if( StringUtility.IsBlank( _hensuu ) )
                {//空文字が渡って来た場合は、全体を見せる
                    setupAllNode();
                }
                else
                {//特定の変数が指定された場合は、その変数を含むリストを抜き出し、関連が深い順にソートし、表示する
                    setupSpecificNode();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the main tree first and then the reference tree. Each list of matches is wrapped
        /// under a synthetic ElementNodeBase with a null node. Element names are compared in lower
        /// case, so "Item" and "item" both become an ElementItem.
        /// </summary>
        private void setupSpecificNode()
        {
            //書面の方
            _ndRoot = null;
            System.Collections.Generic.IList<XmlNode> nodes = HensuuUtility.EnumNode( _hensuu, _ds.MainNode );

            if( null != nodes && 0 < nodes.Count )
            {
                ElementNodeBase TopNode = new ElementNodeBase( null );

                foreach( var node in nodes )
                {
                    ElementNodeBase childNode = null;

                    switch( node.Name.ToLower() )
                    {
                        case "container":
                            childNode = new ElementContainer( node );
                            break;
                        case "item":
                            childNode = new ElementItem( node );
                            break;
                        case "list":
                            childNode = new ElementList( node );
                            break;
                    }

                    TopNode.Children.Add( childNode );
                 }

                _ndRoot = TopNode;
            }

            OnPropertyChanged( "Root" );

            //参照ドキュメントの方
            _refRoot = null;
            nodes = HensuuUtility.EnumNode( _hensuu, _ds.ReferenceNode );

            if( null != nodes && 0 < nodes.Count )
            {
                ElementNodeBase TopNode = new ElementNodeBase( null );

                foreach( var node in nodes )
                {
                    ElementNodeBase childNode = null;

                    switch( node.Name.ToLower() )
                    {
                        case "container":
                            childNode = new ElementContainer( node );
                            break;
                        case "item":
                            childNode = new ElementItem( node );
                            break;
                        case "list":
                            childNode = new ElementList( node );
                            break;
                    }

                    TopNode.Children.Add( childNode );
                }

                _refRoot = TopNode;
            }

            OnPropertyChanged( "ReferenceRoot" );

            IsRootSelected = false;

            // The main tree is preferred. The reference tree becomes active only when the main
            // search found nothing.
            if( null != _ndRoot && 0 < _ndRoot.Children.Count )
            {//一般ドキュメントに検索結果がある時は、一般ドキュメントを選択
                IsRootSelected = true; 
            }

            // Sets the initial value by joining the styled text of every top-level match with
            // "\n". Reference matches take precedence over main ones. For example, two reference
            // matches that evaluate to "A" and "B" give "A\nB", and the main tree is then ignored.
            // Matches for which EvalNodeStyle returns false add nothing.
            string val = string.Empty;

            //参照ドキュメントから
            if( null != ReferenceRoot )
            {
                // The field is written directly, with no ValueString notification. onSelectSheet
                // raises that notification itself after rebuilding.
                _valueString = string.Empty;
                foreach( var item in ReferenceRoot.Children )
                {
                    if( true == StyleUtility.EvalNodeStyle( item.Node, _style, ref val ) )
                    {
                        if( _valueString == string.Empty )
                        {
                            _valueString = val;
                        }
                        else
                        {
                            _valueString = _valueString + "\n" + val;
                        }
                    }
                }
            }
            else if( null != Root )
            {//一般ドキュメントから
                _valueString = string.Empty;
                foreach( var item in Root.Children )
                {
                    if( true == StyleUtility.EvalNodeStyle( item.Node, _style, ref val ) )
                    {
                        if( _valueString == string.Empty )
                        {
                            _valueString = val;
                        }
                        else
                        {
                            _valueString = _valueString + "\n" + val;
                        }
                    }
                }
            }
            
            //一般ドキュメントも、参照ドキュメントもリストが空だった場合全てを表示する。
            if( null == Root && null == ReferenceRoot )
            {//重要が数字で、金額・数値のリストが無い場合とかに空になる
                setupAllNode();
            }
        }

        /// <summary>
        /// Wraps MainNode and ReferenceNode directly, so both roots are always non-null on this
        /// path and both visibilities report Visible.
        /// </summary>
        private void setupAllNode()
        {
            _ndRoot  = new ElementNodeBase( _ds.MainNode );
            OnPropertyChanged( "Root" );

            _refRoot = new ElementNodeBase( _ds.ReferenceNode );
            OnPropertyChanged( "ReferenceRoot" );

            IsRootSelected = false;

            if( null != _ndRoot && 0 < _ndRoot.Children.Count )
            {//一般ドキュメントに検索結果がある時は、一般ドキュメントを選択
                IsRootSelected = true; 
            }
        }

        public string Title
        {
            get { return _title; }
            set 
            { 
                _title = value; 
                OnPropertyChanged( "Title" ); 
            }
        }

        /// <summary>
        /// The getter returns a single space when the field is blank. The setter turns blank into
        /// the default style and then re-renders ValueString for the selected node, so a style
        /// picked in the selector shows up straight away.
        /// </summary>
        public string Style
        {
            get 
            {
                if( !StringUtility.IsBlank( _style ) )
                {
                    return _style;
                }
                else
                {
                    return " ";
                }
            }
            set
            {
                if( StringUtility.IsBlank( value ) )
                {
                    _style = "一覧表示";
                }
                else
                {
                    _style = value;
                }

                OnPropertyChanged( "Style" );
                updateValueString();
            }
        }

        /// <summary>
        /// The setter also raises ValueString, so bindings on either property refresh together.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set 
            { 
                _value = value; 
                OnPropertyChanged( "Value" ); 
                OnPropertyChanged( "ValueString" ); 
            }
        }

        public string ValueString
        {
            get { return _valueString; }
            set 
            { 
                _valueString = value; 
                OnPropertyChanged( "ValueString" );
            }
        }

        public string SelectedSheetSummary
        {
            get
            {
                // Returns an ideographic space, not an empty string, when there is no data source.
                if( null == _ds ){ return "\u3000"; }

                return _ds.SelectedSheetSummary;
            }
        }

        public ElementNodeBase SelectedNode
        {
            get { return _selectedNode; }
            set 
            { 
                // The value is recomputed before the notifications, so listeners to ValueString
                // read the text for the newly selected node.
                _selectedNode = value;

                updateValueString();

                OnPropertyChanged( "SelectedNode" ); 
                OnPropertyChanged( "Value" );
                OnPropertyChanged( "ValueString" );
            }
        }

        /// <summary>
        /// With no selected node, or when EvalNodeStyle fails for the current style, the previous
        /// ValueString is kept.
        /// </summary>
        private void updateValueString()
        {
            if( null == _selectedNode ){ return; }

            string val = string.Empty;

            if( StyleUtility.EvalNodeStyle( _selectedNode.Node, _style, ref val ) )
            {
                _valueString = val;
                OnPropertyChanged( "ValueString" );
            }
        }

        /// <summary>
        /// Without a main tree this reports true whatever the flag holds, so the reference tree is
        /// chosen. Setting it stores the inverse into IsRootSelected.
        /// </summary>
        public bool IsReferenceSelected
        {
            get 
            { 
                if( null == Root )
                {
                    return true;
                }

                return !IsRootSelected;
            }
            set
            {
                IsRootSelected = !value;
            }
        }

        public System.Windows.Visibility ReferenceRootVisibility
        {
            get
            {
                if( null != ReferenceRoot ){ return System.Windows.Visibility.Visible; }

                return System.Windows.Visibility.Collapsed;
            }
        }

        public ElementNodeBase ReferenceRoot
        {
            get
            {
                return _refRoot;
            }
        }

        /// <summary>
        /// Raises both flag notifications because IsReferenceSelected is derived from this one.
        /// </summary>
        public bool IsRootSelected
        {
            get 
            { 
                return _isRootSelected; 
            }
            set
            {
                _isRootSelected = value;
                OnPropertyChanged( "IsRootSelected" );
                OnPropertyChanged( "IsReferenceSelected" );
            }
        }

        public System.Windows.Visibility RootVisibility
        {
            get
            {
                if( null != Root ){ return System.Windows.Visibility.Visible; }

                return System.Windows.Visibility.Collapsed;
            }
        }

        public ElementNodeBase Root
        {
            get
            {
                return _ndRoot;
            }
        }

        #region コマンド

        public ICommand SelectStyleCommand
        {
            get
            {
                // The command can run only when a node is selected and that node has a non-blank
                // Domain.
                return _cmdSet.GetCommand( "SelectStyle", (s) => onSelectStyle( s ), (s) => canSelectStyle( s ) );
            }
        }

        private void onSelectStyle( object par ) 
        {
            if( !canSelectStyle( par ) ){ return; }

            if( StringUtility.IsBlank( _selectedNode.Domain ) )
            {
                MessageBox.Show( "選択されているデータには、スタイルを展開できるバリエーションがありません", "", 
                    MessageBoxButton.OK, MessageBoxImage.Asterisk );
                return;
            }

            // The node's Domain goes in as hensuuBody, so the selector loads that domain's style
            // set and preselects the current style. On success the Style setter re-renders
            // ValueString.
            var apiRst = InputSupportManager.PopupDialog( InputSupportType.StyleSelector, _selectedNode.Domain, _style, null );

            if( apiRst.Succeeded )
            {
                this.Style = apiRst.Result;
            }
        }

        private bool canSelectStyle( object par )
        {
            if( null == _selectedNode ){ return false; }

            if( StringUtility.IsBlank( _selectedNode.Domain ) ){ return false; }

            return true;
        }

        public ICommand SelectSheetCommand
        {
            get
            {
                return _cmdSet.GetCommand( "SelectSheet", (s) => onSelectSheet( s ) );
            }
        }

        private void onSelectSheet( object par )
        {
            // Nothing changes unless the data source reports that a sheet was actually chosen.
            if( null != _ds && _ds.SelectSheet() )
            {
                // Rebuilds with the same variable, then switches to the reference tree and raises
                // the notifications that setupSpecificNode skipped.
                setupVM();
                IsReferenceSelected = true;
                OnPropertyChanged( "SelectedSheetSummary" );
                OnPropertyChanged( "SelectedNode" );
                OnPropertyChanged( "ReferenceRoot" );
                OnPropertyChanged( "Value" );
                OnPropertyChanged( "ValueString" );
            }
        }

        #endregion 　コマンド

        public ICommand StyleSettingCommand
        {
            get { return _cmdSet.GetCommand( "StyleSetting", (s)=>onStyleSetting(s) ); }
        }

        private void onStyleSetting( object par )
        {
            // The dialog's result is ignored; only the side effects of the settings window matter
            // here.
            InputSupportManager.PopupDialog( InputSupportType.StyleSetting, "", "", null );
        }

    }
}
