/*
 * Buffers the fields of one record and writes them as a single formatted line ending in CRLF. Call
 * AddField for each field and then Write; Write clears the buffer so the next record starts empty.
 * Disposing closes the wrapped TextWriter.
 */
#pragma warning disable 1591

using System;
using System.IO;
using System.Collections.Generic;

namespace TalbeRel.CSV
{
	public class XSVWriter : IDisposable
	{
		private bool disposed = false;
		private TextWriter writer;
		private TalbeRel.CSV.IXSVFormatter formatter;
        private List<string> items = new List<string>();

		public XSVWriter( TextWriter writer )
		{
			this.writer = writer;
			// The default formatter uses commas and RFC 4180 quoting.
			formatter = new RFC4180XSVFormatter();
		}
		public XSVWriter( TextWriter writer, IXSVFormatter formatter )
		{
			this.writer = writer;
			this.formatter = formatter;
		}
		~XSVWriter()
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
			if ( disposing )
			{
				// Only an explicit Dispose closes the writer, and only once.
				if ( !disposed && writer != null )
				{
					writer.Dispose();
					writer = null;
				}
				disposed = true;
			}			
		}

		public void AddField( string value )
		{
			items.Add( value );
		}

		public void Write()
		{
			// With the default formatter, calling Write with no fields still writes an empty line.
			string unit = formatter.Format( items.ToArray() );
			writer.Write( unit );
			writer.Write( "\r\n" );
			items.Clear();
		}
	}
}
