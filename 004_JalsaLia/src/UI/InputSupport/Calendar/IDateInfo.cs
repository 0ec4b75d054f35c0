using System;
using System.Windows.Media;

namespace JalsaLia.UI.InputSupport.Calendar
{
    /// <summary>
    /// カレンダー情報受け渡し用インターフェース
    /// </summary>
    public interface IDateInfo
    {
        /// <summary>
        /// タイトル情報
        /// </summary>
        string Title { get; }

        /// <summary>
        /// 表示日映像
        /// </summary>
        DateTime Date { get; }

        /// <summary>
        /// 表示時の日付情報
        /// </summary>
        int Day { get; }

        /// <summary>
        /// 文字色情報
        /// </summary>
        Brush Foreground { get; }

        /// <summary>
        /// 背景色情報
        /// </summary>
        Brush Background { get; }

    }
}
