/*
 * Code-behind for the calendar dialog window, which only handles its two buttons. Cancel closes it
 * with DialogResult false and submit closes it with DialogResult true, so the code that shows the
 * dialog can tell which one was pressed.
 */
using System.Windows;
using System.Windows.Controls;


namespace JalsaLia.UI.InputSupport.Calendar
{
    /// <summary>
    /// CalendarView.xaml の相互作用ロジック
    /// </summary>
    public partial class CalendarView : Window
    {
        public CalendarView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void SubmitButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
