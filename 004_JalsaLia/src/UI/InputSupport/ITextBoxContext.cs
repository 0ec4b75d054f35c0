using System;
using System.Runtime.InteropServices;

namespace JalsaLia.UI.InputSupport
{
    /// <summary>
    /// テキストボックスコントロールに渡されるオプションパラメタです。
    /// </summary>
    [ComVisible(true)]
    [Guid("D3BC31A6-901E-4283-9CD8-EB5D4EE9B3B7")]
    public interface ITextBoxContext
    {
        /// <summary>
        /// テキストボックス左上角のX座標
        /// この座標は、起動元が保持している相対位置に準拠します。
        /// </summary>
        int Left { get; set; }

        /// <summary>
        /// テキストボックス左上角のY座標
        /// この座標は、起動元が保持している相対位置に準拠します。
        /// </summary>
        int Top { get; set; }

        /// <summary>
        /// テキストボックスの幅
        /// </summary>
        int Width { get; set; }

        /// <summary>
        /// テキストボックスの高さ
        /// </summary>
        int Height { get; set; }

        /// <summary>
        /// 枠線を表示する場合は true、表示しない場合は false
        /// </summary>
        bool Border { get; set; }

        /// <summary>
        /// 縦書きで表示する場合は true、横書きの場合は false
        /// </summary>
        bool IsVertical { get; set; }

        /// <summary>
        /// テキスト表示用文字列
        /// </summary>
        string Text { get; set; }

    }
}
