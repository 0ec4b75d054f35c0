/*
 * Generic clone contract that adds a typed CopyFrom to System.ICloneable.
 */
using System;

namespace TalbeRel
{
	public interface ICloneable<T> : System.ICloneable
	{
		void CopyFrom(T other);
	}
}
