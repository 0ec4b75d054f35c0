/*
 * Attaches column-layout persistence and a show/hide column menu to a WPF DataGrid through the
 * SettingData attached property. Setting the property runs OnDataPropertyChanged, which installs
 * the header context menu and subscribes to the grid's Loaded, mouse-capture, Sorting and
 * ColumnReordered events. On Loaded, the grid's declared columns and sort descriptions are
 * recorded as defaults in the DataGridColumnSetting, merged, and applied back to the columns.
 * After that, user actions write widths, display order, sort direction and visibility into that
 * same settings object. Columns and settings entries are matched only by the ColumnName attached
 * value, so every column needs a non-empty one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using TalbeRel.Logging;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace JalsaLia.UI.Core.Controls
{
	/// <summary>
	/// DataGridに設定情報と各種範囲付き変更検知を割り当てるAttached受け取りプロパティ
	/// 参考資料:WPF_ToolKit_Sample_DataGridUserPreference
	/// </summary>
	public class DataGridColumnSettingHelper : DependencyObject
	{
        /// <summary>
        /// Shared logger for the handlers below; each catch block writes the exception here before
        /// showing the message box.
        /// </summary>
        static private ILog Log = Logger.GetLog(typeof(DataGridColumnSettingHelper));

        /// <summary>
        /// 列情報対象プロパティ
        /// </summary>
        public static readonly DependencyProperty SettingDataProperty =
            DependencyProperty.RegisterAttached
            (
              "SettingData",
              typeof(DataGridColumnSetting),
              typeof(DataGridColumnSettingHelper),
              new PropertyMetadata(new DataGridColumnSetting(), OnDataPropertyChanged)
            );

        /// <summary>
        /// コンテキストメニューを開く処理
        /// </summary>
        /// <param name="dg"></param>
        public static void OpenContextMenu(DataGrid dg)
        {
            // Opens the column menu from code. The menu is taken from the header presenter if the
            // template has been applied, otherwise from the ContextMenu setter that
            // OnDataPropertyChanged put into ColumnHeaderStyle. PlacementTarget is set to the grid
            // because ContextMenu_Opened and MenuItem_Click find the grid by walking up from it.
            ContextMenu menu = null;

            DataGridColumnHeadersPresenter header = GetColumnHeaderPresenter(dg);

            if (header != null)
            {
                menu = header.ContextMenu;
            }

            //ヘッダにコンテキストメニューがない場合、ヘッダスタイルから取得する
            if (menu == null)
            {
                Style headerStyle = dg.ColumnHeaderStyle;
                if(headerStyle != null && headerStyle.Setters != null)
                {
                    // The first setter for ContextMenuProperty whose value is a ContextMenu wins;
                    // setters of other kinds, such as EventSetter, fail the cast and are skipped.
                    foreach (SetterBase sb in headerStyle.Setters)
                    {
                        Setter setter = sb as Setter;
                        if (setter != null)
                        {
                            if (object.Equals(setter.Property, FrameworkElement.ContextMenuProperty))
                            {
                                //コンテキストメニュー設定
                                menu = setter.Value as ContextMenu;
                                if (menu != null) break;
                            }
                        }
                    }
                }
            }

            //コンテキストメニューの配置
            if (menu != null)
            {
                // The placement target is the object that defines the coordinate
                // system for the ContextMenu.
                menu.PlacementTarget = dg;

                // Open the menu.
                menu.IsOpen = true;
            }
        }

		/// <summary>
		/// 列情報対象プロパティ取得
		/// </summary>
		/// <param name="dpo"></param>
		/// <returns></returns>
		public static DataGridColumnSetting GetSettingData(DependencyObject dpo)
		{
			// Returns the shared default instance when nothing was set on this object, and null
			// only if null was set explicitly.
			return (DataGridColumnSetting)dpo.GetValue(SettingDataProperty);
		}

		/// <summary>
		/// 列情報対象プロパティ設定
		/// </summary>
		/// <param name="dpo"></param>
		/// <param name="value"></param>
		public static void SetSettingData(DependencyObject dpo, DataGridColumnSetting value)
		{
			dpo.SetValue(SettingDataProperty, value);
		}

		/// <summary>
		/// DataGridのSettingDataプロパティが設定されたときに呼ばれるハンドラ
		/// </summary>
		/// <param name="dpo"></param>
		/// <param name="e"></param>
		private static void OnDataPropertyChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
		{
			// Builds a fresh ContextMenu for this grid and hangs it on the column headers. It goes
			// directly on the header presenter if the visual tree already exists; otherwise it
			// goes through ColumnHeaderStyle, because before the template is applied there is no
			// presenter to hold it.
			try
			{
				if (!(dpo is DataGrid))
				{
					throw new ApplicationException("プロパティがDataGridに割り当てられていない");
				}

				DataGrid grid = (DataGrid)dpo;
				

				// This handler adds the ContextMenu to the elements.
				ContextMenu menu = new ContextMenu();
				// The menu starts empty here because the Opened handler rebuilds its items from
				// the current settings every time it opens.
				menu.Opened +=new RoutedEventHandler(ContextMenu_Opened);
				// MenuItem.ClickEvent bubbles, so one handler on the menu receives clicks from
				// every item added later; sender is then the ContextMenu and e.Source is the
				// clicked item.
				menu.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(MenuItem_Click));
				DataGridColumnHeadersPresenter header = GetColumnHeaderPresenter(grid);
				if (header != null)
				{
					//表示済みならば、直接コンテキストメニューを設定
					header.ContextMenu = menu;
				}
				else
				{
					// A null style gets a new header style, and an unsealed style is extended in
					// place. A sealed style, such as one already applied, cannot take setters, so
					// initialization fails.
					if (grid.ColumnHeaderStyle == null)
					{
                        //新規にスタイルを作成し、コンテキストメニューを含むスタイルを設定する
						Style headerStyle = new Style(typeof(DataGridColumnHeader));
						grid.ColumnHeaderStyle = headerStyle;
						Setter setter = new Setter(FrameworkElement.ContextMenuProperty, menu);
						headerStyle.Setters.Add(setter);
					}
					else if (!grid.ColumnHeaderStyle.IsSealed)
					{
						//スタイルが書き込み可能ならば、コンテキストメニューをスタイルに追加する
						Setter setter = new Setter(FrameworkElement.ContextMenuProperty, menu);
						grid.ColumnHeaderStyle.Setters.Add(setter);
					} 
					else
					{
						//ヘッダにもコンテキストメニューを置けなければ、もうどうしようもない…
						throw new ApplicationException("コンテキストメニューの初期化に失敗しました");
					}
				}

				//Loadedイベントにハンドラ追加
				grid.Loaded -= new RoutedEventHandler(DataGrid_Loaded);
				// Each subscription is removed first so that setting the property again on the
				// same grid does not attach the static handler twice; removing a delegate that is
				// not attached does nothing.
				grid.Loaded += new RoutedEventHandler(DataGrid_Loaded);

				//IsMouseCaptureWithinChangedイベントにハンドラ追加
				grid.IsMouseCaptureWithinChanged -= new DependencyPropertyChangedEventHandler(DataGrid_IsMouseCaptureWithinChanged);
				grid.IsMouseCaptureWithinChanged += new DependencyPropertyChangedEventHandler(DataGrid_IsMouseCaptureWithinChanged);

				//ソート変更時にハンドラ追加
				grid.Sorting -= new DataGridSortingEventHandler(DataGrid_Sorting);
				grid.Sorting += new DataGridSortingEventHandler(DataGrid_Sorting);

				//カラム配置変更時にハンドラ追加
				grid.ColumnReordered -= new EventHandler<DataGridColumnEventArgs>(DataGrid_ColumnReordered);
				grid.ColumnReordered += new EventHandler<DataGridColumnEventArgs>(DataGrid_ColumnReordered);
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				MessageBox.Show("エラーが発生しました:\n\n" + ex.Message, "エラー");
			}
		}

        /// <summary>
        /// ビジュアルツリーから列ヘッダのプレゼンタを取得する
        /// </summary>
        /// <param name="d_obj"></param>
        /// <returns></returns>
        private static DataGridColumnHeadersPresenter GetColumnHeaderPresenter(DependencyObject d_obj)
        {
            // Depth-first search of the visual tree below the object, returning the first
            // presenter found. It returns null before the grid's template has been applied, which
            // is why OnDataPropertyChanged falls back to the header style.
            int count = VisualTreeHelper.GetChildrenCount(d_obj);

            for (int i = 0; i < count; i++)
            {
                DependencyObject elem = VisualTreeHelper.GetChild(d_obj, i);

                if (elem is DataGridColumnHeadersPresenter)
                {
                    return (DataGridColumnHeadersPresenter)elem;
                }

                DataGridColumnHeadersPresenter r = GetColumnHeaderPresenter(elem);
                if (r != null) return r;
            }

            return null;
        }

        /// <summary>
        /// DataGridのLoadedイベント時のイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private static void DataGrid_Loaded(object sender, RoutedEventArgs e)
		{
			// Records the grid's declared column layout as the defaults, merges them with the
			// settings and applies the result. Loaded can fire more than once, for example when
			// the grid is re-added to the tree, so the later early return keeps defaults from
			// being collected twice.
			try
			{
				if(sender == null)
				{
					throw new ApplicationException("DataGridの取得に失敗");
				}
				if (!(sender is DataGrid))
				{
					throw new ApplicationException("DataGrid取得に失敗");
				}

				DataGrid d = (DataGrid)sender;

                //列情報未初期化ならば処理しない
                if (d.Columns.Count == 0)
                {
                    return;
                }
                else if (d.Columns[0].DisplayIndex < 0)
                {
                    // A column's DisplayIndex stays -1 until the grid has placed it; only the
                    // first column is checked here, and the loop below checks the rest.
                    return;
                }

                DataGridColumnSetting data = GetSettingData(d);

				if (data == null)
                {
					throw new ApplicationException("列情報設定取得失敗");
				}

				//列情報設定がすでに初期化されているならば処理しない
				if (data.IsDefaultInitialized()) return;
	
				// Starts at -1 so the first increment gives 0. It is the column's position in
				// Columns and is used only in the error messages.
				long colOrder = -1;
				foreach (DataGridColumn col in d.Columns)
				{
					colOrder++;

					// A column without a header (e.g. a checkbox column) records an empty name.
					string displayName = col.Header == null ? string.Empty : col.Header.ToString();	//表示名
					string sortKey = col.SortMemberPath;		//ソートキー
					int displayIndex = col.DisplayIndex;		//インデックス
					// For Auto or size-to widths, Value is the DataGridLength's stored number, not
					// a pixel size. WidthUnit keeps the unit so ApplyColumnSetting can rebuild the
					// same length.
					double colWidth = col.Width.Value;			//表示幅
					WidthUnit colWidthUnit = GetWidthUnitFromDataGridLength(col.Width);	//幅の単位
					Visibility displayState = col.Visibility;	//表示状態
					ListSortDirection? sortOrderBase = col.SortDirection;	//ソート順
					// ColumnName is the key that ties this column to its settings entry. A missing
					// one throws and ends default collection for the remaining columns and the
					// sort list.
					string colKey = (string)(col.GetValue(DataGridColumnAttribute.ColumnNameProperty));	//列名

					if (string.IsNullOrEmpty(colKey))
					{
						throw new ApplicationException(string.Format("インデックス{0}の列にColumnNameの設定がないため初期化できません", colOrder));
					}

                    // Hidden and Collapsed both record False; only Visible records True.
                    TriState visibility = TriState.False;
                    if (displayState == Visibility.Visible)
                    {
                        visibility = TriState.True;
                    }

                    // SortDirection maps null to None, Ascending to Asc and Descending to Desc.
                    SortOrder sortOrder = SortOrder.None;
                    if (sortOrderBase != null)
                    {
                        if (sortOrderBase == System.ComponentModel.ListSortDirection.Ascending)
                        {
                            sortOrder = SortOrder.Asc;
                        }
                        if (sortOrderBase == System.ComponentModel.ListSortDirection.Descending)
                        {
                            sortOrder = SortOrder.Desc;
                        }
                    }

                    // The earlier guard covered only the first column; every column must have a
                    // placed display index before it is recorded.
                    if (displayIndex < 0)
                    {
                        throw new ApplicationException(string.Format("インデックス{0}の列のDisplayIndexが初期化されていないため処理できません", colOrder));
                    }

                    //デフォルトの列情報構築
                    DataGridColumnSettingItem item = new DataGridColumnSettingItem();

                    item.ColumnKey		= colKey;
					item.DisplayName	= displayName;
					item.DisplayIndex	= displayIndex;
					item.Width			= colWidth;
					item.WidthUnit		= colWidthUnit;
                    item.Visible        = visibility;
                    item.SortOrder      = sortOrder;

					// Items are added in Columns order, with display index, width, visibility and
					// sort taken as they are at load.
					data.AddDefaultSetting(item);
				}

				//ソート順情報
				foreach (SortDescription sd in d.Items.SortDescriptions)
				{
					// Sort descriptions present at load become the default sort list in their
					// existing order, so the first stays the primary key. Direction has only two
					// values, so every entry gets Asc or Desc.
					string propName = sd.PropertyName;
					SortOrder sort;
					if (sd.Direction == ListSortDirection.Ascending)
					{
						sort = SortOrder.Asc;
					}
					else
					{
						sort = SortOrder.Desc;
					}

					DataGridSortSettingItem item = new DataGridSortSettingItem();

					item.ColumnName = propName;
					item.SortOrder = sort;

					data.AddDefaultSort(item);
				}

				// Merging runs after both default lists are complete and before ApplyColumnSetting
				// reads the settings back.
				data.MergeSettings();

				//処理順注意（ApplyにてDisplayIndex昇順でソートを実施するため）
				ApplyColumnSetting(d, data);

				//列情報初期化後に動作するイベントを登録
				d.TargetUpdated -= new EventHandler<DataTransferEventArgs>(DataGrid_TargetUpdated);
				// Subscribed only after the settings exist, because the handler reapplies them.
				// TargetUpdated is raised only for bindings on the grid that have
				// NotifyOnTargetUpdated set.
				d.TargetUpdated += new EventHandler<DataTransferEventArgs>(DataGrid_TargetUpdated);
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				MessageBox.Show("エラーが発生しました:\n\n" + ex.Message, "エラー");
			}
		}

		/// <summary>
		/// DataGridカラムに列設定情報を反映する
		/// </summary>
		/// <param name="grid"></param>
		/// <param name="data"></param>
		private static void ApplyColumnSetting(DataGrid grid, DataGridColumnSetting data)
		{
			// Pushes each column's stored display index, visibility, width and sort direction onto
			// the grid. It then replaces the sort with the default list when no column holds a
			// user sort. Each Asc or Desc column clears SortDescriptions before adding its own, so
			// after the loop only the last such column in Columns order is sorted on. Example:
			// settings A=Asc, B=None, C=Desc leave a single descending description on C's
			// SortMemberPath.
			try
			{
				foreach (DataGridColumn col in grid.Columns)
				{
                    //VerIn[1.4] ソート順改修対応にて表示インデックスのみで判断するのはもうだめなので修正
                    DataGridColumnSettingItem setting = GetSettingItemFromColumn(data, col);
               

					col.DisplayIndex = setting.DisplayIndex;

                    //表示状態の設定
                    if (setting.Visible == TriState.True)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Any value other than True collapses the column, so it takes no layout
                        // space.
                        col.Visibility = Visibility.Collapsed;
                    }

                    //サイズの単位取得
                    DataGridLengthUnitType sizeUnit = GetUnitTypeFromWidthUnit(setting.WidthUnit);
                    //サイズの反映
                    col.Width = new DataGridLength(setting.Width, sizeUnit);
                    
                    //ソート順の設定
                    if (setting.SortOrder == SortOrder.Asc)
                    {
                        // SortDirection only sets the header arrow; the rows are ordered by the
                        // SortDescription added to the items view.
                        col.SortDirection = ListSortDirection.Ascending;
                        grid.Items.SortDescriptions.Clear();//こうしないと初期表示状態とならない
                        grid.Items.SortDescriptions.Add(new SortDescription(col.SortMemberPath, ListSortDirection.Ascending));
                    }
                    else if (setting.SortOrder == SortOrder.Desc)
                    {
                        col.SortDirection = ListSortDirection.Descending;
                        grid.Items.SortDescriptions.Clear();//こうしないと初期表示状態とならない
                        grid.Items.SortDescriptions.Add(new SortDescription(col.SortMemberPath, ListSortDirection.Descending));
                    }
                    else if (setting.SortOrder == SortOrder.None)
                    {
                        //コレクションはCollectionViewで一元化したので今後処理必要なし
                        col.SortDirection = null;
                    }
				}
                {
                    //ユーザー操作が行われていないならば、デフォルトソート順を反映する
                    if (!data.ExistsUserSortColumn())
                    {
                        // ApplySortSetting clears SortDescriptions first, so the default list
                        // replaces whatever the loop left there.
                        List<DataGridSortSettingItem> defSort = data.GetDefaultSortList();
                        ApplySortSetting(grid, defSort);
                    }

                    // Forces a synchronous layout pass, so the new widths, order and visibility
                    // take effect before this method returns.
                    grid.UpdateLayout();
                }
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				MessageBox.Show("エラーが発生しました:\n\n" + ex.Message, "エラー");
			}
		}

        /// <summary>
        /// 指定したソート順設定を反映する
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="sortSettingList"></param>
        private static void ApplySortSetting(DataGrid grid, List<DataGridSortSettingItem> sortSettingList)
        {
            // Rebuilds SortDescriptions from the list in order, so the first item is the primary
            // sort key. An item that is neither Asc nor Desc throws after the earlier items were
            // added, leaving a partial sort. This method has no catch of its own; its caller's
            // catch logs the error.
            if (grid == null)
            {
                throw new ApplicationException("DataGridが指定されていません");
            }
            if (sortSettingList == null)
            {
                throw new ApplicationException("ソート順設定が指定されていません");
            }

            //改めて収集し直し
            grid.Items.SortDescriptions.Clear();
            foreach (DataGridSortSettingItem data in sortSettingList)
            {
                string colKey = data.ColumnName;
                SortOrder colOrder = data.SortOrder;
                ListSortDirection direction;
                if (colOrder == SortOrder.Asc)
                {
                    direction = ListSortDirection.Ascending;
                }
                else if (colOrder == SortOrder.Desc)
                {
                    direction = ListSortDirection.Descending;
                }
                else
                {
                    throw new ApplicationException(string.Format("列{0}にソート方向が設定されていません", colKey));
                }

                grid.Items.SortDescriptions.Add(new SortDescription(colKey, direction));
            }
        }

		/// <summary>
		/// DataGridの列情報変更時のイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void DataGrid_ColumnReordered(object sender, DataGridColumnEventArgs e)
		{
			// Dragging one column shifts the display index of every column between its old and new
			// position. For that reason the current index of every column is copied back, not only
			// e.Column's.
			try
			{
				if (sender == null)
				{
					throw new ApplicationException("DataGridの取得に失敗");
				}
				if (!(sender is DataGrid))
				{
					throw new ApplicationException("データ型がDataGridでない");
				}
				DataGrid d = (DataGrid)sender;

				if (e.Column == null)
				{
					throw new ApplicationException("列の取得に失敗");
				}
				DataGridColumn col = e.Column;
				

				DataGridColumnSetting data = GetSettingData(d);

				if (data == null)
                {
					throw new ApplicationException("列情報設定取得失敗");
				}

				foreach (DataGridColumn c in d.Columns)
				{       
                    //VerIn[1.4] ソート順改修対応にて表示インデックスのみで判断するのはもうだめなので修正 
                    DataGridColumnSettingItem setting = GetSettingItemFromColumn(data, c);

                    setting.DisplayIndex = c.DisplayIndex;
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				MessageBox.Show("エラーが発生しました:\n\n" + ex.Message, "エラー");
			}
		}

		/// <summary>
		/// DataGridのソート順変更時のイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
		{
			// Sorting is raised before the grid changes the column's SortDirection, so the handler
			// predicts the next direction from the current one. Null becomes Asc, Ascending
			// becomes Desc, and Descending becomes Asc. ClearSortOrder runs before the clicked
			// column's entry is set.
			try
			{
				if (sender == null)
				{
					throw new ApplicationException("DataGridの取得に失敗");
				}
				if (!(sender is DataGrid))
				{
					throw new ApplicationException("データ型がDataGridでない");
				}
				DataGrid d = (DataGrid)sender;

				if (e.Column == null)
				{
					throw new ApplicationException("列の取得に失敗");
				}
				DataGridColumn col = e.Column;

				//処理途中でみつかったら本当に危険だからデータ検索も先にやっちゃう
				DataGridColumnSetting data = GetSettingData(d);

				if (data == null)
                {
					throw new ApplicationException("列情報設定取得失敗");
				}

                //最新のソート順データとして、以下を前提にデータを更新する
                //列ヘッダクリック１回目ソート：昇順
                //列ヘッダクリック２回目ソート：降順
                //列ヘッダクリック３回目ソート：解除

                data.ClearSortOrder();
				DataGridColumnSettingItem setItem = GetSettingItemFromColumn(data, col);

                // These checks read col.SortDirection, which this method never changes, so at most
                // one of them matches.
                if (col.SortDirection == null)
                {
                    setItem.SortOrder = SortOrder.Asc;
                }
                if (col.SortDirection == System.ComponentModel.ListSortDirection.Ascending)
                {
                    setItem.SortOrder = SortOrder.Desc;
                }
                if (col.SortDirection == System.ComponentModel.ListSortDirection.Descending)
                {
                    setItem.SortOrder = SortOrder.Asc;
                }
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				MessageBox.Show("エラーが発生しました:\n\n" + ex.Message, "エラー");
			}
		}
		/// <summary>
		/// DataGridに表示されている情報が変更された時のイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void DataGrid_TargetUpdated(object sender, DataTransferEventArgs e)
		{
			// Reapplies the stored layout after every target binding update on the grid, with the
			// same not-yet-placed guard as DataGrid_Loaded. There is no try block here;
			// ApplyColumnSetting catches and reports its own errors.
			DataGrid d = sender as DataGrid;
			if (d != null)
			{
                //列情報未初期化ならば処理しない
                if (d.Columns.Count == 0)
                {
                    return;
                }
                else if (d.Columns[0].DisplayIndex < 0)
                {
                    return;
                }

                DataGridColumnSetting data = GetSettingData(d);

                if (data != null)
                {
                    ApplyColumnSetting(d, data);
                }
			}
		}

		/// <summary>
		/// DataGridのマウスキャプチャ状態が変化した際のイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void DataGrid_IsMouseCaptureWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// On capture release (NewValue false), every column's current width and unit are
			// copied into the settings. Any release of capture inside the grid triggers the same
			// copy of all columns.
			try
			{
				//設定以外で情報が変わるタイミングとして、マウス列伸ばし後及び行順の入れ替え後が挙げられる
				//前者（列伸ばし後）が発生し易いため、先に伸ばし後のイベント発生をキャッチする

				//マウスキャプチャ状態になったらなにもしない
				if ((bool)e.NewValue)
				{
					return;
				}

				//まれにsenderがnullとなっている問題 実際のところなぜかはわからないが、
				//このハンドラを経由し情報変更をキャッチする場合は必ずnullにならないのでそのまま握りつぶす
				//詳細な理由はわからない
				if (sender == null)
				{
					return;
				}

				if (!(sender is DataGrid))
				{
					throw new ApplicationException("データ型がDataGridでない");
				}

				DataGrid d = (DataGrid)sender;
				DataGridColumnSetting data = GetSettingData(d);
				if (data == null)
                {
					throw new ApplicationException("列情報設定取得失敗");
				}

				//設定情報を更新する
				foreach (DataGridColumn col in d.Columns)
				{
                    // The width is stored with its unit. For example, a 120 px column stores 120
                    // and Pixel, and a 2* column stores 2 and Star.
                    DataGridColumnSettingItem set = GetSettingItemFromColumn(data, col);
                    WidthUnit colWidthUnit = GetWidthUnitFromDataGridLength(col.Width);
                    set.Width = col.Width.Value;
                    set.WidthUnit = colWidthUnit;
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				MessageBox.Show("エラーが発生しました:\n\n" + ex.Message, "エラー");
			}
		}

		/// <summary>
		/// 設定情報に対応するDataGridの列を取得する
		/// </summary>
		/// <param name="grid"></param>
		/// <param name="setting"></param>
		/// <returns></returns>
		private static DataGridColumn GetColumnFromSettingItem(DataGrid grid, DataGridColumnSettingItem setting)
		{
			// Linear scan by ColumnName. It returns null when no column matches and throws if a
			// column without a ColumnName is reached before the match.
			string target = setting.ColumnKey;

			foreach (DataGridColumn col in grid.Columns)
			{
				string colName = (string)(col.GetValue(DataGridColumnAttribute.ColumnNameProperty));
				if (string.IsNullOrEmpty(colName))
				{
					throw new ApplicationException("DataGridに、ColumnNameが定義されていない列があります");
				}

				if (string.Equals(colName, target))
				{
					return col;
				}
			}

			return null;
		}

		/// <summary>
		/// DataGridのカラム情報から列情報設定の設定項目を取得する
		/// </summary>
		/// <param name="data"></param>
		/// <param name="col"></param>
		/// <returns></returns>
		private static DataGridColumnSettingItem GetSettingItemFromColumn(DataGridColumnSetting data, DataGridColumn col)
		{
			// Throws instead of returning null, so callers use the result directly. A column whose
			// name has no settings entry aborts the caller's whole loop.
			string colName = (string)(col.GetValue(DataGridColumnAttribute.ColumnNameProperty));
			if (string.IsNullOrEmpty(colName))
			{
				throw new ApplicationException(string.Format("表示インデックス{0}の列にColumnNameの設定がありません", col.DisplayIndex));
			}
			DataGridColumnSettingItem set = data.GetSetting(colName);
			if (set == null)
			{
				throw new ApplicationException(string.Format("列名{0}が見つかりませんでした", colName));
			}

			return set;
		}

        /// <summary>
        /// 列ヘッダの右クリックで列情報設定メニューを開く際の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private static void ContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			// Rebuilds the menu on every open. It adds one checkable item per settings entry in
			// display-index order, checked when visible and disabled when the column's CanUserHide
			// is false, then a separator and a non-checkable reset item. Tag carries ColumnKey so
			// MenuItem_Click can find the entry, and IsCheckable is what marks the reset item
			// there.
			try
			{
				if (sender == null)
				{
					throw new ApplicationException("メニューの取得に失敗");
				}
				if (!(sender is ContextMenu))
				{
					throw new ApplicationException("コンテキストメニューの取得に失敗");
				}
				ContextMenu menu = (ContextMenu)sender;
				menu.Items.Clear();

				DependencyObject placementTarget = menu.PlacementTarget;
				// Walks up to the owning DataGrid from the element the menu was placed on: a
				// header element after a right-click, or the grid itself after OpenContextMenu.
				while (!(placementTarget is DataGrid))
				{
					placementTarget = VisualTreeHelper.GetParent(placementTarget);
				}

				DataGrid grid = (DataGrid)placementTarget;
				DataGridColumnSetting data = GetSettingData(grid);

				if (data == null)
                {
					throw new ApplicationException("列情報設定取得失敗");
				}

				List<DataGridColumnSettingItem> dataList = data.GetSettingListOrderbyIndex();

				foreach (DataGridColumnSettingItem item in dataList)
				{
					//項目の作成
					MenuItem colItem = new MenuItem();
					colItem.IsCheckable = true;
					colItem.Header = item.DisplayName;
                    if (item.Visible == TriState.True)
                    {
                        colItem.IsChecked = true;
                    }
                    else
                    {
                        colItem.IsChecked = false;
                    }
					colItem.Tag = item.ColumnKey;

					//データからデータグリッドの列を取得する（非表示に出来るか判断するため）
					DataGridColumn col = GetColumnFromSettingItem(grid, item);

					//非表示指定可能フラグ
					bool userCanHide = DataGridColumnAttribute.GetCanUserHide(col);

					if (!userCanHide)
					{
						// A disabled item cannot be clicked, so that column's visibility cannot be
						// toggled from the menu.
						colItem.IsEnabled = false;
					}

					menu.Items.Add(colItem);
				}

				menu.Items.Add(new Separator());

				//初期状態に戻すメニューの追加
				MenuItem backItem = new MenuItem();
				backItem.Header = "初期状態に戻す";
				backItem.IsCheckable = false;
				menu.Items.Add(backItem);
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				MessageBox.Show("エラーが発生しました:\n\n" + ex.Message, "エラー");
			}
		}

		/// <summary>
		/// 列情報設定メニューのメニュー項目がクリックされた際の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void MenuItem_Click(object sender, RoutedEventArgs e)
		{
			// The reset item restores the settings to defaults and reapplies them to the grid. A
			// column item flips the entry's Visible value and the column's Visibility together.
			try
			{
				if (sender == null)
				{
					throw new ApplicationException("メニューの取得に失敗");
				}
				if (!(sender is ContextMenu))
				{
					throw new ApplicationException("コンテキストメニューの取得に失敗");
				}
				ContextMenu menu = (ContextMenu)sender;

				if (e.Source == null)
				{
					throw new ApplicationException("メニュー要素の取得に失敗");
				}
				if(!(e.Source is MenuItem))
				{
					throw new ApplicationException("コンテキストメニュー要素の取得に失敗");
				}
				MenuItem item = (MenuItem)e.Source;
				
				DependencyObject placementTarget = menu.PlacementTarget;
				while (!(placementTarget is DataGrid))
				{
					placementTarget = VisualTreeHelper.GetParent(placementTarget);
				}
				DataGrid grid = (DataGrid)placementTarget;

                DataGridColumnSetting data = GetSettingData(grid);

				if(data == null)
                {
					throw new ApplicationException("列情報設定取得失敗");
				}

                //「初期状態に戻す」実行
				if (!item.IsCheckable)
				{
                    //データもDataGridも再設定する
                    data.ResetSettings();
					ApplyColumnSetting(grid, data);
					return;
				}



				//「列情報のコンテキストメニュー」実行
				string colKey = (string)item.Tag;

				// Tag was set from ColumnKey in ContextMenu_Opened; an empty key cannot be looked
				// up in the settings.
				if (colKey.Length == 0)
				{
					throw new ApplicationException("列情報のキーが取得できませんでした");
				}

				//クリックされた列情報
				DataGridColumnSettingItem clickSetting = data.GetSetting(colKey);
				if (clickSetting == null)
				{
					throw new ApplicationException("列情報設定がnullのため処理できません");
				}

				//データからデータグリッドの列を取得する　
				DataGridColumn displayCol = GetColumnFromSettingItem(grid, clickSetting);
				if (displayCol == null)
				{
					throw new ApplicationException(string.Format("キー{0}の列がありませんでした", colKey));
				}

                //設定情報の表示状態を切り替える
                //VerIn[1.4] このタイミングでデータを変更するのは、設定情報を見てDataGridを変更する情報である表示状態
                //だけだから
                if (clickSetting.Visible == TriState.True)
                {
                    clickSetting.Visible = TriState.False;
                    // The column is changed directly here rather than through ApplyColumnSetting,
                    // so only its visibility is touched.
                    displayCol.Visibility = Visibility.Hidden;
                }
                else
                {
                    clickSetting.Visible = TriState.True;
                    displayCol.Visibility = Visibility.Visible;
                }
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				MessageBox.Show("エラーが発生しました:\n\n" + ex.Message, "エラー");
			}
		}

        /// <summary>
        /// DataGridLengthの型から列情報設定の型への変換
        /// </summary>
        /// <param name="len"></param>
        /// <returns></returns>
        private static WidthUnit GetWidthUnitFromDataGridLength(DataGridLength len)
        {
            // Tests the five DataGridLength kinds in turn; a length is exactly one kind. For
            // example, new DataGridLength(120) is absolute and gives Pixel, and 2* gives Star. A
            // length that is none of these throws.
            if (len.IsAbsolute == true)
            {
                return WidthUnit.Pixel;
            }
            if (len.IsAuto == true)
            {
                return WidthUnit.Auto;
            }
            if (len.IsSizeToCells == true)
            {
                return WidthUnit.SizeToCells;
            }
            if (len.IsSizeToHeader == true)
            {
                return WidthUnit.SizeToHeader;
            }
            if (len.IsStar == true)
            {
                return WidthUnit.Star;
            }
            throw new ApplicationException("列の幅として、未定義の単位が指定されています");
        }
        /// <summary>
        /// 列情報設定の型からDataGridLengthの型への変換
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        private static DataGridLengthUnitType GetUnitTypeFromWidthUnit(WidthUnit unit)
        {
            // Inverse of GetWidthUnitFromDataGridLength, so a stored width is rebuilt with the
            // unit it was read with; a WidthUnit value outside the five cases throws.
            switch (unit)
            {
                case WidthUnit.Auto:
                    return DataGridLengthUnitType.Auto;
                case WidthUnit.Pixel:
                    return DataGridLengthUnitType.Pixel;
                case WidthUnit.SizeToCells:
                    return DataGridLengthUnitType.SizeToCells;
                case WidthUnit.SizeToHeader:
                    return DataGridLengthUnitType.SizeToHeader;
                case WidthUnit.Star:
                    return DataGridLengthUnitType.Star;
            }
            throw new ApplicationException("列の幅として、未定義の単位が指定されています");
        }

 
	}
}
