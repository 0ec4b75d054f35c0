using System.Windows.Controls;
using System.Windows;

namespace JalsaLia.UI.Core.Controls
{
    /// <summary>
    /// UnDefined comes first, so default(SortOrder) is UnDefined, not None.
    /// </summary>
    public enum SortOrder
    { 
        /// <summary>
        /// 未定義
        /// </summary>
        UnDefined,

        /// <summary>
        /// ソート無し
        /// </summary>
        None,

        /// <summary>
        /// 昇順。1 から 9、A から Z、古いものから新しいもの。
        /// </summary>
        Asc,

        /// <summary>
        /// 降順。9 から 1、Z から A、新しいものから古いもの。
        /// </summary>
        Desc 
    }

    /// <summary>
    /// default(TriState) is UnDefined, not False.
    /// </summary>
    public enum TriState
    { 
        /// <summary>
        /// 未定義
        /// </summary>
        UnDefined,

        /// <summary>
        /// 真
        /// </summary>
        True, 

        /// <summary>
        /// 偽
        /// </summary>
        False 
    }


    /// <summary>
    /// default(WidthUnit) is UnDefined.
    /// </summary>
    public enum WidthUnit
    {

        /// <summary>
        /// 未定義
        /// </summary>
        UnDefined,

        Auto,
        Pixel,
        SizeToCells,
        SizeToHeader,
        Star
    }

}
