/*
 * A UserControl wraps an inner TextBox, LText, and shows the Label as a grey oblique placeholder
 * while Text is empty and the box is unfocused. Text, Label, AcceptsReturn, TextAlignment and
 * IsReadOnly are two-way dependency properties. Their change callbacks either copy the value into
 * LText or call Refresh, which rebuilds the inner text, colours and background from the focus
 * state. Typing flows back to Text through TextChanged. Refresh clears the editting flag while it
 * writes the placeholder, so the label text never becomes the value. Any Text containing '■' is
 * shown on a pink background.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JalsaLia.UI.Core.Controls
{
    /// <summary>
    /// InputTextBox.xaml の相互作用ロジック
    /// </summary>
    public partial class InputTextBox : UserControl
    {
        /// <summary>
        /// Changing the label refreshes the display, so an empty unfocused box shows the new
        /// placeholder. It also becomes the inner box's tooltip.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
           DependencyProperty.Register("Label", typeof(string), typeof(InputTextBox),
           new FrameworkPropertyMetadata("",
           FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
           OnLabelChanged));

        /// <summary>
        /// Each change of Text reaches LText through Refresh, never by direct assignment in the
        /// callback.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
           DependencyProperty.Register("Text", typeof(string), typeof(InputTextBox),
           new FrameworkPropertyMetadata("",
           FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
           OnTextChanged));

        public static readonly DependencyProperty AcceptsReturnProperty =
           DependencyProperty.Register("AcceptsReturn", typeof(bool), typeof(InputTextBox),
           new FrameworkPropertyMetadata(false,
           FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
           OnAcceptsReturnChanged));

        public static readonly DependencyProperty TextAlignmentProperty =
           DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(InputTextBox),
           new FrameworkPropertyMetadata(TextAlignment.Left,
           FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
           OnTextAlignmentChanged));

        /// <summary>
        /// Besides passing the flag to LText, its callback changes tab order and background colour.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
           DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(InputTextBox),
           new FrameworkPropertyMetadata(false,
           FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
           OnIsReadOnlyChanged));

        /// <summary>
        /// Shared by all instances and created on first Refresh. Refresh compares LText.Foreground
        /// against this same object to tell whether the placeholder style is currently applied.
        /// </summary>
        private static Brush labelBrush = null;

        /// <summary>
        /// Stays true except while Refresh writes the placeholder or an empty string into LText.
        /// Text_TextChanged copies LText back into Text only while this is true.
        /// </summary>
        private bool editting = true;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public InputTextBox()
        {
           
            InitializeComponent();
            // All inner-box state changes are routed through these handlers. Focus changes rerun
            // Refresh, and typing updates Text.
            this.LText.GotFocus += new RoutedEventHandler(Text_GotFocus);
            this.LText.LostFocus += new RoutedEventHandler(Text_LostFocus);
            this.LText.TextChanged += new TextChangedEventHandler(Text_TextChanged);
            this.LText.PreviewDrop += new DragEventHandler(Text_PreviewDrop);
        }

        #region プロパティ

        /// <summary>
        /// ラベル
        /// </summary>
        public string Label
        {
            get { return (string)this.GetValue(LabelProperty); }
            set { this.SetValue(LabelProperty, value); }
        }

        private static void OnLabelChanged(DependencyObject obj,
           DependencyPropertyChangedEventArgs e)
        {
            InputTextBox c = obj as InputTextBox;
            if (c != null)
            {
                c.Refresh();
                c.LText.ToolTip = c.Label;
            }
        }

        /// <summary>
        /// テキスト
        /// </summary>
        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        private static void OnTextChanged(DependencyObject obj,
           DependencyPropertyChangedEventArgs e)
        {
            InputTextBox c = obj as InputTextBox;
            if (c != null)
            {
                c.Refresh();
            }
        }

        /// <summary>
        /// for TextBox property
        /// </summary>
        public bool AcceptsReturn
        {
            get { return (bool)this.GetValue(AcceptsReturnProperty); }
            set { this.SetValue(AcceptsReturnProperty, value); }
        }

        private static void OnAcceptsReturnChanged(DependencyObject obj,
           DependencyPropertyChangedEventArgs e)
        {
            InputTextBox c = obj as InputTextBox;
            if (c != null)
            {
                c.LText.AcceptsReturn = c.AcceptsReturn;
            }
        }

        /// <summary>
        /// for TextBox property
        /// </summary>
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)this.GetValue(TextAlignmentProperty); }
            set { this.SetValue(TextAlignmentProperty, value); }
        }

        private static void OnTextAlignmentChanged(DependencyObject obj,
           DependencyPropertyChangedEventArgs e)
        {
            InputTextBox c = obj as InputTextBox;
            if (c != null)
            {
                c.LText.TextAlignment = c.TextAlignment;
            }
        }

        /// <summary>
        /// 読み込み専用
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)this.GetValue(IsReadOnlyProperty); }
            set { this.SetValue(IsReadOnlyProperty, value); }
        }

        private static void OnIsReadOnlyChanged(DependencyObject obj,
           DependencyPropertyChangedEventArgs e)
        {
            InputTextBox c = obj as InputTextBox;
            if (c != null)
            {
                c.LText.IsReadOnly = c.IsReadOnly;
                // A read-only box is taken out of the tab order, so keyboard navigation skips it.
                if (c.IsReadOnly)
                {
                    c.LText.IsTabStop = false;
                }
                else
                {
                    c.LText.IsTabStop = true;
                }
                c.Refresh();
            }
        }
        #endregion

        #region 表示

        /// <summary>
        /// There are three cases. When focused, the real Text is shown in black. When unfocused and
        /// empty, the placeholder is shown. When unfocused with text, the display is the same as
        /// the focused case. Background is pink if the text contains '■', otherwise WhiteSmoke when
        /// read-only and White when editable.
        /// </summary>
        private void Refresh()
        {
            if (labelBrush == null)
            {
                // Opaque grey-blue: alpha 255, red 150, green 172, blue 182.
                labelBrush = new SolidColorBrush(Color.FromArgb(255, 150, 172, 182));
            }
            if (this.LText.IsFocused)
            {
                // 編集中
                this.LText.Text = this.Text;

                // テキストの黒、ラベルの灰色が同じ場合にUndoを無効化する。
                // 無効化し忘れてThis UndoManager is not yet ready, UndoActionsに格納されていないレコードが発生するのを防ぐ
                if ((this.LText.Foreground == labelBrush) && (this.LText.FontStyle == FontStyles.Oblique))
                {
                    // Turning undo off discards the undo history, and turning it back on starts it
                    // empty. This runs only when leaving the placeholder style. Any exception from
                    // the toggle is ignored.
                    try
                    {
                        this.LText.IsUndoEnabled = false;
                        this.LText.IsUndoEnabled = true;
                    }
                    catch { }
                }

                this.LText.Foreground = Brushes.Black;
                this.LText.FontStyle = FontStyles.Normal;
                // The '■' check takes priority over the read-only colour.
                if ((!string.IsNullOrEmpty(this.Text)) && this.Text.IndexOf('■') >= 0)
                {
                    this.LText.Background = Brushes.LightPink;
                }
                else
                {
                    if (this.IsReadOnly)
                    {
                        this.LText.Background = Brushes.WhiteSmoke;
                    }
                    else
                    {
                        this.LText.Background = Brushes.White;
                    }
                }
            }
            else
            {
                // フォーカスはずれた
                if (string.IsNullOrEmpty(this.Text))
                {
                    // ラベル表現
                    editting = false;
                    // A read-only empty box shows nothing rather than the label. The editting flag
                    // was cleared just above, so this write does not feed back into Text.
                    if (!this.IsReadOnly)
                    {
                        this.LText.Text = this.Label;
                    }
                    else
                    {
                        this.LText.Text = string.Empty;
                    }
                    editting = true;
                    // The placeholder style is applied whether the shown text is the label or
                    // empty.
                    this.LText.Foreground = labelBrush;
                    this.LText.FontStyle = FontStyles.Oblique;
                    if (this.IsReadOnly)
                    {
                        this.LText.Background = Brushes.WhiteSmoke;
                    }
                    else
                    {
                        this.LText.Background = Brushes.White;
                    }
                }
                else
                {
                    // Unfocused with a value: the same steps as the focused branch, including the
                    // undo reset when coming from the placeholder style.
                    this.LText.Text = this.Text;
                    // テキストの黒、ラベルの灰色が同じ場合にUndoを無効化する。
                    // 無効化し忘れてThis UndoManager is not yet ready, UndoActionsに格納されていないレコードが発生するのを防ぐ
                    if ((object.ReferenceEquals(this.LText.Foreground, labelBrush)) && (this.LText.FontStyle == FontStyles.Oblique))
                    {
                        try
                        {
                            this.LText.IsUndoEnabled = false;
                            this.LText.IsUndoEnabled = true;
                        }
                        catch { }
                    }
                    this.LText.Foreground = Brushes.Black;
                    this.LText.FontStyle = FontStyles.Normal;
                    if ((!string.IsNullOrEmpty(this.Text)) && this.Text.IndexOf('■') >= 0)
                    {
                        this.LText.Background = Brushes.LightPink;
                    }
                    else
                    {
                        if (this.IsReadOnly)
                        {
                            this.LText.Background = Brushes.WhiteSmoke;
                        }
                        else
                        {
                            this.LText.Background = Brushes.White;
                        }
                    }
                }
            }
        }
        #endregion

        #region テキストボックスのイベント


        void Text_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {

            // Copies the IME state set on this UserControl to the inner box, so callers set it on
            // the outer control.
            InputMethod.SetPreferredImeState(this.LText, InputMethod.GetPreferredImeState(this));
            this.Refresh();
        }

        void Text_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Refresh();
        }

        void Text_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (editting 
               )
            {
                // Writing Text runs its change callback, which calls Refresh. While focused,
                // Refresh writes the same string back into LText.
                this.Text = this.LText.Text;
            }
        }

        #region support MultiCharaters
        /// <summary>
        /// PreviewDrop runs before the drop is inserted. Focusing and refreshing first replaces a
        /// shown placeholder with the real, empty text, so dropped text is not mixed into the
        /// label.
        /// </summary>
        void Text_PreviewDrop(object sender, DragEventArgs e)
        {
            try
            {
                this.LText.Focus();
                this.Refresh();
            }
            catch
            {
            }
        }
        #endregion
        #endregion
    }
}
