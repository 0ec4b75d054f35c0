/*
 * Round-trips KVBag and KVBagList through their text-file, XML-file and string forms, and
 * exercises the XmlCvtUtility helpers and XElement value getters they use. Each test writes to a
 * fresh temporary path from Temp, reads it back and compares with IsSame or Equals, so the saved
 * form must keep every key and value exactly. Sample supplies the awkward cases: non-ASCII keys, a
 * key holding '=', a value with tab, newline and quotes, and an empty value.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using TalbeRel;
using TalbeRel.Xml;
using Xunit;

namespace JalsaLia.Tests.TalbeRel
{
    public class KVBagXmlTests
    {
        /// <summary>
        /// A new GUID per call keeps tests from sharing a file; the caller chooses only the
        /// extension.
        /// </summary>
        static string Temp(string ext) { return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ext); }

        static KVBag Sample()
        {
            var kvb = new KVBag();
            kvb.Add("名前", "甲野 太郎");
            kvb.Add("a=b", "x\ty\n\"z\"=1");
            kvb.Add("空", "");
            return kvb;
        }

        [Fact]
        public void KVBagTextAndXmlFilesRoundTrip()
        {
            var kvb = Sample();
            var txt = Temp(".txt");
            Assert.True(KVBag.SaveTextFile(txt, kvb));
            // The text file is read as code page 932 (Shift-JIS). In it '=' is written as $(eq),
            // tab as $(tab), the newline as $(cr) and the double quote as $(dq), so an '=' inside
            // a key cannot be mistaken for the separator.
            Assert.Contains("a$(eq)b=x$(tab)y$(cr)$(dq)z$(dq)$(eq)1", File.ReadAllText(txt, System.Text.Encoding.GetEncoding(932)));
            Assert.True(kvb.IsSame(KVBag.LoadTextFile(txt)));

            var xml = Temp(".xml");
            Assert.True(KVBag.SaveXmlFile(xml, kvb));
            Assert.True(kvb.IsSame(KVBag.LoadXmlFile(xml)));
            // A fresh GUID path names no existing file, and loading it yields null instead of an
            // exception.
            Assert.Null(KVBag.LoadXmlFile(Temp(".xml")));

            var copy = new KVBag(kvb.ToString());
            Assert.True(kvb.IsSame(copy));
            Assert.Equal("x\ty\n\"z\"=1", copy["a=b"]);
            // FromString rejects malformed input by returning false, and the bag still holds its
            // three earlier entries.
            Assert.False(copy.FromString("<broken"));
            Assert.Equal(3, copy.Count);
            File.Delete(txt);
            File.Delete(xml);
        }

        [Fact]
        public void KVBagListXmlFileRoundTrip()
        {
            var list = new KVBagList { Sample() };
            var second = new KVBag();
            second.Add("k", "v");
            list.Add(second);
            var xml = Temp(".xml");
            Assert.True(KVBagList.SaveXmlFile(xml, list));
            var back = KVBagList.LoadXmlFile(xml);
            Assert.Equal(2, back.Count);
            // Equals compares bag contents rather than references, as the change to the loaded
            // copy on the next lines shows.
            Assert.True(list.Equals(back));
            Assert.Equal("v", back[1]["k"]);
            back[1].SetValue("k", "w");
            Assert.False(list.Equals(back));
            File.Delete(xml);
        }

        [Fact]
        public void KVBagTextFileKeepsCarriageReturns()
        {
            var kvb = new KVBag();
            kvb.Add("住所", "東京都\r\n千代田区");
            kvb.Add("次", "x\ry");
            var txt = Temp(".txt");
            Assert.True(KVBag.SaveTextFile(txt, kvb));
            var back = KVBag.LoadTextFile(txt);
            File.Delete(txt);
            Assert.Equal("東京都\r\n千代田区", back["住所"]);
            Assert.Equal("x\ry", back["次"]);
        }

        [Fact]
        public void KVBagListReadsOnlyItsOwnBagsAndMatchesEachBagOnce()
        {
            var a = new KVBag();
            a.Add("k", "1");
            var b = new KVBag();
            b.Add("k", "2");
            var doc = XmlCvtUtility.CreateDocument();
            var root = XmlCvtUtility.AddElement(doc, "Data");
            // Two lists are written side by side under one root. FromXml, given only the first
            // child, must stop at that list's own bags, so it yields just the bag holding "1".
            new KVBagList { a }.ToXml(root);
            new KVBagList { b, a }.ToXml(root);
            var first = new KVBagList();
            first.FromXml(root.FirstChild);
            Assert.Single(first);
            Assert.Equal("1", first[0]["k"]);

            // Each bag is paired with at most one partner, so the second a cannot reuse the first
            // a's match. Order does not matter, and a clone matches by content.
            Assert.False(new KVBagList { a, a }.Equals(new KVBagList { a, b }));
            Assert.True(new KVBagList { a, b }.Equals(new KVBagList { b, (IKVBag)a.Clone() }));
        }

        [Fact]
        public void XmlHelpersBuildAndReadDocuments()
        {
            var doc = XmlCvtUtility.CreateDocument();
            var root = XmlCvtUtility.AddElement(doc, "Root");
            XmlCvtUtility.AddElementValue(root, "Name", "値");
            XmlCvtUtility.AddAttributeValue(root, "Kind", "k1");
            // Element and attribute lookups ignore case, and a missing attribute comes back as an
            // empty string rather than null.
            Assert.Equal("値", XmlCvtUtility.GetElementValue(root, "name"));
            Assert.Equal("k1", XmlCvtUtility.GetAttributeValue(root, "KIND"));
            Assert.Equal(string.Empty, XmlCvtUtility.GetAttributeValue(root, "none"));
            Assert.Equal("値", root.GetXPathStringValue("Name"));
            root.AppendNewChildElement("Child", "c");
            Assert.Equal("c", root.GetXPathStringValue("Child"));

            var path = Temp(".xml");
            Assert.True(XmlCvtUtility.SaveDocument(path, doc));
            Assert.Equal("c", XmlCvtUtility.LoadDocument(path).DocumentElement.GetXPathStringValue("Child"));
            Assert.Null(XmlCvtUtility.LoadDocument(Temp(".xml")));

            // a bag written under Data/Bags puts its own KVBag element there
            var kvb = new KVBag();
            kvb.Add("key", "value");
            Assert.True(XmlCvtUtility.EntityToXmlFile(path, "Data/Bags", kvb));
            Assert.True(kvb.IsSame(XmlCvtUtility.EntityFromXmlFile<KVBag>(path, "Data/Bags/KVBag")));

            var lx = new LXDomDocument();
            // LXDomDocument keeps the path it loaded from, so Save with no argument writes the
            // change back to that same file.
            lx.Load(path);
            lx.Document.DocumentElement.AppendNewChildElement("Added", "1");
            lx.Save();
            Assert.Equal("1", XmlCvtUtility.LoadDocument(path).DocumentElement.GetXPathStringValue("Added"));
            File.Delete(path);

            var xe = XElement.Parse("<r><n>12</n><d>1.5</d><b>true</b><s>t</s><bad>x</bad></r>");
            // Each typed getter returns the supplied default when the element text does not parse,
            // and the nullable getter returns null for a missing element.
            Assert.Equal(12, xe.GetInt32Value("n", -1));
            Assert.Equal(-1, xe.GetInt32Value("bad", -1));
            Assert.Equal(1.5m, xe.GetDecimalValue("d", 0));
            Assert.True(xe.GetBoolValue("b", false));
            Assert.Equal("t", xe.GetStringValue("s"));
            Assert.Null(xe.GetNullableInt64Value("missing"));
        }
    }
}
