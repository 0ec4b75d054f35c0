/*
 * Serializable flags that choose how whitespace and letter case count when physical files are
 * compared.
 */
using System;

namespace TalbeRel.IO
{
    /// <summary>
    /// 物理ファイル前後比較オプション
    /// </summary>
    [Serializable]
    public struct DiffOption
    {
        public bool TrimSpace;
        public bool IgnoreSpace;
        public bool IgnoreCase;
    }
}
