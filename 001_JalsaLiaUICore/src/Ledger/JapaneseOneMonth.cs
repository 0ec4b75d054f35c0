/*
 * Builds the list of day objects for one calendar month, one per day from the 1st to the last. The
 * captions and grid layout a month view needs are derived from the first entry. Weeks counts grid
 * rows for a Sunday-first layout: a 31-day month starting on Saturday gives (31 + 6 - 1) / 7 + 1 =
 * 6 rows.
 */
using System;
using System.Collections.Generic;

namespace JalsaLia.UI.Core.Ledger
{
	/// <summary>
	/// インスタンス生成時に指定された年月の「暦」を表すクラスです。
	/// </summary>
	/// <typeparam name="T">JapaneseDayInfoクラスを継承した「日」のクラスです</typeparam>
	public class JapaneseOneMonth<T> : List<T> where T : JapaneseDayInfo, new()
	{
		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public JapaneseOneMonth() : this(DateTime.Today.Year, DateTime.Today.Month)
		{
			;//処理なし
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="year">年</param>
		/// <param name="month">月</param>
		public JapaneseOneMonth(int year, int month)
		{
			DateTime dateTime;

			try
			{
				dateTime = new DateTime(year, month, 1);
			}
			catch
			{
				// An invalid year or month falls back to the current month instead of throwing.
				dateTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
			}

			int days = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);

			do
			{
				T day = new T();
				day.DateTime = dateTime;
				this.Add(day);

				// The loop stops after the last day, so the list is never empty and this[0] is
				// always the 1st.
				if (dateTime.Day == days)
				{
					break;
				}
				dateTime = dateTime.AddDays(1);
			}
			while (true);
		}

		/// <summary>
		/// 年月を表すタイトルを取得します。
		/// </summary>
		public string Title
		{
			get
			{
				return this[0].DateTime.ToString("yyyy年MM月");
			}
		}

		/// <summary>
		/// 年月を表すタイトル（元号付）を取得します。
		/// </summary>
		public string TitleWithGengou
		{
			get
			{
				if (this[0].Era == (int)EnumEra.None)
				{
					return Title;
				}

				var date = this[0].DateTime;

				// For example, March 2018 gives 2018年(平成30年)03月.
				return date.ToString("yyyy年(") + this[0].EraStr + (this[0].JYear == 1 ? "元年" : this[0].JYear.ToString("00年")) + date.ToString(")MM月");
			}
		}

		/// <summary>
		/// カレンダー表示した際の、当月初日の曜日を表すintを取得します。(日曜日=0, 土曜日=6 )
		/// </summary>
		public int FirstDayOfWeek { get { return (int)this[0].DayOfWeek; } }

		/// <summary>
		/// カレンダー表示を行った際の、週数を表します。({土日始まり}1～6週)
		/// </summary>
		public int Weeks { get { return (this.Count + this.FirstDayOfWeek - 1) / 7 + 1; } }

	}
}
