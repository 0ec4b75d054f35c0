/*
 * Presents tokenizer output as an IDataReader that produces one record of string fields per Read.
 * ReadNextRecord pulls tokens up to a record end and collects the values in a list. The indexer,
 * GetString, GetFieldValue(int), FieldCount and GetItems read that list until the next Read clears
 * it. Only positional string access works; name lookup, schema queries and the other typed
 * accessors throw NotImplementedException. Disposing the reader releases the tokenizer.
 */
#pragma warning disable 1591

using System;
using System.IO;
using System.Data;
using System.Collections.Generic;

namespace TalbeRel.CSV
{
	public class XSVReader : IDataReader
	{
		/// <summary>
		/// Owned by this reader and disposed together with it.
		/// </summary>
		private IXSVTokenizer m_tokenizer;
		private bool m_disposed = false;
		/// <summary>
		/// Fields of the current record, in column order; cleared and refilled by each Read.
		/// </summary>
		private List<string> mItems = new List<string>();

		public XSVReader( TextReader txtReader )
		{
			// The default tokenizer splits on commas and uses RFC 4180 quoting.
			m_tokenizer = new RFC4180XSVTokenizer( txtReader );
		}
		/// <summary>
		/// Takes ownership of the given tokenizer, so disposing this reader also disposes it.
		/// </summary>
		public XSVReader( IXSVTokenizer tokenizer )
		{
			m_tokenizer = tokenizer;
		}
		~XSVReader()
		{
			Dispose( false );
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool disposing )
		{
			// Only an explicit Dispose or Close releases the tokenizer and sets m_disposed; the
			// finalizer touches no other managed object.
			if ( disposing )
			{
				if ( !m_disposed && m_tokenizer != null )
				{
					m_tokenizer.Dispose();
					m_tokenizer = null;
				}
				m_disposed = true;
			}			
		}

		private bool ReadNextRecord()
		{
			mItems.Clear();

			// Checking before NextToken avoids asking for more tokens after the end has been
			// reached. The check after it catches a stream that ends where a record would start,
			// such as after a trailing line break, so "a,b\r\n" gives one record and then false.
			if ( m_tokenizer.TokenType == XSVTokenType.EndOfStream ) return false;
			m_tokenizer.NextToken();
			if ( m_tokenizer.TokenType == XSVTokenType.EndOfStream ) return false;
			// field holds the latest Field value until a delimiter or record end commits it. An
			// empty field produces no Field token, so the reset "" is committed instead: "a,,b"
			// gives [a, "", b].
			string field = "";
			while ( true )
			{
				bool finish = false;
				switch ( m_tokenizer.TokenType )
				{
					case XSVTokenType.Field:
						field = m_tokenizer.TokenValue;
						break;
					case XSVTokenType.Delimiter:	// 区切りでフィールドを確定する
						mItems.Add( field );
						field = "";
						break;
					// Both EndOfRecord and EndOfStream close the record, so a last line without a
					// line break is still returned. A blank line gives a record with one empty
					// field. An EndOfStream token stays current, so the next Read returns false at
					// its first check.
					default:
						mItems.Add( field );
						field = "";
						finish = true;
						break;
				}
				if ( finish ) break;
				
				m_tokenizer.NextToken();
			}

			return true;
		}

		public int RecordsAffected {
			get {
				// -1 is the IDataReader value for a reader whose statement changed no rows.
				return -1;
			}
		}
		public bool IsClosed {
			get {
				// True only after Dispose or Close has run.
				if ( m_disposed == false ) return false;
				return true;
			}
		}
		public bool NextResult()
		{
			// 複数の結果セットには対応しない
			return false;
		}
		void IDataReader.Close()
		{
			this.Dispose();
		}
		public bool Read()
		{
			// At the end of input this returns false, and FieldCount is then 0 because the list
			// was already cleared.
			return ReadNextRecord();
		}

		int IDataReader.Depth {
			get {
				return 0;
			}
		}

		object IDataRecord.this[string name] {
			get {
				return GetFieldValue(name);
			}
		}
		object IDataRecord.this[int i] {
			get {
				return GetFieldValue( i );
			}
		}

		DataTable IDataReader.GetSchemaTable()
		{
			throw new NotImplementedException("GetSchemaTable");
		}
		int IDataRecord.GetInt32( int i )
		{
			throw new NotImplementedException("GetInt32");
		}
		object IDataRecord.GetValue(int i)
		{
			throw new NotImplementedException("GetValue");
		}
		bool IDataRecord.IsDBNull(int i)
		{
			throw new NotImplementedException("IsDBNull");
		}
		long IDataRecord.GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			throw new NotImplementedException("GetBytes");
		}
		byte IDataRecord.GetByte(int i)
		{
			throw new NotImplementedException("GetByte");
		}
		Type IDataRecord.GetFieldType(int i)
		{
			throw new NotImplementedException("GetFieldType");
		}
		decimal IDataRecord.GetDecimal(int i)
		{
			throw new NotImplementedException("GetDecimal");
		}
		int IDataRecord.GetValues(object[] values)
		{
			throw new NotImplementedException("GetValues");
		}
		string IDataRecord.GetName(int i)
		{
			throw new NotImplementedException("GetName");
		}
		Int64 IDataRecord.GetInt64(int i)
		{
			throw new NotImplementedException("GetInt64");
		}
		double IDataRecord.GetDouble(int i)
		{
			throw new NotImplementedException("GetDouble");
		}
		Boolean IDataRecord.GetBoolean(int i)
		{
			throw new NotImplementedException("GetBoolean");
		}
		Guid IDataRecord.GetGuid(int i)
		{
			throw new NotImplementedException("GetGuid");
		}
		DateTime IDataRecord.GetDateTime(int i)
		{
			throw new NotImplementedException("GetDateTime");
		}
		int IDataRecord.GetOrdinal(string name)
		{
			throw new NotImplementedException("GetOrdinal");
		}
		string IDataRecord.GetDataTypeName(int i)
		{
			throw new NotImplementedException("GetDataTypeName");
		}
		float IDataRecord.GetFloat(int i)
		{
			throw new NotImplementedException("GetFloat");
		}
		IDataReader IDataRecord.GetData(int i)
		{
			throw new NotImplementedException("GetData");
		}
		long IDataRecord.GetChars( int i, long fieldoffset, char[] buffer, int bufferoffset, int length )
		{
			throw new NotImplementedException("GetChars");
		}
		string IDataRecord.GetString( int i )
		{
			// An index outside the current record throws ArgumentOutOfRangeException from the
			// list.
			return mItems[i];
		}
		char IDataRecord.GetChar( int i )
		{
			throw new NotImplementedException("GetChar");
		}
		Int16 IDataRecord.GetInt16( int i )
		{
			throw new NotImplementedException("GetInt16");
		}

		/// <summary>
		/// 列名を指定して現在のレコードの値を得ます(未対応)
		/// </summary>
		/// <param name="field"></param>
		/// <returns></returns>
		public string GetFieldValue( String field )
		{
			throw new NotImplementedException("GetFieldValue");
		}

		/// <summary>
		/// 列番号を指定して現在のレコードの値を得ます
		/// </summary>
		/// <param name="field"></param>
		/// <returns></returns>
		public string GetFieldValue( int field )
		{
			// Index 0 is the first field of the current record.
			return mItems[field];
		}

		public int FieldCount {
			get {
				return this.mItems.Count;
			}
		}

		public string[] GetItems()
		{
			// Returns a copy, so later Read calls do not change the returned array.
			return mItems.ToArray();
		}
	}
}
