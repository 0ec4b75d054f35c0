/*
 * Loads the holiday list from a text file under the plugin folder, keyed by date with the holiday
 * name as the value.
 */
using System.IO;
using System.Runtime.InteropServices;
using TalbeRel;

namespace JalsaLia.Model.Calendar
{
    /// <summary>
    /// 祝日設定
    /// BASE_PATH\Calendar\Holiday.txt（KVBagテキスト形式、yyyyMMdd=祝日名）
    /// </summary>
    [ComVisible(false)]
    public class HolidaySetting
    {
        /// <summary>
        /// 祝日一覧を取得する（ファイルがなければ空）
        /// </summary>
        /// <returns>yyyyMMdd → 祝日名</returns>
        public static IKVBag GetHolidaySetting()
        {
            string path = Path.Combine(PluginEnv.BASE_PATH, "Calendar", "Holiday.txt");
            IKVBag result = KVBag.LoadTextFile(path);
            // A null load result is replaced by an empty bag, so callers never need a null check.
            if (result == null)
            {
                result = new KVBag();
            }
            return result;
        }
    }
}
