/*
 * A list of IKVBag items that round-trips through XML. SaveXmlFile and ToXmlDocument write one
 * KVBagList element holding each bag's own XML. LoadXmlFile and FromXmlDocument read that element
 * back into new KVBag objects. Clone copies each bag through the bag's own Clone, and Equals
 * compares two lists as multisets using IsSame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TalbeRel.Xml;

namespace TalbeRel {
    public class KVBagList : List<IKVBag>, IKVBagList {
        public static KVBagList LoadXmlFile(string fileName) {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            return KVBagList.FromXmlDocument(doc);
        }

        /// <summary>
        /// Returns true whenever it returns; a failure in ToXmlDocument or Save propagates as an
        /// exception.
        /// </summary>
        public static bool SaveXmlFile(string fileName, IKVBagList kvbList) {
            XmlDocument doc = KVBagList.ToXmlDocument(kvbList);
            doc.Save(fileName);
            return true;
        }


        public static KVBagList FromXmlDocument(XmlDocument doc) {
            if (doc == null) {
                throw new ArgumentNullException("XmlDocument doc");
            }
            var list = new KVBagList();
            // FromXml expects the KVBagList element itself, so the document element is passed here
            // and not the document.
            list.FromXml(doc.DocumentElement);
            return list;
        }

        public static XmlDocument ToXmlDocument(IKVBagList kvbList) {
            var doc = XmlCvtUtility.CreateDocument();
            kvbList.ToXml(doc);
            return doc;
        }

        public void ToXml(XmlNode nd) {
            if (nd == null) {
                throw new ArgumentNullException();   
            }
            // The list element is added under nd, and each bag then writes itself beneath it in
            // list order.
            var pnd = XmlCvtUtility.AddElement(nd, "KVBagList");
            foreach (IKVBag kvb in this) {
                kvb.ToXml(pnd);
            }
        }
        public void FromXml(XmlNode nd) {
            if (nd == null) {
                throw new ArgumentNullException();
            }
            // nd is the KVBagList element itself: only its KVBag children are read; existing
            // items are cleared only when the query returns a list.
            var nl = nd.SelectNodes("KVBag");
            if (nl == null) {
                return;
            } else {
                this.Clear();
                foreach (XmlNode node in nl) {
                    // Every item read becomes a concrete KVBag, whatever IKVBag types were
                    // written.
                    var kvb = new KVBag();
                    kvb.FromXml(node);
                    this.Add(kvb);
                }
            }
        }

        public object Clone() {
            var list = new KVBagList();
            foreach (IKVBag kvb in this) {
                // A bag whose Clone does not return an IKVBag is dropped, so the copy can be
                // shorter than this list.
                var ckvb = kvb.Clone() as IKVBag;
                if ( ckvb != null ) {
                    list.Add(ckvb);
                }
            }
            return list;
        }

        public bool Equals(IKVBagList other) {
            if ( other == null) {
                return false;
            }
            // Equal counts plus the one-to-one matching below make the two lists equal up to
            // order.
            if (this.Count != other.Count) {
                return false;
            }
            // Order does not matter; each bag here needs its own IsSame bag in other, and a bag in
            // other that has been matched is not matched again.
            var used = new bool[other.Count];
            foreach (IKVBag kvb1 in this) {
                bool found = false;
                for (int i = 0; i < other.Count; i++) {
                    // Example: [A, A] against [A, B] fails, because once A is used the second A
                    // finds only B left.
                    if (!used[i] && kvb1.IsSame(other[i])) {
                        used[i] = true;
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    return false;
                }
            }
            return true;
        }
    }
}
