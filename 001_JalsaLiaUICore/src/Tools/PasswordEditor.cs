/*
 * Declares how a password is kept, as plain text or as a hash, and the signature of an extra check
 * that returns a message.
 */
using System.Windows;
using System.Windows.Controls;
using TalbeRel;

namespace JalsaLia.UI.Core.Tools
{
    public enum EnumPasswordType
    {
        PlainText = 0,
        Hash = 1,
    }

    /// <summary>
    /// 拡張パスワードチェック用のデリゲート
    /// </summary>
    /// <param name="password"></param>
    /// <param name="message"></param>
    /// <returns></returns>
    public delegate bool ExtendCheckCallback(string password, out string message);
}
