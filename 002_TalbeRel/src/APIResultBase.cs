/*
 * Base for a Web API result. It holds a status value of type T, which callers set and read, and a
 * list of trouble entries. TroubleList creates the list on first read, so callers never see it as
 * null. The AddTrouble overloads append through that property, and two of them first wrap a
 * message, with or without an exception, in a TroubleContext.
 */
using System;
using System.Collections.Generic;


namespace TalbeRel {
    /// <summary>
    /// WebAPIÌµcÊÌÏÊ\¦N`
    /// </summary>
    public abstract class APIResultBase<T> {
        /// <summary> ¼æÊßèèU </summary>
        protected List<ITroubleContext> _troubleList;

        /// <summary>
        /// ¼æJúÊ
        /// </summary>
        public T Status { get; set; }

        /// <summary> ¼æÊß </summary>
        public IList<ITroubleContext> TroubleList {
            get {
                // The list is created here and not in a constructor, so nothing is allocated until
                // TroubleList is first read.
                if (_troubleList == null) {
                    _troubleList = new List<ITroubleContext>();
                }
                return _troubleList;
            }
        }

        /// <summary>
        /// ¼æÊä¼
        /// </summary>
        private void AddTrouble(ITroubleContext tc) {
            this.TroubleList.Add(tc);
        }

        /// <summary>
        /// ¼æÊä¼
        /// </summary>
        private void AddTrouble(string msg, Exception e) {
            this.TroubleList.Add( new TroubleContext(msg, e));
        }

        /// <summary>
        /// ¼æÊä¼
        /// </summary>
        private void AddTrouble(string msg) {
            this.TroubleList.Add( new TroubleContext(msg));
        }
    }
}
