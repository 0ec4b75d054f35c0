/*
 * Adds to a day a set of event IDs, the IsEventDay flag that tracks them, a today check and an
 * era-based date string. The flag and the ID list are kept in step: adding the first ID sets the
 * flag, removing the last ID clears it, and clearing the flag drops the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalsaLia.UI.Core.Ledger
{
	/// <summary>
	/// JapaneseDayInfoの拡張クラス
	/// </summary>
	public class JapaneseDayInfoEx : JapaneseDayInfo
	{
		private bool _isEventDay;
		/// <summary>
		/// Null whenever the day holds no IDs. It is created by the first AddEventID.
		/// </summary>
		private List<string> _eventIDs;
		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public JapaneseDayInfoEx()
		{
			this._isEventDay = false;
			this._eventIDs = null;
		}

		/// <summary>
		/// 該当日付が本日かどうかのフラグを取得します。
		/// </summary>
		public bool IsToday { get { return this.DateTime.Date == DateTime.Today; } }
		/// <summary>
		/// 該当日付がイベント実施に、設定されているかどうかのフラグを取得します。
		/// </summary>
		public bool IsEventDay
		{
			get { return this._isEventDay; }
			set
			{
				this._isEventDay = value;
				// Setting false drops every ID, which is how ClearEventIDs and RemoveEventID empty
				// the list. PropertyChanged is raised on every set, even when the value does not
				// change.
				if (this._isEventDay == false)
				{
					this._eventIDs = null;
				}
				OnPropertyChanged("IsEventDay");
			}
		}
		/// <summary>
		/// 該当日付にアサインされて居るイベントのIDを返却します。
		/// </summary>
		public string[] EventIDs
		{
			get
			{
				if (this._eventIDs != null)
				{
					// Returns a copy, so callers cannot change the list. With no list, the shared
					// empty array is returned.
					return this._eventIDs.ToArray();
				}
				return _emptyArray;
			}
		}

		private static string[] _emptyArray = { };

		/// <summary>
		/// 元号対応した、Day.ToString()のようなメソッド
		/// </summary>
		/// <returns>元号対応した文字列</returns>
		public string ToStringWithGengou()
		{
			// For example, 2018-03-05 gives 平成30年03月05日. Year 1 of an era is written 元年.
			if (this.Era == (int)EnumEra.None)
			{
				return this.DateTime.ToString("yyyy年MM月dd日");
			}
			DateTime dt = this.DateTime;

			return dt.ToString(this.EraStr + (this.JYear == 1 ? "元年" : this.JYear.ToString("00年")) + dt.ToString("MM月dd日"));
		}

		/// <summary>
		/// 該当日付に情報を追加する
		/// </summary>
		/// <param name="eventID">IDとしてか据えたいStringの値</param>
		public void AddEventID(string eventID)
		{
			if (this._eventIDs == null)
			{
				this._eventIDs = new List<string>();
				this.IsEventDay = true;
			}
			// Duplicate IDs are ignored.
			if (this._eventIDs.Contains(eventID) == false)
			{
				this._eventIDs.Add(eventID);
			}
		}

		/// <summary>
		/// 該当日付から情報を削除する
		/// </summary>
		/// <param name="eventID">IDとしてかくえたらStringの値</param>
		public void RemoveEventID(string eventID)
		{
			if (this._eventIDs != null)
			{
				if (this._eventIDs.Contains(eventID) == true)
				{
					this._eventIDs.Remove(eventID);
					if (this._eventIDs.Count == 0)
					{
						this.IsEventDay = false;
					}
					else
					{
						this.IsEventDay = true;
					}
				}
			}
		}

		/// <summary>
		/// 該当日付の情報をクリアする
		/// </summary>
		public void ClearEventIDs()
		{
			if (this._eventIDs != null)
			{
				this.IsEventDay = false;
			}
		}
	}
}
