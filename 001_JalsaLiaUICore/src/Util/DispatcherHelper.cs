/*
 * Lets the calling thread process its pending dispatcher work down to Background priority before
 * returning, by running a nested message loop.
 */
using System.Windows.Threading;

namespace JalsaLia.UI.Core.Util
{
    public class DispatcherHelper
    {
        static DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrame);

        /// <summary>
        /// フレームの終了を行うコマンド
        /// </summary>
        /// <param name="state">終了させたいフレーム</param>
        /// <returns></returns>
        private static object ExitFrame(object state)
        {
            var frame = state as DispatcherFrame;
            frame.Continue = false;
            return null;
        }

        /// <summary>
        /// MSDNのサンプル・WPFでバックグラウンド処理を行う
        /// 3.6 Windowsマネージスコードで二重メッセージループを作成する 2010年 [原著日付:2008/10/24] 
        /// http://msdn.microsoft.com/ja-jp/library/dd251063.aspx
        /// </summary>
        public static void DoEvents()
        {
            var frame = new DispatcherFrame();
            // The exit callback is queued at Background priority, below input and rendering, so
            // PushFrame keeps pumping until those higher items are handled; the callback then
            // clears Continue and the nested loop returns.
            var exitOperation = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, exitFrameCallback, frame);
            Dispatcher.PushFrame(frame);

            if (exitOperation.Status != DispatcherOperationStatus.Completed)
            {
                exitOperation.Abort();
            }

        }
    }
}
