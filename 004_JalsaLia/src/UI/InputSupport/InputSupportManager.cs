/*
 * Opens a modal input-support dialog for an InputSupportType and returns what the user entered as
 * an APIStringResult. PopupDialog routes each type to one private helper. Each helper builds a
 * view model, sets it as the DataContext of a new view, shows the view modally and copies a string
 * from the view model into Result. Success is reported only when ShowDialog comes back true, and
 * for the selector dialogs only when an item is also selected. The text, paragraph, style-setting,
 * style-selector and formula-selector helpers catch exceptions; the other helpers let exceptions
 * from the dialog reach the caller.
 */
using System;
using JalsaLia.UI.Core.Util;
using JalsaLia.UI.InputSupport;
using JalsaLia.UI.InputSupport.Calculator;
using JalsaLia.UI.InputSupport.Calendar;
using JalsaLia.UI.InputSupport.NodeSelector;
using JalsaLia.UI.InputSupport.SheetSelector;
using JalsaLia.UI.InputSupport.Style;
using JalsaLia.UI.InputSupport.Text;
using JalsaLia.UI.InputSupport.Time;
using JalsaLia.UI.InputSupport.VariableCalculator;
using TalbeRel;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace JalsaLia.UI.InputSupport
{
    /// <summary>
    /// Not exposed to COM: no class interface is generated and the type is marked not COM-visible.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(false)]
    public class InputSupportManager
    {
        /// <summary>
        /// hensuuBody means different things per type. It is the title for the text, time, calendar
        /// and calculator dialogs, the style domain for StyleSelector, and the variable to search
        /// for in NodeSelector. datasource supplies the initial text for Text and is cast to
        /// IDocumentDataSource for the sheet and node selectors. Every branch, including an
        /// unsupported type, returns a newly built result object rather than null.
        /// </summary>
        public static IAPIStringResult PopupDialog( InputSupportType type, string hensuuBody, string hensuuStyle, object datasource )
        {
            APIStringResult rst = null;

            switch( type )
            {
                case InputSupportType.Text:
                    rst = popupText( hensuuBody, hensuuStyle, datasource );
                    break;
                case InputSupportType.Paragraph:
                    rst = popupParagraph( hensuuBody, hensuuStyle, datasource );
                    break;
                case InputSupportType.Date:
                    rst = popupCalendar( hensuuBody, hensuuStyle, datasource );
                    break;
                case InputSupportType.Time:
                    rst = popupTime( hensuuBody, hensuuStyle, datasource );
                    break;
                case InputSupportType.Number:
                // Number and Calculator share one helper, so both open the calculator with the
                // same Domain string.
                case InputSupportType.Calculator:
                    rst = popupNumberCalculator( hensuuBody, hensuuStyle, datasource );
                    break;
                case InputSupportType.VariableCalculator:
                    rst = popupVariableCalculator( hensuuBody, hensuuStyle, datasource );
                    break;
                case InputSupportType.Money:
                    rst = popupMoneyCalculator( hensuuBody, hensuuStyle, datasource );
                    break;
                case InputSupportType.SheetSelector:
                    rst = popupSheetSelector( hensuuBody, hensuuStyle, datasource );
                    break;
                case InputSupportType.NodeSelector:
                    rst = popupNodeSelector( hensuuBody, hensuuStyle, datasource );
                    break;
                case InputSupportType.StyleSelector:
                    rst = popupStyleSelector( hensuuBody, hensuuStyle, datasource );
                    break;
                // FormulaSelector and StyleSetting take none of the call's arguments.
                case InputSupportType.FormulaSelector:
                    rst = popupFormulaSelector();
                    break;
                case InputSupportType.StyleSetting:
                    rst = popupStyleSetting();
                    break;
                // An unsupported type does not throw. The failure travels back inside the result,
                // with the exception in InnerException and Succeeded set to false.
                default:
                    rst = new APIStringResult();
                    rst.Succeeded      = false;
                    rst.InnerException = new ArgumentOutOfRangeException( type.ToString() + " はサポートされていません" );
                    break;
            }

            return rst;
        }

        #region ポップアップ
        /// <summary>
        /// Shows the text editor with hensuuBody as its title. If the user confirms, Result is the
        /// edited text.
        /// </summary>
        private static APIStringResult popupText( string hensuuBody, string hensuuStyle, object datasource )
        {
            TextEditVM vm = new TextEditVM();
            vm.Title = hensuuBody;
            // A null datasource starts the editor empty; any other object is shown through its
            // ToString.
            vm.Text  = null == datasource ? string.Empty : datasource.ToString();
        
            TextEditView view = new TextEditView();
            view.DataContext = vm;

            var rst = new APIStringResult();

            try
            {
                // Comparing with true treats both a false and a null dialog result as not
                // confirmed, which covers a window closed without an explicit answer.
                if( true == view.ShowDialog() )
                {
                    rst.Succeeded = true;
                    rst.Result    = vm.Text;
                }
                else
                {
                    rst.Succeeded = false;
                    // A cancelled dialog gets its own Status text, separate from the exception
                    // status set in the catch block, so callers can tell the two failures apart.
                    rst.Status    = "キャンセル";
                }
            }
            catch( Exception ex )
            {
                // Only ShowDialog sits inside the try block. An exception thrown while building
                // the view model or view still reaches the caller.
                rst.InnerException = ex;
                rst.Succeeded      = false;
                rst.Status         = "例外発生";
            }

            return rst;
        }

        /// <summary>
        /// Ignores all three arguments. The paragraph selector opens with its view model's own
        /// defaults, and Result is that view model's Text.
        /// </summary>
        private static APIStringResult popupParagraph( string hensuuBody, string hensuuStyle, object datasource )
        {
            Paragraph.ParagraphSelectorVM vm = new Paragraph.ParagraphSelectorVM();
            Paragraph.ParagraphSelectorView view = new Paragraph.ParagraphSelectorView();
            view.DataContext = vm;

            var rst = new APIStringResult();

            try
            {
                if( true == view.ShowDialog() )
                {
                    rst.Succeeded = true;
                    rst.Result    = vm.Text;
                }
                else
                {
                    rst.Succeeded = false;
                    rst.Status    = "キャンセル";
                }
            }
            catch( Exception ex )
            {
                rst.InnerException = ex;
                rst.Succeeded      = false;
                rst.Status         = "例外発生";
            }

            return rst;
        }

        /// <summary>
        /// The style is copied only when it is not blank, so TimeVM keeps its own default
        /// otherwise. On cancel the result carries no Status, and exceptions are not caught here.
        /// </summary>
        private static APIStringResult popupTime( string hensuuBody, string hensuuStyle, object datasource )
        {
            var rst = new APIStringResult();
            
            TimeVM vm  = new TimeVM();
            vm.Title   = hensuuBody;

            if( !StringUtility.IsBlank( hensuuStyle ) )
            {
                vm.Style = hensuuStyle;
            }

            TimeView view = new TimeView();
            view.DataContext = vm;
            
            if( true == view.ShowDialog() )
            {
                rst.Succeeded = true;
                rst.Result    = vm.TimeString;
            }
            return rst;
        }

        /// <summary>
        /// Unlike the time and calculator helpers, this one assigns Style even when hensuuStyle is
        /// blank. It also sets Title and Style after the DataContext is bound.
        /// </summary>
        private static APIStringResult popupCalendar( string hensuuBody, string hensuuStyle, object datasource ) 
        {
            var rst = new APIStringResult();

            CalendarVM vm = new CalendarVM();
            CalendarView view = new CalendarView();
            view.DataContext = vm;
            vm.Title = hensuuBody;
            vm.Style = hensuuStyle;
            if( true == view.ShowDialog() )
            {
                rst.Succeeded = true;
                rst.Result    = vm.DateString;
            }

            return rst;
        }

        /// <summary>
        /// Identical to popupMoneyCalculator except for the Domain string given to CalculatorVM.
        /// Result is the calculator's ValueString.
        /// </summary>
        private static APIStringResult popupNumberCalculator( string hensuuBody, string hensuuStyle, object datasource )
        {
            var rst = new APIStringResult();

            CalculatorVM vm = new CalculatorVM();
            vm.Title  = hensuuBody;
            vm.Domain = "数値";

            if( !StringUtility.IsBlank( hensuuStyle ) )
            {
                vm.Style = hensuuStyle;
            }

            CalculatorView view = new CalculatorView();
            view.DataContext = vm;
            if( true == view.ShowDialog() )
            {
                rst.Succeeded = true;
                rst.Result    = vm.ValueString;
            }

            return rst;
        }

        /// <summary>
        /// Runs the view model's own formula selection first. If SelectFormula returns false, the
        /// method returns a failed result without ever showing VarCalcView. hensuuBody and
        /// datasource are not used.
        /// </summary>
        private static APIStringResult popupVariableCalculator( string hensuuBody, string hensuuStyle, object datasource )
        {
            var rst = new APIStringResult();

            VarCalcVM vm = new VarCalcVM();

            if( !vm.SelectFormula() )
            {
                rst.Succeeded = false;
                return rst;
            }

            if( !StringUtility.IsBlank( hensuuStyle ) )
            {
                vm.Style = hensuuStyle;
            }

            VarCalcView view = new VarCalcView();
            view.DataContext = vm;
            if( true == view.ShowDialog() )
            {
                rst.Succeeded = true;
                rst.Result    = vm.Result;
            }

            return rst;
        }

        private static APIStringResult popupMoneyCalculator( string hensuuBody, string hensuuStyle, object datasource )
        {
            var rst = new APIStringResult();

            CalculatorVM vm = new CalculatorVM();
            vm.Title  = hensuuBody;
            vm.Domain = "金額";

            if( !StringUtility.IsBlank( hensuuStyle ) )
            {
                vm.Style = hensuuStyle;
            }

            CalculatorView view = new CalculatorView();
            view.DataContext = vm;
            if( true == view.ShowDialog() )
            {
                rst.Succeeded = true;
                rst.Result    = vm.ValueString;
            }

            return rst;
        }


        private static APIStringResult popupSheetSelector( string hensuuBody, string hensuuStyle, object datasource )
        {
            var rst = new APIStringResult();

            // The cast uses as, so a datasource of another type becomes null here instead of
            // throwing an InvalidCastException.
            ValnoTo.IDocumentDataSource ds = datasource as ValnoTo.IDocumentDataSource;

            // Each key of IndexMap becomes the FileName of one list entry, so the string returned
            // on success is a key of that map.
            SheetSelectorVM vm = new SheetSelectorVM( ds.IndexMap );
            SheetSelectorView view = new SheetSelectorView();
            view.DataContext = vm;
            // Confirming with nothing selected still counts as a failure, so Result is only ever a
            // real FileName.
            if( true == view.ShowDialog() && null != vm.SelectedItem )
            {
                rst.Succeeded = true;
                rst.Result    = vm.SelectedItem.FileName;
            }

            return rst;
        }

        private static APIStringResult popupNodeSelector( string hensuuBody, string hensuuStyle, object datasource )
        {
            var rst = new APIStringResult();

            ValnoTo.IDocumentDataSource ds = datasource as ValnoTo.IDocumentDataSource;

            // A blank hensuuBody shows the whole document. Otherwise only the nodes matching that
            // variable are listed, and hensuuStyle controls how the initial value is rendered.
            NodeSelectorVM vm = StringUtility.IsBlank( hensuuBody ) ? new NodeSelectorVM( ds ) : new NodeSelectorVM( ds, hensuuBody, hensuuStyle );
            NodeSelectorView view = new NodeSelectorView();
            view.DataContext = vm;
            if( true == view.ShowDialog() )
            {
                rst.Succeeded = true;
                rst.Result    = vm.ValueString;
            }

            return rst;
        }

        /// <summary>
        /// Reports only whether the settings dialog was confirmed and never sets Result. Any
        /// exception is discarded without being recorded, so the caller sees only that Succeeded
        /// was never set to true.
        /// </summary>
        private static APIStringResult popupStyleSetting()
        {
            var rst = new APIStringResult();

            try
            {
                StyleSettingVM vm = new StyleSettingVM();
                StyleSettingView view = new StyleSettingView();
                view.DataContext = vm;


                if (true == view.ShowDialog())
                {
                    rst.Succeeded = true;
                }
            }
            catch
            {
            }

            return rst;
        }

        /// <summary>
        /// The parameter names differ from the other helpers: domain receives hensuuBody and
        /// selects the StyleSet from StyleFactory, and style receives hensuuStyle.
        /// </summary>
        private static APIStringResult popupStyleSelector( string domain, string style, object datasource )
        {
            var rst = new APIStringResult();

            try
            {
                Model.Style.StyleSet ss = Model.Style.StyleFactory.Instance.GetStyleSet( domain );

                StyleSelectorVM vm = new StyleSelectorVM( ss );

                // Preselects the first list entry whose Name matches the current style. If nothing
                // matches, the selection stays as StyleSelectorVM set it.
                if( !StringUtility.IsBlank( style ) )
                {
                    foreach( Model.Style.StyleContent sc in vm.List )
                    {
                        if( StringUtility.IsEqual( sc.Name, style ) )
                        {
                            vm.SelectedItem = sc;
                            break;
                        }
                    }
                }

                StyleSelectorView view = new StyleSelectorView();
                view.DataContext = vm;
                if( true == view.ShowDialog() && null != vm.SelectedItem )
                {
                    rst.Succeeded = true;
                    rst.Result    = vm.SelectedItem.Name;
                }
            }
            catch( Exception ex )
            {
                // The exception is stored, but Succeeded is not assigned here. It stays as
                // constructed, because the only assignment to true comes after ShowDialog inside
                // the try block.
                rst.InnerException = ex;
            }

            return rst;
        }

        private static APIStringResult popupFormulaSelector()
        {
            var rst = new APIStringResult();

            try
            {
                FormulaSelectorVM vm = new FormulaSelectorVM();
                FormulaSelector view = new FormulaSelector();
                view.DataContext = vm;

                if( true == view.ShowDialog() )
                {
                    // SelectedItem is nullable. A confirmed dialog with no selection leaves the
                    // result unsuccessful, and on success Result is the Key of the chosen pair.
                    if( vm.SelectedItem.HasValue )
                    {
                        rst.Succeeded = true;
                        rst.Result = vm.SelectedItem.Value.Key;
                    }
                }
            }
            catch( Exception ex )
            {
                rst.Succeeded = false;
                rst.InnerException =  ex;
            }

            return rst;
        }
  
        #endregion

    }
}
