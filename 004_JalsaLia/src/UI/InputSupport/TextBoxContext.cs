/*
 * Holds a text box's position, size, border, font flags, orientation and text, and is exposed to
 * COM under a fixed ProgId and Guid. ClassInterfaceType.None means COM clients reach it only
 * through the interfaces it implements.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using JalsaLia.UI.InputSupport.NodeSelector;
using JalsaLia.UI.InputSupport.Style;
using JalsaLia.UI.InputSupport.TextBoxSetting;
using JalsaLia.Model.Style;
using JalsaLia.UI.InputSupport.Paragraph;
using JalsaLia.UI.InputSupport.Text;

namespace JalsaLia.UI.InputSupport
{
    //==================================================
    // TextBoxContext
    //==================================================
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("ValnoTo.TextBoxContext")]
    [Guid("2320172B-3DAF-4565-B9C4-D0CAAB0B33AC")] 
    public class TextBoxContext : ITextBoxContext
    {
        /// <summary>
        /// Defaults give a 100 by 20 box at (10, 10) with no border, horizontal layout and empty
        /// text; FontName stays null and every font style flag stays false.
        /// </summary>
        public TextBoxContext()
        {
            this.Left = 10;
            this.Top = 10;
            this.Width = 100;
            this.Height = 20;
            this.Border = false;
            this.IsVertical = false;
            this.Text = "";
        }
        public int Left{ get; set; }
        public int Top{ get; set; }
        public int Width{ get; set; }
        public int Height{ get; set; }
        public bool Border{ get; set; }
        public string FontName{ get; set;}
        public bool FontBold{ get; set; }
        public bool FontItalic{ get; set; }
        public bool FontStrikeThru{ get; set; }
        public bool FontUnderline{ get; set; }
        public bool IsVertical { get; set; }
        public string Text { get; set; }
    }
}
