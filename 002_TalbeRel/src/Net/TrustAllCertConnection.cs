/*
 * Registers a process-wide server certificate callback for HTTPS through ServicePointManager; a
 * static flag keeps repeated Init calls from adding it more than once.
 */
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace TalbeRel.Net
{
    /// <summary>
    /// HTTPS通信において、サーバ証明書の検証コールバックを登録するクラス
    /// 各メソッドを利用する前に、Initメソッドを呼び出すこと
    /// </summary>
    class TrustAllCertConnection
    {
        private static bool bInit = false;

        /// <summary>
        /// サーバ証明書を検証するコールバック
        /// </summary>
        /// <returns></returns>
        private static bool RemoteCertificateValidationCallbackImpl(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // Accepts a certificate only when the platform reported no policy errors, so a name
            // mismatch or an untrusted chain still fails the connection.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// 初期化処理を行います
        /// </summary>
        public static void Init()
        {
            if (bInit == false)
            {
                // The += adds this callback alongside any already registered in the process
                // instead of replacing them.
                ServicePointManager.ServerCertificateValidationCallback +=
                    new RemoteCertificateValidationCallback(RemoteCertificateValidationCallbackImpl);
            }
            bInit = true;
        }
    }
}
