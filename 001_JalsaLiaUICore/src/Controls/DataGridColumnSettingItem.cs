/*
 * Holds one grid column's display settings and merges them with a default item. The constructors
 * and UpdateDefaultValue share one convention: null, Int32.MinValue, Double.MinValue and the
 * UnDefined enum values mean "not set". Only unset fields take the default's value, and then the
 * width unit and width are reconciled as a pair.
 */
using System;
using System.Linq;
using System.Text;

namespace JalsaLia.UI.Core.Controls
{
  public class DataGridColumnSettingItem
  {
    /// <summary>
    /// Every field starts at its unset sentinel, which lets UpdateDefaultValue tell a missing value
    /// from a set one.
    /// </summary>
    public DataGridColumnSettingItem()
    {
      ColumnKey = null;
      DisplayName = null;
      DisplayIndex = System.Int32.MinValue;
      Width = System.Double.MinValue;
      WidthUnit = UI.Core.Controls.WidthUnit.UnDefined;
      Visible = TriState.UnDefined;
      SortOrder = UI.Core.Controls.SortOrder.UnDefined;
    }
    /// <summary>
    /// Copies all seven fields, keeping current items separate from default items.
    /// </summary>
    public DataGridColumnSettingItem(DataGridColumnSettingItem other)
    {
      this.ColumnKey = other.ColumnKey;
      this.DisplayName = other.DisplayName;
      this.DisplayIndex = other.DisplayIndex;
      this.Width = other.Width;
      this.WidthUnit = other.WidthUnit;
      this.Visible = other.Visible;
      this.SortOrder = other.SortOrder;
    }

    public String ColumnKey { get; set; }
    public String DisplayName { get; set; }
    public int DisplayIndex { get; set; }
    public Double Width { get; set; }
    public UI.Core.Controls.WidthUnit WidthUnit { get; set; }
    public TriState Visible { get; set; }
    public UI.Core.Controls.SortOrder SortOrder { get; set; }

    /// <summary>
    /// デフォルトのユーザー設定に現在値をマージして更新する。
    /// </summary>
    /// <param name="other"></param>
    public void UpdateDefaultValue(DataGridColumnSettingItem other)
    {
      // Each check fills a field only while it still holds its sentinel, so values already set
      // survive.
      if (ColumnKey == null)
      {
        ColumnKey = other.ColumnKey;
      }
      if (DisplayName == null)
      {
        DisplayName = other.DisplayName;
      }
      if (DisplayIndex == System.Int32.MinValue)
      {
        DisplayIndex = other.DisplayIndex;
      }
      if (Width == System.Double.MinValue)
      {
        Width = other.Width;
      }
      if (WidthUnit == UI.Core.Controls.WidthUnit.UnDefined)
      {
        WidthUnit = other.WidthUnit;
      }
      if (Visible == TriState.UnDefined)
      {
        Visible = other.Visible;
      }
      if (SortOrder == UI.Core.Controls.SortOrder.UnDefined)
      {
        SortOrder = other.SortOrder;
      }

      MergeWidthSetting(other);
    }

    private void MergeWidthSetting(DataGridColumnSettingItem other)
    {
      // Width and unit always change together. Equal units keep the current pair, and if exactly
      // one side is Star, the default's pair is taken. If the units differ and neither is Star, a
      // current Pixel pair is kept, and in every other case the default's pair is taken.
      if (WidthUnit == other.WidthUnit)
      {
        // 単位が同じなら無視
      }
      else if (WidthUnit != UI.Core.Controls.WidthUnit.Star && other.WidthUnit == UI.Core.Controls.WidthUnit.Star)
      {
        // 相手が★ならOK
        WidthUnit = other.WidthUnit;
        Width = other.Width;
      }
      else if (WidthUnit == UI.Core.Controls.WidthUnit.Star && other.WidthUnit != UI.Core.Controls.WidthUnit.Star)
      {
        WidthUnit = other.WidthUnit;
        Width = other.Width;
      }
      else
      {
        if (WidthUnit == UI.Core.Controls.WidthUnit.Pixel)
        {
          // 絶対指定を強制
        }
        else
        {
          if (other.WidthUnit == UI.Core.Controls.WidthUnit.Pixel)
          {
            WidthUnit = other.WidthUnit;
            Width = other.Width;
          }
          else
          {
            WidthUnit = other.WidthUnit;
            Width = other.Width;
          }
        }
      }
    }
    /// <summary>
    /// Lists every field in a fixed "DataGridColumnSetting{Field=value;...}" form for log output.
    /// </summary>
    public override String ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("DataGridColumnSetting{");
      sb.Append(String.Format("ColumnKey={0};", ColumnKey));
      sb.Append(String.Format("DisplayName={0};", DisplayName));
      sb.Append(String.Format("DisplayIndex={0};", DisplayIndex));
      sb.Append(String.Format("Width={0};", Width));
      sb.Append(String.Format("WidthUnit={0};", WidthUnit));
      sb.Append(String.Format("Visible={0};", Visible));
      sb.Append(String.Format("SortOrder={0};", SortOrder));
      sb.Append("}");
      return sb.ToString();
    }
  }
}
