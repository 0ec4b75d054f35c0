using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace JalsaLia.Model.Style
{
    /// <summary>
    /// ドメインごとのスタイル一覧（スタイル名 → スタイル定義、定義ファイルの順）
    /// スタイル名は書式の switch と同じく大文字・小文字を区別する
    /// </summary>
    [ComVisible(false)]
    public class StyleSet : Dictionary<string, StyleContent>
    {
    }
}
