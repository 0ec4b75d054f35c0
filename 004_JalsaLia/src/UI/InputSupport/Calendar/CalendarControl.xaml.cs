/*
 * Code-behind for the calendar user control, which only loads its XAML-defined layout through
 * InitializeComponent.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using TalbeRel;

namespace JalsaLia.UI.InputSupport.Calendar
{
    /// <summary>
    /// カレンダーコントローラー
    /// </summary>
    public partial class CalendarControl : UserControl
    {
        public CalendarControl()
        {
            InitializeComponent();
        }
    }
}
