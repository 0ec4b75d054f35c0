/*
 * Parses the first record of a CSV string into its fields and returns null when the string holds
 * no record; any later lines are ignored.
 */
using System.IO;

namespace TalbeRel.CSV
{
    public class XSVUtility
    {
        public static string[] ParseCSVString(string csvString)
        {
            string[] items;

            RFC4180XSVTokenizer tokenizer = new RFC4180XSVTokenizer(new StringReader(csvString));
            using (XSVReader reader = new XSVReader(tokenizer))
            {
                // An empty string returns null, while "a,b\nc" returns [a, b].
                if (reader.Read() == false)
                {
                    items = null;
                }
                else
                {
                    items = reader.GetItems();
                }
            }

            return items;
        }
    }
}
