/*
 * Loads and saves LINQ to XML elements through IOUtils transaction streams and reads typed values
 * from child elements. Each getter looks up the first child element with the given name and
 * converts it with the XElement explicit operators. It returns the default, or null for the
 * nullable variants, when the parent or child is missing or the conversion throws. Names given as
 * plain strings match only elements without a namespace.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using TalbeRel.IO;
using System.IO;

namespace TalbeRel.Xml {
    public static class LXLinqExtentions {

        /// <summary>
        /// トランザクションストリームからロードする
        /// </summary>
        /// <param name="filePath">File Path</param>
        /// <returns>XElement</returns>
        public static XElement LoadByTransactStream(string filePath) {
            using (Stream stream = IOUtils.OpenTransactStream(filePath, IOUtils.TransactStreamMode.InputOnly)) {
                using (XmlTextReader tReader = new XmlTextReader(stream)) {
                    // External DTDs and entities are not resolved while parsing.
                    tReader.XmlResolver = null;
                    // The whole tree is loaded before the reader and stream are disposed, so the
                    // returned element does not need the file to stay open.
                    return XElement.Load(tReader);
                }
            }
        }

        /// <summary>
        /// ドキュメントをトランザクションストリームに保存する
        /// </summary>
        /// <param name="filePath">File Path</param>
        /// <returns>XElement</returns>
        public static void SaveByTransactStream(this XElement xe, string filePath) {
            // Encoding.UTF8 writes a byte order mark at the start of the output.
            SaveByTransactStream(xe, filePath, Encoding.UTF8);
        }

        /// <summary>
        /// ドキュメントをトランザクションストリームに保存する
        /// </summary>
        /// <param name="filePath">File Path</param>
        /// <param name="encoding">エンコーディング</param>
        /// <returns>XElement</returns>
        public static void SaveByTransactStream(this XElement xe, string filePath, Encoding encoding) {
            using (Stream stream = IOUtils.OpenTransactStream(filePath, IOUtils.TransactStreamMode.OutputOnly)) {
                // The writer is disposed first, which flushes the XML into the transaction stream
                // before that stream closes.
                using (XmlTextWriter tWriter = new XmlTextWriter(stream, encoding)) {
                    xe.Save(tWriter);
                }
            }
        }

        /// <summary>
        /// 要素を文字列型として取得する
        /// nullや空文字の場合は、既定値を返す
        /// </summary>
        /// <param name="name">要素名</param>
        /// <returns>取得した要素の値()</returns>
        public static string GetStringValue(this XElement xe, string name) {
            return GetStringValue(xe, name, string.Empty);
        }

        /// <summary>
        /// 要素を文字列型として取得する
        /// nullや空文字の場合は、既定値を返す
        /// </summary>
        /// <param name="name">要素名</param>
        /// <param name="defaultValue">既定値</param>
        /// <returns>取得した要素の値(既定値)</returns>
        public static string GetStringValue(this XElement xe, string name, string defaultValue) {
            if (xe != null) {
                XElement el = xe.Element(name);
                if (el != null) {
                    // An element with no text, such as <name/>, returns defaultValue. Value joins
                    // all descendant text, so nested markup yields its concatenated text.
                    if (!string.IsNullOrEmpty(el.Value)) {
                        return el.Value;
                    }
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// 要素をDateTimeのNullable型で取得する
        /// </summary>
        /// <param name="tagName">要素名</param>
        /// <returns>取得した要素の値(DateTime?)</returns>
        public static DateTime? GetNullableDateTimeValue(this XElement xe, string tagName) {
            if (xe != null) {
                try {
                    XElement el = xe.Element(tagName);
                    if (el != null) {
                        // The conversion expects xsd:dateTime text. An empty or malformed element
                        // throws inside the try, so the result is null, not an exception.
                        return (DateTime?)el;
                    }
                } catch {
                }
            }
            return null;
        }

        /// <summary>
        /// 要素をDateTimeで取得する
        /// </summary>
        /// <param name="tagName">要素名<name>
        /// <param name="defaultValue">既定値</param>
        /// <returns>取得した要素の値(既定値)</returns>
        public static DateTime GetDateTimeValue(this XElement xe, string tagName, DateTime defaultValue) {
            if (xe != null) {
                try {
                    XElement el = xe.Element(tagName);
                    if (el != null) {
                        // Same conversion as the nullable variant, but any failure returns
                        // defaultValue.
                        return (DateTime)el;
                    }
                } catch {
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// 要素をInt32型で取得する
        /// </summary>
        /// <param name="tagName">要素名<name>
        /// <param name="defaultValue">既定値</param>
        /// <returns>取得した要素の値(既定値)</returns>
        public static int GetInt32Value(this XElement xe, string tagName, int defaultValue) {
            if (xe != null) {
                try {
                    XElement el = xe.Element(tagName);
                    if (el != null) {
                        // Example: "42" gives 42, while "4.2", "abc" or a value beyond Int32 range
                        // throws in the conversion and yields defaultValue.
                        return (int)el;
                    }
                } catch {
                }
            }
            return defaultValue;
        }
        /// <summary>
        /// 要素をInt64型で取得する
        /// </summary>
        /// <param name="tagName">要素名<name>
        /// <param name="defaultValue">既定値</param>
        /// <returns>取得した要素の値(既定値)</returns>
        public static long GetInt64Value(this XElement xe, string tagName, long defaultValue) {
            if (xe != null) {
                try {
                    XElement el = xe.Element(tagName);
                    if (el != null) {
                        // The parse does not depend on culture, so "1000" converts and "1,000"
                        // yields defaultValue.
                        return (long)el;
                    }
                } catch {
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// 要素をInt64のNullable型で取得する
        /// </summary>
        /// <param name="tagName">要素名</param>
        /// <returns>取得した要素の値(long?)</returns>
        public static long? GetNullableInt64Value(this XElement xe, string tagName) {
            if (xe != null) {
                try {
                    XElement el = xe.Element(tagName);
                    if (el != null) {
                        // An element that is present but empty throws in the conversion and yields
                        // null, the same as a missing element.
                        return (long?)el;
                    }
                } catch {
                }
            }
            return null;
        }

        /// <summary>
        /// 要素をデシマル型で取得する
        /// </summary>
        /// <param name="tagName">要素名<name>
        /// <param name="defaultValue">既定値</param>
        /// <returns>取得した要素の値(既定値)</returns>
        public static decimal GetDecimalValue(this XElement xe, string tagName, decimal defaultValue) {
            if (xe != null) {
                try {
                    XElement el = xe.Element(tagName);
                    if (el != null) {
                        // '.' is the decimal separator regardless of culture, so "1.5" converts
                        // and "1,5" yields defaultValue.
                        return (decimal)el;
                    }
                } catch {
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// 要素をデシマルのNullable型で取得する
        /// </summary>
        /// <param name="tagName">要素名</param>
        /// <returns>取得した要素の値(decimal?)</returns>
        public static decimal? GetNullableDecimalValue(this XElement xe, string tagName) {
            if (xe != null) {
                try {
                    XElement el = xe.Element(tagName);
                    if (el != null) {
                        // Text that is present but not a valid decimal also returns null.
                        return (decimal?)el;
                    }
                } catch {
                }
            }
            return null;
        }

        /// <summary>
        /// 要素を真偽型で取得する
        /// </summary>
        /// <param name="tagName">要素名<name>
        /// <param name="defaultValue">既定値</param>
        /// <returns>取得した要素の値(既定値)</returns>
        public static bool GetBoolValue(this XElement xe, string tagName, bool defaultValue) {
            if (xe != null) {
                try {
                    XElement el = xe.Element(tagName);
                    if (el != null) {
                        // The bool conversion accepts "true", "false", "1" and "0", ignoring case.
                        // "yes" or an empty element gives defaultValue.
                        return (bool)el;
                    }
                } catch {
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// 要素をBoolean(真偽)のNullable型で取得する
        /// </summary>
        /// <param name="tagName">要素名</param>
        /// <returns>取得した要素の値(bool?)</returns>
        public static bool? GetNullableBoolValue(this XElement xe, string tagName) {
            if (xe != null) {
                try {
                    XElement el = xe.Element(tagName);
                    if (el != null) {
                        // Null is returned both for a missing element and for text the bool
                        // conversion rejects, so the two cases look the same to callers.
                        return (bool?)el;
                    }
                } catch {
                }
            }
            return null;
        }
    }
}
