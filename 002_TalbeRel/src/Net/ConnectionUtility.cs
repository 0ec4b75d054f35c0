/*
 * Checks whether a named host answers an ICMP ping within a timeout, treating a blank name as the
 * local machine and reporting it alive without sending anything.
 */
namespace TalbeRel.Net
{
    /// <summary>
    /// 接続チェック用関連ユーティリティ
    /// </summary>
    public static class ConnectionUtility
    {
        /// <summary>
        /// 指定マシンが生存しているかをチェックする。
        /// その値が空白("")の場合はlocalhost(127.0.0.1)と看做す
        /// </summary>
        /// <param name="machineName">指定マシンが生存しているかをチェックする</param>
        /// <returns></returns>
        public static bool IsAlive(string machineName)
        {
            // 規定値=3000を使う
            return IsAlive(machineName, 3000);
        }

        /// <summary>
        /// 指定マシンが生存しているかをチェックする。
        /// その値が空白("")の場合はlocalhost(127.0.0.1)と看做す
        /// </summary>
        /// <param name="machineName">指定マシン名</param>
        /// <param name="timeout">タイムアウト値</param>
        /// <returns>生存しているか</returns>
        public static bool IsAlive(string machineName, int timeout)
        {
            // 空白の場合はlocalhostに
            if (StringUtility.IsBlank(machineName))
            {
                // A blank name means local, so no ping is sent and true is returned at once.
                return true;
            }

            System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
            // Any exception from the send, for example an unresolvable host name, is caught and
            // reported as false, and the finally block disposes the Ping however the method exits.
            try
            {
                StressProfiler.Start("Ping");
                // The timeout is in milliseconds, so the one-argument overload waits up to 3000
                // ms; the StressProfiler Start and Stop calls bracket only the send.
                System.Net.NetworkInformation.PingReply reply = ping.Send(machineName, timeout);
                StressProfiler.Stop("Ping");

                // 失敗の場合は偽を返す
                if (reply.Status != System.Net.NetworkInformation.IPStatus.Success)
                {
                    // Any status other than Success, such as TimedOut, counts as not alive.
                    return false;
                }
            }
            catch
            {
                // 失敗の場合は偽を返す
                return false;
            }
            finally
            {
                ping.Dispose();
            }

            return true;
        }
    }
}
