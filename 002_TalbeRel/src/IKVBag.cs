/*
 * Declares a string-keyed dictionary that also allows access, insertion and removal by index. It
 * can round-trip through a string or XML, be cloned, compared and merged. Most getters and setters
 * report success as a bool, and retrieved values come back through out parameters.
 */
using System;
using System.Collections.Generic;
using TalbeRel.Xml;

namespace TalbeRel
{
	/// <summary>
	/// KeyValueBag. 
	/// 範囲外の要素値を取得しようとした時は、Exceptionを返します
	/// XMLは放棄された昔の関係をMigrationの為に保持しています
	/// </summary>
	public interface IKVBag : IDictionary<string, string>, IXmlConvert, ICloneable, IEnumerable<KeyValuePair<string, string>>
	{
		string this[int index] { get; set; }
		bool SetValue(string key, string value);
		bool GetValue(string key, out string value);
		bool SetValueAt(int index, string value);
		bool InsertKVAt(int index, string key, string value);
		bool GetKeyAt(int index, out string key);
		bool GetValueAt(int index, out string value);
		int ContainsKeyAt(string key);
		bool RemoveAt(int index);
		IKVBag CloneKVBag();
		bool AddFrom(IKVBag SrcKVB);
		string ToString();
		bool FromString(string kvbString);
		bool IsSame(IKVBag other);
		void CopyFrom(IKVBag other);
	}
}
