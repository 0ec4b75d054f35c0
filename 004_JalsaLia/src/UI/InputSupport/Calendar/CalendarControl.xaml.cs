using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using JalsaLia.UI.Core.ViewModel;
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
            // The XAML defines only an empty grid, so this control shows nothing of its own.
            InitializeComponent();
        }
    }
}
