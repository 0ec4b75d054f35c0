/*
 * Splits a file name into three parts: an upper-case category (the text before the first digit),
 * an id (from that digit on) and an extension. It also builds a storage path that spreads files
 * over subfolders keyed by the last two characters of the id. Setting FileName parses a name into
 * the three fields, and reading FileName puts them back together. MakeHashFileName reads the
 * fields directly and through FileName, so they must be filled by the constructor, FileName or the
 * properties before it is called.
 */
using System;
using System.IO;

namespace TalbeRel.G2 {
    /// <summary>
    /// `Úà¼Û¼Uð²É·é644Ü½Ìü¯Ì^ª`¼Ìtª¢êÂÌNX
    /// t@CÍG2ÉÄù¯·ÄévLè¶¸ÌÂ\«]nªéª¼ÌÏüÍL
    /// </summary>
    public class HashFileName {
        /// <summary> t@CÌíª </summary>
        private string _category = string.Empty;
        /// <summary> cf[^t@CÌê </summary>
        private string _id = string.Empty;
        /// <summary> gqq </summary>
        private string _ext = string.Empty;
        /// <summary> RXgN^ </summary>
        public HashFileName() {
        }

        /// <summary> RXgN^ </summary>
        public HashFileName(string filename) {
            this.FileName = filename;
        }

        /// <summary> t@CÌíª </summary>
        public string Category {
            set { _category = value; }
            get { return _category; }
        }

        /// <summary> cf[^t@CÌê </summary>
        public string Id {
            set { _id = value; }
            get { return _id; }
        }

        /// <summary> gqq </summary>
        public string Ext {
            set { _ext = value; }
            get { return _ext; }
        }

        /// <summary> é½Ì§O(üÍpÅå¼AoÍ¬¶) </summary>
        public string FileName {
            get {
                string s = _category;
                s += _id;
                if (!string.IsNullOrEmpty(_ext)) {
                    // An extension parsed by the setter already starts with a dot. One set through
                    // Ext without a dot, such as "txt", gets the dot added here.
                    if (!".".Equals(_ext.Substring(0, 1))) {
                        s += '.';
                    }
                    s += _ext;
                }
                return s;
            }
            set {
                string s = Path.GetFileNameWithoutExtension(value);
                // A value whose name part is empty, such as null or ".txt", leaves all three
                // fields as they were.
                if ( !string.IsNullOrEmpty(s) ) {
                    s = s.ToUpper(); // pæ¶ÉÏ·
                    // Example: "ab123.txt" becomes "AB123" and its first digit is at index 2,
                    // giving category "AB", id "123" and ext ".TXT". A name with no digit is all
                    // category with an empty id.
                    int pos = s.IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });
                    if (0 <= pos) {
                        _category = s.Substring(0, pos);
                        _id = s.Substring(pos);
                    } else {
                        _category = s;
                        _id = string.Empty;
                    }
                    _ext = Path.GetExtension(value);
                    if (!string.IsNullOrEmpty(_ext)) {
                        _ext = _ext.ToUpper(); // pæ¶ÉÏ·
                    }
                } 
            }
        }

        /// <summary>
        /// `Úà¼Û¼Uð²É·é644Ü½Ìü¯Ì^ªðæ¾
        /// </summary>
        public string MakeHashFileName() {
            string hash;
            int idlen = _id.Length;
            // The hash is the id's last two characters, padded on the left with '0'. An empty id
            // gives "00", id "7" gives "07" and id "123" gives "23".
            if ( idlen <= 0) {
                hash = "00";
            } else if ( idlen == 1) {
                hash = "0";
                hash += _id;
            } else {
                hash = _id.Substring(idlen - 2, 2);
            }
            hash = hash.ToUpper(); // pæ¶ÉÏ·
            
            string fn = FileName;
            string res = _category;
            // With category "AB", id "123" and ext ".TXT" the result is AB\23\AB123.TXT. With no
            // category the path starts at the hash. When both the category and the file name are
            // empty the result is empty.
            if (!string.IsNullOrEmpty(res) || !string.IsNullOrEmpty(fn)) {   
                if (!string.IsNullOrEmpty(res)) {
                    res += '\\';
                }
                res += hash;
                if (!string.IsNullOrEmpty(res)) {
                    res += '\\';
                }
                res += fn;
            }
            return res;
        }
    }
};
