using System.Runtime.InteropServices;

namespace JalsaLia.Model.Style
{
    /// <summary>
    /// スタイル定義
    /// コンテナのスタイルは Body に【子の名前[スタイル]】を並べ、リストは各コンテナを RepeatChar でつなぐ
    /// </summary>
    [ComVisible(false)]
    public class StyleContent
    {
        public StyleContent()
        {
            this.Name = string.Empty;
            this.Body = string.Empty;
            this.RepeatChar = string.Empty;
        }

        /// <summary>
        /// スタイル名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 本体（コンテナの展開書式）
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// リストで繰り返す時の区切り
        /// </summary>
        public string RepeatChar { get; set; }
    }
}
