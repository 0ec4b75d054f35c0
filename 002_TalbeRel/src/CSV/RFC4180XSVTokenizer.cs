/*
 * Splits a character stream into Field, Delimiter, EndOfRecord and EndOfStream tokens, one per
 * NextToken call. It uses the base class's one-character pushback to look ahead after a CR, after
 * a quote inside a quoted field, and at the end of an unquoted field.
 */
#pragma warning disable 1591

using System.IO;
using System.Text;


namespace TalbeRel.CSV
{
	// https://tools.ietf.org/html/rfc4180 に沿ったCSVの字句解析
	internal class RFC4180XSVTokenizer : XSVTokenizer
	{
		public RFC4180XSVTokenizer( TextReader reader ) : base( reader )
		{
		}
		public override void NextToken()
		{
			// Once EndOfStream has been reported, later calls leave the token unchanged.
			if ( EndOfStream ) return;

			int ch = GetCh();
			
			// EndOfStream
			if ( IsEndOfStream(ch) )
			{
				SetToken( XSVTokenType.EndOfStream, "" );
				return;
			}

			// Comma 
			if ( IsDelimiter(ch) )
			{
				SetToken( XSVTokenType.Delimiter, Int2String(ch) );
				return;
			}

			// CRLF
			if ( ch == CR )
			{
				string value = Int2String(ch);
				// A lone CR also ends a record; the character after it is pushed back.
				int ch2 = GetCh();
				if ( ch2 == LF )
				{
					value = value + Int2Char(ch2);
				}
				else
				{
					UngetCh( ch2 );
				}
				SetToken( XSVTokenType.EndOfRecord, value );
				return;
			}

			// LF
			if ( ch == LF )
			{
				SetToken( XSVTokenType.EndOfRecord, Int2String(ch) );
				return;
			}

			// Field
			StringBuilder buffer = new StringBuilder();
			bool quote = false;
			// The opening quote is not kept in the value.
			if ( IsQuoteChar(ch) )
			{
				quote = true;
			}
			else
			{
				buffer.Append( Int2Char(ch) );
			}
			while ( true )
			{
				ch = GetCh();
				if ( IsEndOfStream(ch) ) break;
				if ( quote )
				{
					if ( IsQuoteChar(ch) )
					{
						// Inside quotes, a doubled quote is an escaped quote, so "a""b" yields
						// a"b. A single quote ends quoting, and any characters after it up to the
						// next delimiter or line break are appended unquoted.
						int ch2 = GetCh();
						if ( IsQuoteChar(ch2) )
						{
							buffer.Append( Int2Char(ch2) );
						}
						else
						{
							quote = false;
							UngetCh( ch2 );
						}
					}
					else
					{
						buffer.Append( Int2Char(ch) );
					}
				}
				else
				{
					// The terminator is pushed back so the next call returns it as its own token;
					// line breaks inside quotes stay in the value, and an unclosed quote runs to
					// the end of the stream.
					if ( IsDelimiter(ch) || ch == CR || ch == LF )
					{
						UngetCh( ch );
						break;
					}
					buffer.Append( Int2Char(ch) );
				}
			}
			SetToken( XSVTokenType.Field, buffer.ToString() );
		}
	}
}
