using System.Runtime.InteropServices;

namespace JalsaLia.UI.InputSupport
{
    /// <summary>
    /// 【入力支援】文字列型API結果
    /// </summary>
    [ComVisible(false)]
    public interface IAPIStringResult : IAPIResult<string>
    {
    }
}
