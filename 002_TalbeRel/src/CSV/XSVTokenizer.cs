/*
 * Holds the state that concrete XSV tokenizers share: the current token type and value, the
 * delimiter, and a one-slot pushback over a TextReader. A subclass implements NextToken by reading
 * with GetCh, returning at most one character with UngetCh before the next GetCh, and publishing
 * the result with SetToken. Disposing closes the underlying reader.
 */
#pragma warning disable 1591

using System;
using System.IO;

namespace TalbeRel.CSV
{
	internal abstract class XSVTokenizer : IXSVTokenizer
	{
		public const char DELIMITER_COMMA = ',';
		public const char DELIMITER_TAB = '\t';

		// Constants
		protected const int CR = 13;
		protected const int LF = 10;
		
		// Fields
		string mTokenValue = string.Empty;
		/// <summary>
		/// Stays Init until the first NextToken, so EndOfStream is false before reading starts.
		/// </summary>
		XSVTokenType mTokenType = XSVTokenType.Init;
		bool mDisposed;
		
		/// <summary>
		/// Holds one character, or -1 for end of input, so an end seen during look-ahead is
		/// returned as an end again.
		/// </summary>
		int mPushbackChar = -1;
		bool mPushback;
		/// <summary>
		/// Comma by default; DELIMITER_TAB can be assigned for tab-separated input.
		/// </summary>
		char mDelimiter = DELIMITER_COMMA;
		TextReader mReader;
		
		// Constructors
		protected XSVTokenizer( TextReader reader )
		{
			mReader = reader;
		}
		~XSVTokenizer()
		{
			Dispose( false );
		}

		// Functions
		public abstract void NextToken();
		
		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		public void Close()
		{
			this.Dispose();
		}

		public bool IsClosed {
			get {
				if ( mDisposed == false ) return false;
				return true;
			}
		}

		protected virtual void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// free managed objects
				if ( !mDisposed && mReader != null )
				{
					mReader.Dispose();
					mReader = null;
				}
				mDisposed = true;
			}			
		}

		protected bool IsEndOfStream( int ch )
		{
			// TextReader.Read returns -1 at the end of input; any negative value is treated as the
			// end.
			if ( ch < 0 ) return true;
			return false;
		}
		protected bool IsDelimiter( int ch )
		{
			if ( ch == mDelimiter ) return true;
			return false;
		}
		protected bool IsQuoteChar( int ch )
		{
			if ( ch == '"' )
				return true;
			return false;
		}

		protected char Int2Char( int charCode )
		{
			// Callers check for the end of the stream first, because casting -1 gives U+FFFF.
			return (char)charCode;
		}
		protected string Int2String( int charCode )
		{
			return Int2Char(charCode).ToString();
		}

		protected int GetCh()
		{
			int result;
			// A pushed-back character is returned before anything new is read, and the slot is
			// emptied so that character comes back only once.
			if ( mPushback )
			{
				result = mPushbackChar;
				mPushback = false;
				return result;
			}
			result = mReader.Read();
			return result;
		}
		protected void UngetCh( int ch )
		{
			// A second UngetCh without a GetCh in between would lose a character, so it throws
			// ApplicationException.
			if ( mPushback )
				throw new ApplicationException( "XSVTokenizer:UngetCh既にプッシュバックされた文字があります" );
			mPushback = true;
			mPushbackChar = ch;
			return;
		}

		// Propaties
		public char Delimiter {
			set {
				mDelimiter = value;
			}
			get {
				return mDelimiter;
			}
		}
		public XSVTokenType TokenType {
			get {
				return mTokenType;
			}
		}
		public string TokenValue {
			get {
				return mTokenValue;
			}
		}
		protected void SetToken( XSVTokenType tType, string value )
		{
			mTokenType = tType;
			mTokenValue = value;
		}

		public bool EndOfStream {
			get {
				// True only after a subclass has set an EndOfStream token.
				if ( TokenType != XSVTokenType.EndOfStream ) return false;
				return true;
			}
		}
	}
}
