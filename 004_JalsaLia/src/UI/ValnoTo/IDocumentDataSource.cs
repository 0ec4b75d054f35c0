using System;
using System.Collections.Generic;
using System.Xml;
using TalbeRel;
using System.Runtime.InteropServices;

namespace JalsaLia.UI.ValnoTo
{
    /// <summary>
    /// 文書データソース
    /// </summary>
    [ComVisible(false)]
    public interface IDocumentDataSource
    {
        /// <summary>
        /// 検索キー
        /// 管理サーバーのURI表現 or ローカルファイルパスのいずれかで、
        /// 文書内に設置してある、【個別変数一覧】情報を保存しているファイルへの
        /// 【データパス情報】を保持しています。
        /// </summary>
        string KeyString { get; }

        /// <summary>
        /// xmlで保存された【代替表現辞書】
        /// ドメイン文書に設置してあるノードではない
        /// 内容的には、ドキュメントに書いてある変数名称と
        /// それを説明するテキスト情報
        /// </summary>
        XmlDocument MainNode { get; }

        /// <summary>
        /// 判例データベースなどの
        /// 【ドメイン情報】
        /// </summary>
        XmlDocument ReferenceNode { get; }

        /// <summary>
        /// 選択された状態のシート情報
        /// 【指標情報】からキーバッグを作った物
        /// </summary>
        IDictionary<String, IKVBag> IndexMap { get; }

        /// <summary>
        /// 選択されたシート情報の要約（HTML）
        /// </summary>
        string SelectedSheetSummary { get; }

        /// <summary>
        /// 検索
        /// </summary>
        /// <param name="hensuuBody"></param>
        /// <param name="hensuuStyle"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        bool GetValue(string hensuuBody, string hensuuStyle, out string result);


        /// <summary>
        /// 編集
        /// </summary>
        /// <param name="hensuuBody"></param>
        /// <param name="hensuuStyle"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        bool EditValue(string hensuuBody, string hensuuStyle, out string result);

        /// <summary>
        /// 検索
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        bool SelectValue(out string result);


        /// <summary>
        /// シート選択
        /// </summary>
        /// <returns></returns>
        bool SelectSheet();

    }
}
