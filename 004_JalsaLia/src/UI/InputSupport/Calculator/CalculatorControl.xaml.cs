/*
 * Code-behind for the calculator user control; it only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalsaLia.UI.InputSupport.Calculator
{
    /// <summary>
    /// CalculatorControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CalculatorControl : UserControl
    {
        public CalculatorControl()
        {
            InitializeComponent();
        }
    }
}
