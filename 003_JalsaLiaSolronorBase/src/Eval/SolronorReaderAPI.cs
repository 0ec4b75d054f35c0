/*
 * Reads literal text from any character stream that implements the interface below, where getChar
 * returns false at end of input and ungetChar puts a character back. skipSpace consumes blanks and
 * stops on the first other character, which stays consumed. getNumericConstantString builds a
 * number's text from a first character already read plus integer digits, an optional '.' with
 * fraction digits, and an optional exponent marker d, D, e or E with an optional sign and digits,
 * using getDigitString for each run of digits. After each part the first character that does not
 * fit is put back, so the caller's next read starts right after the number.
 */
using System;
using System.Linq;
using System.Text;

namespace JalsaLia.SolronorBase.Eval
{
    internal static class SolronorReaderAPI
    {
        /// 空白を読み飛ばす
        ///　ストリーム終了したらfalseを返す
        ///　チャラと読み捨て　／　ストリーム終了 で終わったら
        public static bool skipSpace<_CharStream>(out char ch, _CharStream cstm) where _CharStream : ICSolronorInputCharIt_CSolronorString
        {
            bool bRes;
            while (true)
            {
                bRes = cstm.getChar(out ch);
                if (bRes)
                {
                    if (Char.IsWhiteSpace(ch))
                        continue;
                    else
                        break;
                }
                break;
            }

            return bRes;
        }
        /// 先頭から数値文字列を取り出す
        /// 取り出した後のゲタ句は終端文字
        /// 数値部分最初の文字は決まっている
        ///		ChFirstChar
        public static string getNumericConstantString<_CharStream>(_CharStream cstm, char chFirstChar) where _CharStream : ICSolronorInputCharIt_CSolronorString
        {
            StringBuilder strbldNumeric = new StringBuilder();
            strbldNumeric.Append(chFirstChar);
            //整数部をとにかくゲット
            strbldNumeric.Append(getDigitString<_CharStream>(cstm));

            //次の文字取得
            char ch;
            // Example: with '1' already read and "2.5e-3+1" left, the text becomes "12.5e-3" and
            // '+' is left unread; with '7' read and ")" left, the text is "7" and ')' stays
            // unread.
            bool bGet = cstm.getChar(out ch);
            if (bGet)
            {
                //小数点？
                if (ch == '.')
                {
                    strbldNumeric.Append(ch);
                    //小数点以下をとにかく読みだす
                    strbldNumeric.Append(getDigitString<_CharStream>(cstm));
                }
                else//小数点ではない->ゲタ句
                    cstm.ungetChar(ch);

                //次の文字取得（基数処理）
                bGet = cstm.getChar(out ch);
                if (bGet)
                {
                    // The exponent marker is accepted whether or not a fraction was read, as in
                    // "3E2", and is kept even when no digits follow it.
                    if (ch == 'd' || ch == 'D' || ch == 'e' || ch == 'E')
                    {
                        strbldNumeric.Append(ch);
                        char chSign;
                        bGet = cstm.getChar(out chSign);
                        if (bGet)
                        {
                            if (chSign == '+' || chSign == '-')
                                strbldNumeric.Append(chSign);
                            else//符号はない
                                cstm.ungetChar(chSign);
                        }
                        strbldNumeric.Append(getDigitString<_CharStream>(cstm));
                    }
                    else//基数文字ではない->ゲタ句
                        cstm.ungetChar(ch);
                }
            }// if (bGet)

            return strbldNumeric.ToString();
        }
        /// <summary>
        /// 先頭から数値文字列を取り出す
        /// 取り出した後のゲタ句は終端文字
        /// </summary>
        /// <param name="cstm"></param>
        /// <returns></returns>
        public static string getDigitString<_CharStream>(_CharStream cstm) where _CharStream : ICSolronorInputCharIt_CSolronorString
        {
            StringBuilder strbldNumeric = new StringBuilder();
            char ch;
            bool bGet = true;
            // Stops at end of input or at the first non-digit, which is put back; the result is
            // empty if the next character is not a digit.
            while (bGet)
            {
                bGet = cstm.getChar(out ch);
                if (bGet)
                {
                    if (char.IsDigit(ch))
                    {
                        strbldNumeric.Append(ch);
                    }
                    else//整数ではない
                    {
                        cstm.ungetChar(ch);
                        break;
                    }
                }
            }

            return strbldNumeric.ToString();
        }
    }//class SolronorReaderAPI

    /// <summary>
    /// 文字ストリームインターフェース
    /// </summary>
    internal interface ICSolronorInputCharIt_CSolronorString
    {
        /// <summary>
        /// ストリーム終端ならfalseを返す
        /// trueは得た文字を返す
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        bool getChar(out char ch);
        /// <summary>
        /// 常にtrueを返す
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        bool ungetChar(char ch);
    }

}//namespace JalsaLia.SolronorBase.Eval
