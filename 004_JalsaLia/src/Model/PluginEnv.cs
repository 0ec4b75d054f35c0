/*
 * Finds the plugin's base folder once, when the type is first used, from the location of this
 * assembly.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace JalsaLia.Model
{
    /// <summary>
    /// プラグインの動作環境
    /// </summary>
    [ComVisible(false)]
    public static class PluginEnv
    {
        /// <summary>
        /// プラグインのインストール先（Setup64 が C:\Legal\OfficePlugin に展開する）
        /// ValnoTo.dll が bin フォルダにあればその一つ上、ビルド出力のように bin 以外にあればそのフォルダ
        /// </summary>
        public static readonly string BASE_PATH = getBasePath();

        private static string getBasePath()
        {
            // テストランナーのシャドウコピー先ではなく、元の配置場所を見る
            string dll = new Uri(typeof(PluginEnv).Assembly.CodeBase).LocalPath;
            string dir = Path.GetDirectoryName(dll);
            // Example: ...\Plugin\bin\x.dll gives ...\Plugin, while ...\Build\Debug\x.dll gives
            // ...\Build\Debug. The comparison ignores case, so "BIN" counts as well.
            if (string.Equals(Path.GetFileName(dir), "bin", StringComparison.OrdinalIgnoreCase))
            {
                return Path.GetDirectoryName(dir);
            }
            return dir;
        }
    }
}
