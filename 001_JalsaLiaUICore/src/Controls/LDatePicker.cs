/*
 * A DatePicker subclass that hides the watermark text, colours calendar days with
 * BackgroundConverter, and accepts Japanese-era dates. Typed text is passed through
 * StringUtility.ZenkakuToHankaku. When DateFormat is set, the selected date is displayed in that
 * format under the Japanese calendar. The constructor replaces WPF's internal string table through
 * reflection, adds an F4 handler for the inner text box, and builds a calendar style whose
 * day-button template binds each cell's background to its date. Return and focus-loss handlers
 * convert text before the base parses it. OnDateValidationError retries era patterns, and
 * OnSelectedDateChanged and OnRender keep Text in the DateFormat form.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;
using System.Reflection;
using System.Globalization;
using System.Resources;
using Calendar = System.Windows.Controls.Calendar;
using TalbeRel;

namespace JalsaLia.UI.Core.Controls {
    public class LDatePicker : DatePicker {
        /// <summary>
        /// Found lazily by EnumVisual on first focus, because the template part does not exist
        /// until the template is applied.
        /// </summary>
        private DatePickerTextBox _textbox;
        private PropertyInfo _piWatermark;
        public LDatePicker() {
            _textbox = null;
            _piWatermark = null;
            this.GotFocus += new RoutedEventHandler(LDatePicker_GotFocus);
            this.LostFocus += new RoutedEventHandler(LDatePicker_LostFocus);
            this.PreviewLostKeyboardFocus += new KeyboardFocusChangedEventHandler(LDatePicker_PreviewLostKeyboardFocus);
            this.PreviewKeyDown += new KeyEventHandler(LDatePicker_PreviewKeyDown);

            #region watermark description
            // http://blogs.msdn.com/b/dutchdpe/

            Type fwType;
            FieldInfo fi;
            ResourceManager resourceManager;

            try {
                // Finds WPF's internal System.Windows.SR class in the same assembly as DatePicker by
                // swapping the type name in its assembly-qualified name. If the type or its field
                // is not found, nothing is hooked.
                fwType = System.Type.GetType(
                typeof(DatePicker).AssemblyQualifiedName.Replace(
                ".Controls.DatePicker,", ".SR,"));

                fi = null;
                // The name check confirms the rewritten type name resolved to the expected class
                // before reflecting on its private field.
                if (fwType.Name == "SR") {
                    fi = fwType.GetField("_resourceManager",
                    System.Reflection.BindingFlags.Static
                        | System.Reflection.BindingFlags.NonPublic);
                }

                if (fi != null) {
                    resourceManager = fi.GetValue(null) as ResourceManager;

                    // The field is static, so the first LDatePicker installs the hook for the
                    // whole process. Later instances see the replaced manager and skip this step.
                    if (resourceManager.GetType() != typeof(ResourceManagerHooked)) {
                        // The replacement reads the same named table from the same assembly, so
                        // only the two watermark keys differ.
                        fi.SetValue(null,
                            new ResourceManagerHooked("ExceptionStringTable",
                            fwType.Assembly));

                        // Frees resources cached by the replaced manager.
                        resourceManager.ReleaseAllResources();
                    }
                }
            }
            catch {
            }
            #endregion

            // A style keyed by type in this picker's Resources becomes the implicit style for its
            // inner DatePickerTextBox. That is how the F4 handler reaches the text box.
            Style tbStyle = new Style();
            tbStyle.TargetType = typeof(DatePickerTextBox);
            tbStyle.Setters.Add(new EventSetter(PreviewKeyUpEvent,
                new KeyEventHandler(PreviewKeyUpHandler)));

            this.Resources.Add(typeof(DatePickerTextBox), tbStyle);

            #region 予定表を曜日別に色づけ

            // The day-cell template is a Border with a 1px black frame around a Grid named "grid".
            // The Grid's background comes from a Date binding on the cell's data context, passed
            // through BackgroundConverter.
            ControlTemplate ct = new ControlTemplate(typeof(CalendarDayButton));
            FrameworkElementFactory fefBorder = new FrameworkElementFactory(typeof(Border));
            fefBorder.SetValue(Border.BorderThicknessProperty, new Thickness(1d));
            fefBorder.SetValue(Border.BackgroundProperty, Brushes.Black);
            FrameworkElementFactory fefGrid = new FrameworkElementFactory(typeof(Grid));
            fefGrid.Name = "grid";
            Binding binding = new Binding();
            binding.Path = new PropertyPath("Date");
            binding.Converter = new BackgroundConverter();
            fefGrid.SetBinding(Grid.BackgroundProperty, binding);
            FrameworkElementFactory fefStackPanel = new FrameworkElementFactory(
                typeof(StackPanel));
            FrameworkElementFactory fefContent = new FrameworkElementFactory(
                typeof(ContentControl));
            fefContent.SetValue(ContentControl.MarginProperty,
                new Thickness(5, 1, 5, 1));
            fefContent.SetValue(ContentControl.ContentProperty,
                new TemplateBindingExtension
                (ContentControl.ContentProperty));
            fefStackPanel.AppendChild(fefContent);
            fefGrid.AppendChild(fefStackPanel);
            fefBorder.AppendChild(fefGrid);
            ct.VisualTree = fefBorder;

            // A selected day's cell turns light blue.
            Trigger triggerIsSelected = new Trigger();
            triggerIsSelected.Property = CalendarDayButton.IsSelectedProperty;
            triggerIsSelected.Value = true;
            triggerIsSelected.Setters.Add(new Setter()
            {
                TargetName = "grid",
                Property = Grid.BackgroundProperty,
                Value = Brushes.LightBlue
            });

            // This trigger is added after the selected trigger, so a hovered day shows red even
            // when it is selected.
            Trigger triggerIsMouseOver = new Trigger();
            triggerIsMouseOver.Property = Button.IsMouseOverProperty;
            triggerIsMouseOver.Value = true;
            triggerIsMouseOver.Setters.Add(new Setter()
            {
                TargetName = "grid",
                Property = Grid.BackgroundProperty,
                Value = Brushes.Red
            });

            ct.Triggers.Add(triggerIsSelected);
            ct.Triggers.Add(triggerIsMouseOver);

            Style buttonStyle = new Style();
            buttonStyle.TargetType = typeof(CalendarDayButton);
            buttonStyle.Setters.Add(new Setter(CalendarDayButton.TemplateProperty, ct));

            // The variable is reused to build the Calendar style, which carries the day-button
            // style and two event handlers.
            tbStyle = new Style();
            tbStyle.TargetType = typeof(Calendar);
            tbStyle.Setters.Add(new Setter()
            {
                Property = Calendar.CalendarDayButtonStyleProperty,
                Value = buttonStyle
            });

            // Return inside the calendar stores a pending date, and the calendar's LostFocus
            // applies it. See the two handlers below.
            tbStyle.Setters.Add(new EventSetter()
            {
                Event = PreviewKeyDownEvent,
                Handler = new KeyEventHandler(Calendar_PreviewKeyDown)
            });
            tbStyle.Setters.Add(new EventSetter()
            {
                Event = Calendar.LostFocusEvent,
                Handler = new RoutedEventHandler(Calendar_LostFocus)
            });

            this.CalendarStyle = tbStyle;
            #endregion

        }

        /// <summary>
        /// On Return, the text is replaced only if StringUtility.ZenkakuToHankaku changes it and
        /// the result parses as a DateTime in the current culture. Otherwise the text is left
        /// untouched. Exceptions are ignored.
        /// </summary>
        private void LDatePicker_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                DatePicker picker = sender as DatePicker;
                if (picker != null) {
                    try {
                        string text = picker.Text;
                        string hankakuText = StringUtility.ZenkakuToHankaku(text);
                        DateTime date;
                        if (hankakuText != text && DateTime.TryParse(hankakuText, out date)) {
                            picker.Text = hankakuText;
                        }
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Applies the same conversion as the Return handler when focus leaves the inner text box.
        /// As a preview event, it runs before the picker reacts to the focus loss.
        /// </summary>
        private void LDatePicker_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            DatePickerTextBox textBox = e.OldFocus as DatePickerTextBox;
            if (textBox != null) {
                try {
                    string text = textBox.Text;
                    string hankakuText = StringUtility.ZenkakuToHankaku(text);
                    DateTime date;
                    if (hankakuText != text && DateTime.TryParse(hankakuText, out date)) {
                        textBox.Text = hankakuText;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Runs when the base parse fails. The text is converted, then tried against two era
        /// patterns in ja-JP with JapaneseCalendar, where gg is the era name and yy the year within
        /// the era. On a match, Text is reformatted and the base is skipped. Any exception or
        /// non-match falls through to the base method.
        /// </summary>
        protected override void OnDateValidationError(DatePickerDateValidationErrorEventArgs e) {
            try {
                // 全角で入力された和暦の日付を半角に変換してから解釈する
                string text = StringUtility.ZenkakuToHankaku(e.Text);
                if (!string.IsNullOrEmpty(text)) {
                    CultureInfo warekiCltr = new CultureInfo("ja-JP", true);
                    warekiCltr.DateTimeFormat.Calendar = new JapaneseCalendar();
                    DateTime parseDate;
                    if (DateTime.TryParseExact(text, "ggyy年M月d日",
                       warekiCltr, DateTimeStyles.AssumeLocal, out parseDate)) {
                        this.Text = CreateWarekiText(parseDate, warekiCltr);
                        return;
                    }
                    else if (DateTime.TryParseExact(text, "ggyy年MM月dd日",
                       warekiCltr, DateTimeStyles.AssumeLocal, out parseDate)) {
                        this.Text = CreateWarekiText(parseDate, warekiCltr);
                        return;
                    }
                }
            }
            catch {
            }
            base.OnDateValidationError(e);
        }

        class LDateTime {
            /// <summary>
            /// Returns null when the text does not parse. A null val throws at ToString.
            /// </summary>
            public static DateTime? Convert(object val) {
                DateTime date = new DateTime();
                if (DateTime.TryParse(val.ToString(), out date)) {
                    return date;
                }
                return null;
            }
        }

        /// <summary>
        /// Formats with DateFormat in the given culture. If DateFormat is empty, the culture is
        /// null, or formatting throws, it falls back to target.ToString() in the current culture.
        /// </summary>
        private string CreateWarekiText(DateTime target, CultureInfo culture) {
            if (!string.IsNullOrEmpty(this.DateFormat)) {
                if (culture != null) {
                    try {
                        return target.ToString(this.DateFormat, culture);
                    }
                    catch {
                    }
                }
            }
            return target.ToString();
        }

        /// <summary>
        /// After the template is applied, it finds the text box and button inside it through UIUtil
        /// and sets their alignment, padding and margin.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            this.Padding = new Thickness(0, 0, 0, 0);

            this.Background = Brushes.White;

            DatePickerTextBox textBox = UIUtil.getChildDependencyObject<DatePickerTextBox>(this);
            if (textBox != null) {
                textBox.VerticalAlignment = VerticalAlignment.Center;
                textBox.Padding = new Thickness(1, 1, 0, 0);
            }

            Button button = UIUtil.getChildDependencyObject<Button>(this);
            if (button != null) {
                button.VerticalAlignment = VerticalAlignment.Center;
                button.Margin = new Thickness(3, 0, 0, 0);
            }
        }

        private void LDatePicker_GotFocus(object sender, RoutedEventArgs e) {
            // The TextChanged handler is attached only when the text box is first found, so it is
            // attached once per instance.
            if (_textbox == null) {
                EnumVisual(this);
                if (_textbox != null) {
                    this._textbox.TextChanged += new TextChangedEventHandler(_textbox_TextChanged);
                }
            }
            if (_textbox != null) {
                // Copies the IME state set on the picker to the inner text box, as InputTextBox
                // does.
                InputMethod.SetPreferredImeState(this._textbox, InputMethod.GetPreferredImeState(this));
            }
        }

        private void _textbox_TextChanged(object sender, TextChangedEventArgs e) {
        }


        /// <summary>
        /// Depth-first search for the first DatePickerTextBox. Once _textbox is set, the check
        /// below makes the remaining iterations at every level do nothing.
        /// </summary>
        private void EnumVisual(Visual visual) {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++) {
                if (this._textbox == null) {
                    Visual child = VisualTreeHelper.GetChild(visual, i) as Visual;
                    if ((this._textbox = child as DatePickerTextBox) != null) {
                        return;
                    }
                    this.EnumVisual(child);
                }
            }
        }

        private void LDatePicker_LostFocus(object sender, RoutedEventArgs e) {
            // The lookup is repeated here in case focus was lost before any GotFocus found the
            // text box.
            if (this._textbox == null) {
                this.EnumVisual(this);
            }
            if (this._textbox != null && this._piWatermark != null) {
                this._piWatermark.SetValue(this._textbox, string.Empty, null);
            }
        }

        /// <summary>
        /// Null or empty keeps the base DatePicker display. Otherwise it is a format string applied
        /// with ja-JP and JapaneseCalendar.
        /// </summary>
        public string DateFormat { get; set; }

        /// <summary>
        /// When DateFormat is set, Text is rewritten in that format before the base handles the
        /// change. A cleared selection leaves Text as it is.
        /// </summary>
        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e) {
            if (!string.IsNullOrEmpty(this.DateFormat)) {
                if (this.SelectedDate != null) {
                    CultureInfo culture = new CultureInfo("ja-JP", true);
                    culture.DateTimeFormat.Calendar = new JapaneseCalendar();
                    this.Text = CreateWarekiText(this.SelectedDate.Value, culture);
                }
            }
            base.OnSelectedDateChanged(e);
        }

        protected override void OnRender(DrawingContext drawingContext) {
            if (!string.IsNullOrEmpty(this.DateFormat)) {
                if (this.SelectedDate != null) {
                    CultureInfo culture = new CultureInfo("ja-JP", true);
                    culture.DateTimeFormat.Calendar = new JapaneseCalendar();
                    // Text is compared first, so it is written only when it differs from the
                    // formatted date. This avoids setting Text on every render.
                    if (this.Text != CreateWarekiText(this.SelectedDate.Value, culture)) {
                        this.Text = CreateWarekiText(this.SelectedDate.Value, culture);
                    }
                }
            }

            base.OnRender(drawingContext);
        }

        private void PreviewKeyUpHandler(object sender, KeyEventArgs e) {
            DatePickerTextBox textBox = sender as DatePickerTextBox;
            if (textBox == null) {
                return;
            }
            // F4 typed in the inner text box opens the calendar dropdown.
            if (e.Key == Key.F4) {
                this.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// The pending state from Return in the calendar, applied on the calendar's LostFocus. If
        /// nothing is selected, Return picks today.
        /// </summary>
        private DateTime selectedDate;
        private bool bSelect;
        private void Calendar_PreviewKeyDown(object sender, KeyEventArgs e) {
            try {
                if (e.Key == Key.Return) {
                    if (((Calendar)sender).SelectedDate == null) {
                        selectedDate = System.DateTime.Today;
                    }
                    else {
                        selectedDate = ((Calendar)sender).SelectedDate.Value;
                    }
                    bSelect = true;
                }
            }
            catch {
            }

        }

        private void Calendar_LostFocus(object sender, RoutedEventArgs e) {
            if (bSelect) {
                ((Calendar)sender).SelectedDate = selectedDate;
                // Cleared after use, so a later LostFocus without Return changes nothing.
                bSelect = false;
            }
        }
        #region WatermarkPropertyConverter
        /// <summary>
        /// Returns empty text for the two watermark keys, so the text box shows no placeholder;
        /// every other key comes from WPF's own table.
        /// </summary>
        private class ResourceManagerHooked : ResourceManager {

            public ResourceManagerHooked(string baseName,
                System.Reflection.Assembly assembly)
                : base(baseName, assembly) {
            }

            public override string GetString(string name) {
                if (name == "DatePicker_WatermarkText") {
                    return string.Empty;
                }

                if (name == "DatePickerTextBox_DefaultWatermarkText") {
                    return string.Empty;
                }

                // Every other key is looked up normally in the framework's table.
                return base.GetString(name);
            }
        }
        #endregion
        
        /// <summary>
        /// Only defers to the base method.
        /// </summary>
        protected override void OnCalendarOpened(RoutedEventArgs e) {
            base.OnCalendarOpened(e);
        }
    }
}
