/*
 * Lists the two edit states of a password entry: Init and Retry.
 */
using TalbeRel;

namespace JalsaLia.UI.Core.Tools.Password
{
    /// <summary>
    /// 編集ステート
    /// </summary>
    public enum PasswordEditState
    { 
        Init,
        Retry
    }

}
