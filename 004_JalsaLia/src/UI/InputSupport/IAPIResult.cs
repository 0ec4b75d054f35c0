using System.Runtime.InteropServices;

namespace JalsaLia.UI.InputSupport
{
    /// <summary>
    /// 【入力支援】API結果
    /// </summary>
    [ComVisible(false)]
    public interface IAPIResult<T>
    {
        /// <summary>
        /// 表示結果　成功　or　失敗
        /// </summary>
        bool Succeeded { get; }

        /// <summary>
        /// ステータス表示
        /// </summary>
        string Status { get; }

        /// <summary>
        /// 表示結果
        /// 
        /// 【例】
        /// 
        /// テキストボックスにわたす場合は、TextProperty：IP_ResultProps
        /// スキャナにわたす場合は、スキャンデータ
        /// …(class ScanResult : IsignAPIResult<ScanReslut[]>とか。)
        /// 
        /// </summary>
        T Result { get; }

        /// <summary>
        /// ステータス補足
        /// 
        /// 【メモ】
        /// 
        /// 前は、Statusに加えて、エラーメッセージ用のプロパティがあったのですが、
        /// 新しい環境だと、おもにInnerExceptionの方にエラーを吸ってしまい、
        /// いちいち上記2つのプロパティを指定しなくてはいけなくなるのも問題と思いました。
        /// 
        /// </summary>
        System.Exception InnerException { get; }
    }
}
