/*
 * Keeps per-column display settings for a data grid: a current set keyed by column key, a default
 * set, and a list of default sort entries. ColumnSettingData loads or saves the current set as a
 * flat key-value bag. In that bag each column has entries named after its key with suffixes such
 * as .DisplayIndex and .Width, and one "|ColumnKeys|" entry lists all the keys. Defaults come
 * either from items registered with AddDefaultSetting or from the ColumnSettingDataDefault bag.
 * ResetSettings copies the defaults into the current set, and MergeSettings reconciles a loaded
 * current set with the registered defaults. Unset values use the MinValue and UnDefined sentinels
 * of the item class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TalbeRel;
using TalbeRel.Logging;

namespace JalsaLia.UI.Core.Controls
{
  public class DataGridColumnSetting
  {
    /// <summary>
    /// Shared by every instance, and used only to record warnings and information while a settings
    /// bag is parsed.
    /// </summary>
    private static ILog Log = Logger.GetLog(typeof(DataGridColumnSetting));

    public DataGridColumnSetting()
    {
      // All three collections start empty, so ExistsCurrentData and IsDefaultInitialized return
      // false until settings are loaded or registered.
      CurrentColumnSetting = new Dictionary<string, DataGridColumnSettingItem>();
      DefaultColumnSetting = new Dictionary<string, DataGridColumnSettingItem>();
      DefaultSortSetting = new List<DataGridSortSettingItem>();
    }

    /// <summary>
    /// Filled only by AddDefaultSetting, and read by MergeSettings and by ResetSettings when no
    /// default bag is set.
    /// </summary>
    private Dictionary<string, DataGridColumnSettingItem> DefaultColumnSetting { get; set; }
    /// <summary>
    /// Items are held by reference, so a caller holding an item from GetSetting or from the ordered
    /// list sees later changes to it, and the settings see the caller's changes.
    /// </summary>
    private Dictionary<string, DataGridColumnSettingItem> CurrentColumnSetting { get; set; }
    private List<DataGridSortSettingItem> DefaultSortSetting { get; set; }

    public Boolean ExistsCurrentData()
    {
      return (CurrentColumnSetting.Count > 0);
    }
    public Boolean IsDefaultInitialized()
    {
      return (DefaultColumnSetting.Count > 0);
    }

    /// <summary>
    /// Throws instead of returning null in three cases: an empty key, a key that is not registered,
    /// or a null item stored under the key.
    /// </summary>
    public DataGridColumnSettingItem GetSetting(String key)
    {
      if (String.IsNullOrEmpty(key))
      { throw new ApplicationException("列情報のキーが指定されていない"); }

      if (!CurrentColumnSetting.ContainsKey(key))
      { throw new ApplicationException(String.Format("指定された列情報のキー{0}が未登録", key)); }

      DataGridColumnSettingItem setting = CurrentColumnSetting[key];

      if (setting == null)
      { throw new ApplicationException(String.Format("指定された列情報のキー{0}に対応する情報がない", key)); }

      return setting;
    }

    /// <summary>
    /// 全ての列のソート順をクリア
    /// </summary>
    public void ClearSortOrder()
    {
      foreach (DataGridColumnSettingItem setting in CurrentColumnSetting.Values)
      {
        // Sets None rather than UnDefined, so ExistsUserSortColumn returns false afterwards.
        setting.SortOrder = SortOrder.None;
      }
    }

    public Boolean ExistsUserSortColumn()
    {
      foreach (DataGridColumnSettingItem setting in CurrentColumnSetting.Values)
      {
        // Any value other than None counts, including UnDefined, so a column whose sort order was
        // missing from the bag makes this return true.
        if (!SortOrder.None.Equals(setting.SortOrder))
        { return true; }
      }

      return false;
    }

    public List<DataGridColumnSettingItem> GetSettingListOrderbyIndex()
    {
      // Builds a new list, so sorting it leaves the dictionary untouched, but the items are the
      // same objects. Columns with an unset index (Int32.MinValue) sort first, and List.Sort is
      // not stable, so tied indexes may come back in any order.
      List<DataGridColumnSettingItem> list = CurrentColumnSetting.Values.ToList();
      list.Sort((x, y) => x.DisplayIndex.CompareTo(y.DisplayIndex));
      return list;
    }

    /// <summary>
    /// When this bag is set, the ColumnSettingData setter takes its column list and per-column
    /// fallbacks from it, and ResetSettings reapplies it instead of the registered defaults.
    /// </summary>
    public IKVBag ColumnSettingDataDefault
    {
      get;
      set;
    }

    public IKVBag ColumnSettingData
    {
      get
      {
        // Example: a column "Name" at index 2 yields "Name.DisplayIndex"="2", "Name.Width" and so
        // on. With columns Name and Age, the key list becomes "Name,Age" in the dictionary's
        // enumeration order.
        IKVBag ret = new KVBag();
        var keyNames = new List<string>();
        foreach (DataGridColumnSettingItem setting in CurrentColumnSetting.Values)
        {
          keyNames.Add(setting.ColumnKey);
          ret.Add(setting.ColumnKey + ".DisplayIndex", setting.DisplayIndex.ToString());
          ret.Add(setting.ColumnKey + ".DisplayName", setting.DisplayName);
          // Numbers are written in the current culture's format, which matches the CurrentCulture
          // parsing in the setter.
          ret.Add(setting.ColumnKey + ".Width", setting.Width.ToString());
          ret.Add(setting.ColumnKey + ".WidthUnit", setting.WidthUnit.ToString());
          ret.Add(setting.ColumnKey + ".Visible", setting.Visible.ToString());
          ret.Add(setting.ColumnKey + ".SortOrder", setting.SortOrder.ToString());
        }
        var keyNamesStr = String.Join(",", keyNames.ToArray());
        ret.Add("|ColumnKeys|", keyNamesStr);
        return ret;
      }
      set
      {
        // The set is cleared first, so any early return below leaves it empty.
        CurrentColumnSetting.Clear();
        String columnNames = null;
        if (this.ColumnSettingDataDefault != null)
        {
          // The && short-circuits. When the default bag holds a key list, that list is used and
          // the one in value is never read; value's list is used only when the default bag has
          // none.
          if (!this.ColumnSettingDataDefault.GetValue("|ColumnKeys|", out columnNames) && !value.GetValue("|ColumnKeys|", out columnNames))
          {
            return;
          }
        }
        else
        {
          if (!value.GetValue("|ColumnKeys|", out columnNames))
          {
            return;
          }
        }

        if (String.IsNullOrEmpty(columnNames))
        {
          return;
        }

        // Empty entries, such as the one after a trailing comma in "A,B,", are skipped and logged
        // as information.
        String[] splittedKeys = columnNames.Split(new char[] { ',' });
        foreach (String columnName in splittedKeys)
        {
          // Reset for each column, so a fallback to the default bag applies only to the column
          // being read.
          IKVBag sourceBag = value;
          if (String.IsNullOrEmpty(columnName))
          {
            Log.Write(LogSeverity.Information, "列名がないため列定義を追加しませんでした");
            continue;
          }

          String displayIndex;
          // DisplayIndex decides the source. If value lacks it but the default bag has it, every
          // remaining field of this column is read from the default bag, even fields that value
          // does contain.
          if (!sourceBag.GetValue(columnName + ".DisplayIndex", out displayIndex))
          {
            if (this.ColumnSettingDataDefault != null && this.ColumnSettingDataDefault.GetValue(columnName + ".DisplayIndex", out displayIndex))
            { sourceBag = this.ColumnSettingDataDefault; }
            else
            {
              displayIndex = System.Int32.MinValue.ToString();
              Log.Write(LogSeverity.Warning, String.Format("列インデックスが定義ファイルに指定されていない:{0}", columnName + ".DisplayIndex"));
            }
          }

          int idisplayIndex;
          // NumberStyles.None accepts digits only, with no sign or spaces. A stored "-2147483648"
          // therefore also fails here and ends as Int32.MinValue, the same unset value.
          if (!System.Int32.TryParse(displayIndex, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.CurrentCulture, out idisplayIndex))
          {
            idisplayIndex = System.Int32.MinValue;
            Log.Write(LogSeverity.Warning, String.Format("設定ファイルで指定された列インデックスが数値に変換できない:{0}", displayIndex));
          }

          String displayName;
          if (!sourceBag.GetValue(columnName + ".DisplayName", out displayName))
          {
            displayName = null;
            Log.Write(LogSeverity.Warning, String.Format("列インデックスが定義ファイルに指定されていない:{0}", columnName + ".DisplayName"));
          }

          String width;
          if (!sourceBag.GetValue(columnName + ".Width", out width))
          {
            width = System.Double.MinValue.ToString();
            Log.Write(LogSeverity.Warning, String.Format("列幅が定義ファイルに指定されていない:{0}", columnName + ".Width"));
          }

          Double dwidth;
          // Only a decimal point is allowed, so signs, exponents and group separators fail. The
          // Double.MinValue written by the getter therefore reads back as Double.MinValue through
          // this fallback.
          if (!System.Double.TryParse(width, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CurrentCulture, out dwidth))
          {
            dwidth = System.Double.MinValue;
            Log.Write(LogSeverity.Warning, String.Format("設定ファイルで指定された列幅が数値に変換できない:{0}", width));
          }

          String widthUnitStr = null;
          if (!sourceBag.GetValue(columnName + ".WidthUnit", out widthUnitStr))
          {
            widthUnitStr = WidthUnit.UnDefined.ToString();
            Log.Write(LogSeverity.Warning, String.Format("列幅種別が定義ファイルに指定されていない:{0}", columnName + ".WidthUnit"));
          }

          UI.Core.Controls.WidthUnit widthUnit = WidthUnit.UnDefined;
          // Names are matched by exact, case-sensitive comparison with the enum names, and any
          // other text becomes UnDefined.
          if (WidthUnit.Auto.ToString().Equals(widthUnitStr))
          {
            widthUnit = WidthUnit.Auto;
          }
          else if (WidthUnit.Pixel.ToString().Equals(widthUnitStr))
          {
            widthUnit = WidthUnit.Pixel;
          }
          else if (WidthUnit.SizeToCells.ToString().Equals(widthUnitStr))
          {
            widthUnit = WidthUnit.SizeToCells;
          }
          else if (WidthUnit.SizeToHeader.ToString().Equals(widthUnitStr))
          {
            widthUnit = WidthUnit.SizeToHeader;
          }
          else if (WidthUnit.Star.ToString().Equals(widthUnitStr))
          {
            widthUnit = WidthUnit.Star;
          }
          else
          {
            widthUnit = WidthUnit.UnDefined;
            Log.Write(LogSeverity.Warning, String.Format("設定ファイルで指定された列幅種別が変換できない:{0}", widthUnitStr));
          }

          String visibleStr;
          if (!sourceBag.GetValue(columnName + ".Visible", out visibleStr))
          {
            visibleStr = TriState.UnDefined.ToString();
            Log.Write(LogSeverity.Warning, String.Format("列表示状態が定義ファイルに指定されていない:{0}", columnName + ".Visible"));
          }

          TriState visible = TriState.UnDefined;
          if (TriState.True.ToString().Equals(visibleStr))
          {
            visible = TriState.True;
          }
          else if (TriState.False.ToString().Equals(visibleStr))
          {
            visible = TriState.False;
          }
          else
          {
            // Unlike the other fields, an unrecognised visibility value is not logged.
            visible = TriState.UnDefined;
          }

          String sortOrderStr = null;
          if (!sourceBag.GetValue(columnName + ".SortOrder", out sortOrderStr))
          {
            sortOrderStr = SortOrder.UnDefined.ToString();
            Log.Write(LogSeverity.Warning, String.Format("ソート順が定義ファイルに指定されていない:{0}", columnName + ".SortOrder"));
          }

          UI.Core.Controls.SortOrder sortOrder = UI.Core.Controls.SortOrder.UnDefined;
          if (UI.Core.Controls.SortOrder.Asc.ToString().Equals(sortOrderStr))
          {
            sortOrder = UI.Core.Controls.SortOrder.Asc;
          }
          else if (UI.Core.Controls.SortOrder.Desc.ToString().Equals(sortOrderStr))
          {
            sortOrder = UI.Core.Controls.SortOrder.Desc;
          }
          else if (UI.Core.Controls.SortOrder.None.ToString().Equals(sortOrderStr))
          {
            sortOrder = UI.Core.Controls.SortOrder.None;
          }
          else
          {
            sortOrder = UI.Core.Controls.SortOrder.UnDefined;
            Log.Write(LogSeverity.Warning, String.Format("設定ファイルで指定されたソート順が真偽値に変換できない:{0}", sortOrderStr));
          }

          DataGridColumnSettingItem dgci = new DataGridColumnSettingItem();
          dgci.ColumnKey = columnName;
          dgci.DisplayIndex = idisplayIndex;
          dgci.DisplayName = displayName;
          dgci.Width = dwidth;
          dgci.WidthUnit = widthUnit;
          dgci.Visible = visible;
          dgci.SortOrder = sortOrder;

          // When a key appears twice in the list, the first occurrence is kept and later ones are
          // only logged.
          if (CurrentColumnSetting.ContainsKey(columnName))
          {
            Log.Write(LogSeverity.Warning, String.Format("ColumnName:{0}が既存の列と重複するため列定義を追加しませんでした", columnName));
          }
          else
          {
            CurrentColumnSetting.Add(columnName, dgci);
          }
        }
      }
    }

    /// <summary>
    /// Throws on a null item, an empty key or a duplicate key. The item itself is stored, not a
    /// copy.
    /// </summary>
    public void AddDefaultSetting(DataGridColumnSettingItem setting)
    {
      if (setting == null)
      { throw new ApplicationException("列情報が指定されていない"); }

      String key = setting.ColumnKey;

      if (String.IsNullOrEmpty(key))
      { throw new ApplicationException("列情報にキーがない"); }

      if (DefaultColumnSetting.ContainsKey(key))
      { throw new ApplicationException(String.Format("ColumnName:{0}が既存の列と重複するため初期化できません", key)); }

      DefaultColumnSetting.Add(key, setting);
    }

    public void ResetSettings()
    {
      // The default bag is passed to the setter, so it serves as both source and fallback and
      // every field comes from it.
      if( this.ColumnSettingDataDefault != null )
      {
        this.ColumnSettingData = this.ColumnSettingDataDefault;
        return;
      }
      CurrentColumnSetting.Clear();

      
      foreach (DataGridColumnSettingItem setting in DefaultColumnSetting.Values)
      {
        // Each default is cloned, so later edits to current items leave the registered defaults
        // unchanged.
        DataGridColumnSettingItem clone = new DataGridColumnSettingItem(setting);

        String key = clone.ColumnKey;
        if (String.IsNullOrEmpty(key))
        { throw new ApplicationException("列情報にキーがない"); }

        CurrentColumnSetting.Add(key, clone);
      }
    }
    

    public void AddDefaultSort(DataGridSortSettingItem setting)
    {
      DefaultSortSetting.Add(setting);
    }
    public List<DataGridSortSettingItem> GetDefaultSortList()
    {
      // Returns the internal list itself, so a caller that modifies it changes the defaults.
      return DefaultSortSetting;
    }

    /// <summary>
    /// 現在値とデフォルト値をマージして更新する。
    /// 現在値にデフォルト値の情報が取り込まれる。
    /// </summary>
    public void MergeSettings()
    {
      // The keys are copied to a list first, because removing entries from a dictionary while
      // enumerating its keys throws.
      var currentNames = CurrentColumnSetting.Keys.ToList();
      foreach (String name in currentNames)
      {
        if (!DefaultColumnSetting.ContainsKey(name))
        {
          CurrentColumnSetting.Remove(name);
        }
      }

      // Renumbers the remaining columns 0..n-1 in their current order. For example, indexes 3, 7
      // and 9 become 0, 1 and 2, and an unset Int32.MinValue index sorts first and becomes 0.
      List<DataGridColumnSettingItem> list = CurrentColumnSetting.Values.ToList();
      list.Sort((x, y) => x.DisplayIndex.CompareTo(y.DisplayIndex));
      int displayIndex = 0;
      foreach (DataGridColumnSettingItem setting in list)
      {
        setting.DisplayIndex = displayIndex++;
      }

      List<DataGridColumnSettingItem> defaultList = DefaultColumnSetting.Values.ToList();
      // Defaults are walked in ascending index order, so each insertion has shifted later columns
      // before the next default is placed.
      defaultList.Sort((x, y) => x.DisplayIndex.CompareTo(y.DisplayIndex));
      foreach (DataGridColumnSettingItem setting in defaultList)
      {
        String name = setting.ColumnKey;
        if (CurrentColumnSetting.ContainsKey(name))
        {
          DataGridColumnSettingItem currentItem = CurrentColumnSetting[name];
          // For an existing column, only fields still at their unset sentinel take the default,
          // and then the item's width rules apply. The renumbered DisplayIndex is never unset
          // here, so it is kept.
          currentItem.UpdateDefaultValue(setting);
        }
        else
        {
          List<DataGridColumnSettingItem> currentList = GetSettingListOrderbyIndex();
          // A missing column is inserted at the default's index, and every current column at or
          // after that index moves up by one. Example: current A=0, B=1 and default C at index 1
          // give A=0, C=1, B=2.
          int insertIndex = setting.DisplayIndex;
          AdjustDisplayIndex(insertIndex, currentList);
          DataGridColumnSettingItem newItem = new DataGridColumnSettingItem(setting);
          CurrentColumnSetting.Add(name, newItem);
        }
      }
    }

    /// <summary>
    /// Changes the items in place; the list only serves to reach them.
    /// </summary>
    private void AdjustDisplayIndex(int displayIndex, List<DataGridColumnSettingItem> list)
    {
      foreach (DataGridColumnSettingItem setting in list)
      {
        if (setting.DisplayIndex >= displayIndex)
        {
          setting.DisplayIndex++;
        }
      }
    }

    /// <summary>
    /// Linear scan that reports whether any item already has the given index.
    /// </summary>
    private Boolean ExistsDisplayIndex(int displayIndex, List<DataGridColumnSettingItem> list)
    {
      foreach (DataGridColumnSettingItem setting in list)
      {
        if (setting.DisplayIndex == displayIndex)
        {
          return true;
        }
      }
      return false;
    }
  }
}
