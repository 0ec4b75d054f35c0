using System.Runtime.InteropServices;

namespace JalsaLia.UI.InputSupport
{
    /// <summary>
    /// 文字列型APIの結果格納クラス
    /// </summary>
    [ComVisible(false)]
    public class APIStringResult : APIResultBase<string>, IAPIStringResult
    {
    }
}
