/*
 * A view model for a time-entry dialog. It keeps hour, minute and a morning/afternoon category as
 * separate fields, plus flags for all-day and undecided. Setting Time, TimeCategory or Hour
 * changes these fields together and then raises change notifications for every derived property.
 * TimeString turns the current state into display text using the selected output style. The bound
 * commands set or step the hour and minute; stepping wraps around, and minute overflow carries
 * into the hour.
 */
using System;

using JalsaLia.UI.Core.Util;
using TalbeRel;
using JalsaLia.Model.Style;

namespace JalsaLia.UI.InputSupport.Time
{
    /// <summary>
    /// 時刻入力ダイアログのインターフェイスを提供する ViewModel です。 
    /// </summary>
    public class TimeVM : VMBase
    {
        /// <summary>
        /// 終日状態を表すフラグです。
        /// </summary>
        private bool _allDay;

        /// <summary>
        /// 未定状態を表すフラグです。
        /// </summary>
        private bool _undefined;

        /// <summary>
        /// 時間を表すフィールドです。
        /// </summary>
        private int _hour;

        /// <summary>
        /// 分を表すフィールドです。
        /// </summary>
        private int _minute;

        /// <summary>
        /// コマンドのための<see cref="RelayCommandSet"/>です。
        /// </summary>
        private RelayCommandSet _cmdSet = new RelayCommandSet();

        /// <summary>
        /// ダイアログのタイトルです。
        /// </summary>
        private string _title = string.Empty;

        /// <summary>
        /// 出力書式を表すフィールドです。
        /// </summary>
        private string _style = string.Empty;

        /// <summary>
        /// Holds "午前", "午後", or an empty string once the all-day or undecided state is chosen; the
        /// TimeCategory and Hour setters keep it consistent with _hour.
        /// </summary>
        private string _timeCategory = "午前";

        /// <summary>
        /// <see cref="TimeVM"/>クラスのインスタンスを初期化します。
        /// </summary>
        public TimeVM()
        {
            // Only the hour and minute of this value are kept, so the dialog starts at 0:00 in the
            // morning category.
            DateTime baseDate = DateTime.Today;
            this.Time = new DateTime(baseDate.Year, baseDate.Month, baseDate.Day, 0, 0, 0);
            // The default style for the "時刻" kind is what TimeString formats with until
            // SetStyleCommand replaces it.
            this._style = StyleFactory.Instance.GetDefaultStyle("時刻");
        }

        /// <summary>
        /// A change to the category or the hour can shift _hour and the flags, so every dependent
        /// property is re-announced at once.
        /// </summary>
        private void update()
        {
            OnPropertyChanged("Time");
            OnPropertyChanged("TimeCategory");
            OnPropertyChanged("Hour");
            OnPropertyChanged("Minute");
            OnPropertyChanged("TimeString");
        }


        /// <summary>
        /// 取得または設定されるダイアログのタイトルを取得します。 
        /// </summary>
        public string Title
        {
            get
            {
                return this._title;
            }

            set
            {
                this._title = value;
                this.OnPropertyChanged("Title");
            }
        }

        public string Style
        {
            get
            {
                return this._style;
            }

            set
            {
                this._style = value;
                this.OnPropertyChanged("Style");
                // TimeString is built from the style, so bound displays must refresh when the
                // style changes.
                this.OnPropertyChanged("TimeString");
            }
        }

        public string TimeString
        {
            get
            {
                // The undecided flag is tested before the all-day flag, and both are cleared when
                // a morning or afternoon category is chosen.
                if (_undefined) return "(未定)";
                if (_allDay) return "終日";

                // The raw text is not zero-padded, so 9:05 becomes "9:5" before styling.
                string body = this._hour + ":" + this._minute;
                string result = string.Empty;
                // When the style call reports failure, the unpadded raw text is returned as is.
                if (StyleUtility.ApplySystemStyle("時刻", body, this._style, ref result))
                {
                    body = result;
                }

                return body;
            }
        }

        public DateTime Time
        {
            get
            {
                // The date part is always fixed to 1 January of year 1 and seconds to zero, so
                // only the time of day is meaningful to callers.
                return new DateTime(1, 1, 1, this._hour, this._minute, 0);
            }

            set
            {
                // The category is set before the hour, so the current _hour may be shifted first
                // and then replaced. For 12:30 the test gives "午前", and Hour = 12 then switches
                // the category to "午後".
                this.TimeCategory = value.Hour <= 12 ? "午前" : "午後";
                this.Hour = value.Hour;
                this.Minute = value.Minute;
            }
        }

        public string TimeCategory
        {
            get
            {
                return this._timeCategory;
            }

            set
            {
                switch (value)
                {
                    case "午前":
                        this._timeCategory = value;
                        this._allDay = false;
                        this._undefined = false;
                        // Switching to morning maps an afternoon hour down, for example 15 to 3.
                        if (this._hour >= 12) this._hour -= 12;
                        break;
                    case "午後":
                        this._timeCategory = value;
                        this._allDay = false;
                        this._undefined = false;
                        // Switching to afternoon maps a morning hour up, for example 3 to 15.
                        if (this._hour < 12) this._hour += 12;
                        break;
                    case "終日":
                        // The all-day state clears the category text but leaves _hour and _minute
                        // untouched, so choosing a category again restores them.
                        this._timeCategory = "";
                        this._allDay = true;
                        this._undefined = false;
                        break;
                    case "(未定)":
                        this._timeCategory = "";
                        this._allDay = false;
                        this._undefined = true;
                        break;
                    default:
                        // Any unrecognised text, including an empty string, is treated as the
                        // undecided state.
                        this._timeCategory = "";
                        this._allDay = false;
                        this._undefined = true;
                        break;
                }

                update();
            }
        }

        public int Hour
        {
            get
            {
                return this._hour;
            }

            set
            {
                // Out-of-range hours are dropped silently, with no notification and no change of
                // category.
                if (value < 0 || 24 <= value) return;
                // Hours of 12 and above force the afternoon category, and lower hours move an
                // afternoon category back to morning.
                if (12 <= value)
                {
                    this._timeCategory = "午後";
                }
                else if (this._timeCategory == "午後")
                {
                    this._timeCategory = "午前";
                }
                this._hour = value;

                update();
            }
        }

        public int Minute
        {
            get
            {
                return this._minute;
            }

            set
            {
                // Minutes outside 0–59 are ignored. A valid change re-announces only Minute and
                // TimeString, not Time.
                if (value < 0 || 60 <= value) return;
                this._minute = value;
                this.OnPropertyChanged("Minute");
                this.OnPropertyChanged("TimeString");
            }
        }

        public System.Windows.Input.ICommand SetTimeCategoryCommand
        {
            get
            {
                return this._cmdSet.GetCommand("SetTimeCategory", this.onSetTimeCategory);
            }
        }

        private void onSetTimeCategory(object par)
        {
            if (par == null) return;
            this.TimeCategory = par.ToString();
        }

        public System.Windows.Input.ICommand SetHourCommand
        {
            get
            {
                return this._cmdSet.GetCommand("SetHour", this.onSetHour);
            }
        }

        private void onSetHour(object par)
        {
            if (par == null) return;
            int val = CastUtility.ToInt(par.ToString());
            // In the afternoon the button value is offset by 12, so "3" gives 15. "12" gives 24,
            // which the Hour setter rejects, leaving the hour as it was.
            if (this._timeCategory == "午後") val += 12;
            this.Hour = val;
        }

        public System.Windows.Input.ICommand AddHourCommand
        {
            get
            {
                return this._cmdSet.GetCommand("AddHour", this.onAddHour);
            }
        }

        private void onAddHour(object par)
        {
            // A null parameter steps by one hour; negative values step backwards.
            int add = par == null ? 1 : CastUtility.ToInt(par.ToString());
            // The sum wraps into 0–23. For example, 23 + 2 = 25 becomes 1, and 0 − 1 becomes 23.
            int hour = this._hour + add;
            while (hour < 0) hour += 24;
            while (24 <= hour) hour -= 24;
            this.Hour = hour;
        }

        public System.Windows.Input.ICommand SetMinuteCommand
        {
            get
            {
                return this._cmdSet.GetCommand("SetMinute", this.onSetMinute);
            }
        }

        private void onSetMinute(object par)
        {
            if (par == null) return;
            this.Minute = CastUtility.ToInt(par.ToString());
        }

        public System.Windows.Input.ICommand AddMinuteCommand
        {
            get
            {
                return this._cmdSet.GetCommand("AddMinute", this.onAddMinute);
            }
        }

        private void onAddMinute(object par)
        {
            int add = par == null ? 1 : CastUtility.ToInt(par.ToString());
            int minute = this._minute + add;
            // Each borrow of 60 minutes takes one hour. For example, 10 − 25 = −15 becomes 45 with
            // the hour stepped back by one, wrapping through onAddHour.
            while (minute < 0)
            {
                minute += 60;
                this.onAddHour(-1);
            }

            // Each carry of 60 minutes adds one hour. For example, 50 + 15 = 65 becomes 5 with the
            // hour stepped forward.
            while (60 <= minute)
            {
                minute -= 60;
                this.onAddHour(1);
            }

            // The hour has already been adjusted for any carry or borrow before the minute is
            // stored.
            this.Minute = minute;
        }

        public System.Windows.Input.ICommand SetStyleCommand
        {
            get
            {
                return this._cmdSet.GetCommand("SetStyle", this.onSetStyle);
            }
        }

        private void onSetStyle(object par)
        {
            // The style selector opens with the current style preselected; cancelling leaves the
            // style and TimeString unchanged.
            IAPIStringResult result = InputSupportManager.PopupDialog(InputSupportType.StyleSelector, "時刻", this._style, null);
            if (result.Succeeded == false) return;
            this.Style = result.Result;
        }
    }
}
