/*
 * One recorded problem, holding a timestamp taken at construction, a message and an optional
 * exception, all of which can be changed afterwards. ToString gives the timestamp in brackets
 * followed by the message. ToDetailString adds the exception's text on a new line when there is an
 * exception.
 */
using System;

namespace TalbeRel
{
   public class TroubleContext : ITroubleContext {
        private DateTime _dtm;
        private string _msg = string.Empty;
        private Exception _ex;

        public TroubleContext() {
            // The parameterless constructor starts with an empty message rather than null.
            this.initProp(DateTime.Now, "", null);
        }

        public TroubleContext(string msg) {
            this.initProp(DateTime.Now, msg, null);
        }

        public TroubleContext(string msg, Exception ex) {
            this.initProp(DateTime.Now, msg, ex);
        }

        private void initProp(DateTime dtm, string msg, Exception ex) {
            this._dtm = dtm;
            this._msg = msg;
            this._ex = ex;
        }

        public DateTime TimeStamp {
            get { return _dtm; }
            set { _dtm = value; }
        }

        public string Message {
            get { return _msg; }
            set { _msg = value; }
        }

        public Exception Exception {
            get { return _ex; }
            set { _ex = value; }
        }

        public override string ToString() {
            // The time part is six digits with no separators, as in HHmmss, and the '/' in the
            // pattern is replaced by the culture's date separator.
            string ret = "[" +_dtm.ToString("yyyy/MM/dd HHmmss") + "] " ;
            ret += _msg;
            return ret;
        }

        public string ToDetailString() {
            if (this._ex == null) {
                return this.ToString();
            } else {
                // Uses the exception's own ToString, which includes its type and message and, when
                // present, its stack trace.
                return this.ToString() + "\n" + this._ex.ToString();
            }
        }
    }
}
