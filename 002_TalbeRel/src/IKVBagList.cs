/*
 * Declares a list of IKVBag entries that can write itself into an XML node.
 */
using System.Collections.Generic;
using System.Xml;

namespace TalbeRel
{
	/// <summary>
	/// IKVBagのリスト
	/// </summary>
	public interface IKVBagList : IList<IKVBag>
	{
		void ToXml(XmlNode nd);
	}
}
