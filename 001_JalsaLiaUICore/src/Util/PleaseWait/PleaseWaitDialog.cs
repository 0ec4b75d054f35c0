/*
 * Waiting window that animates its text one character at a time. Each character gets its own
 * TextEffect with a TranslateTransform, and one storyboard swings it horizontally from the right
 * while it bounces vertically. The animation is rebuilt on load, on resize, on becoming visible
 * and on target updates of _text. Each rebuild replaces the previous TextEffects. Closing the
 * window invokes the CancelEventHandler of the PleaseWaitProgress in its DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace JalsaLia.UI.Core.Util.PleaseWait
{
    /// <summary>
    /// 処理中の待ち時間
    /// </summary>
    public partial class PleaseWaitDialog : Window
    {
        private static readonly Random rnd = new Random();

        public PleaseWaitDialog()
        {
            this.InitializeComponent();
        }

#region defferent inner TextEffect animation

        void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Visibility == Visibility.Visible)
                setAnimation();
        }

        void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            setAnimation();
        }

        /// <summary>
        /// テキストが文字数の数だけ上下して、全部混ざるように見せるアニメーション
        /// </summary>
        private void setAnimation()
        {
            Storyboard storyboard = new Storyboard();
            // A fresh collection drops effects from earlier calls, so the indexes used in the
            // property paths below always start at 0.
            _text.TextEffects = new TextEffectCollection();

            for (int i = 0; i < _text.Text.Length; i++)
            {
                //
                // 一文字ずつ TextEffect を作る
                //
                TextEffect effect = new TextEffect();
                TranslateTransform trans = new TranslateTransform();
                effect.Transform = trans;
                effect.PositionStart = i;
                effect.PositionCount = 1;
                _text.TextEffects.Add(effect);

                //
                // 上下アニメーション用の DoubleAnimation を作る
                //
                DoubleAnimation upDwonAnimation = new DoubleAnimation();
                // Y runs from its current value to the height of waku minus one font size, then
                // reverses, forever. With waku 100 high and FontSize 20, each character drops to
                // 80 and comes back.
                upDwonAnimation.To = waku.ActualHeight - _text.FontSize;
                upDwonAnimation.AccelerationRatio = 1;
                upDwonAnimation.DecelerationRatio = 0;
                upDwonAnimation.RepeatBehavior = RepeatBehavior.Forever;
                upDwonAnimation.AutoReverse = true;
                upDwonAnimation.Duration = TimeSpan.FromSeconds(1);
                // 右から開始するように YAnimation も同時に再生開始
                upDwonAnimation.BeginTime = TimeSpan.FromMilliseconds(250 * (i + 1)); // ずらして開始

                //
                // このアニメーションの対象となるプロパティを設定する
                //
                Storyboard.SetTargetProperty(upDwonAnimation, new PropertyPath("TextEffects[" + i + "].Transform.Y"));
                // アニメーション対象を控制の要素に設定する
                Storyboard.SetTargetName(upDwonAnimation, _text.Name);

                storyboard.Children.Add(upDwonAnimation);

                // ------------------------------
                //
                // 左移動アニメーション用の DoubleAnimation を作る
                //
                DoubleAnimation leftAnimation = upDwonAnimation.Clone();
                leftAnimation.AccelerationRatio = 0;
                leftAnimation.DecelerationRatio = 1;
                // Character i runs from width minus (i+1) font sizes to minus half of i font
                // sizes. With width 300 and FontSize 20, character 0 goes from 280 to 0 and
                // character 2 from 240 to -20. Duration is 2 to 8 seconds, since Next(7) gives 0
                // to 6.
                leftAnimation.From = waku.ActualWidth - _text.FontSize * (i + 1);
                leftAnimation.To = -_text.FontSize * i / 2;
                leftAnimation.Duration = TimeSpan.FromSeconds(rnd.Next(7) + 2);
                Storyboard.SetTargetProperty(leftAnimation, new PropertyPath("TextEffects[" + i + "].Transform.X"));
                Storyboard.SetTargetName(leftAnimation, _text.Name);

                storyboard.Children.Add(leftAnimation);
            }

            // Begin(this) resolves the target name _text.Name in this window's name scope.
            storyboard.Begin(this);
        }
#endregion

        //
        // コントロールがロードされる時に、アニメーションをセットする
        //
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            setAnimation();
        }

        //
        // ターゲットが変わった時に、アニメーションをセットし直す
        //
        private void _text_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            setAnimation();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            PleaseWaitProgress vm = this.DataContext as PleaseWaitProgress;
            // The handler is called with null sender and args.
            if (vm != null && vm.CancelEventHandler != null)
                vm.CancelEventHandler(null, null);
        }
    }
}
