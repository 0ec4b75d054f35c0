/*
 * Joins one record's fields into a single comma-separated line using RFC 4180 quoting and adds no
 * line terminator; XSVWriter appends the CRLF.
 */
#pragma warning disable 1591

using System.Text;

namespace TalbeRel.CSV
{
	public abstract class XSVFormatter : IXSVFormatter
	{
		public abstract string Format(string[] fields);
	}

    public class RFC4180XSVFormatter : XSVFormatter
    {
        public override string Format(string[] fields)
        {
            // A null array gives an empty line instead of an error.
            if ( fields == null ) return string.Empty;
            StringBuilder output = new StringBuilder();
            for ( int i = 0; i < fields.Length; i++ )
            {
                if ( i > 0 ) output.Append( ',' );
                output.Append( ValidateValue(fields[i]) );
            }
            return output.ToString();
        }
        private string ValidateValue( string value )
        {
			// RFC 4180: a field holding a comma, a double quote or a line break is quoted, inner quotes doubled.
			if ( value != null && value.IndexOfAny( new char[] { ',', '"', '\r', '\n' } ) >= 0 )
				return "\"" + value.Replace( "\"", "\"\"" ) + "\"";
			// Null fields pass through, and StringBuilder.Append of null adds nothing, so a null
			// field and "" are written the same way.
			return value;
        }
    }
}
