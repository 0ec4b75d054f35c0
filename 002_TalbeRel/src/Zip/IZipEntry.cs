/*
 * Read-only view of one archive entry, with a stream of its content.
 */
using System;
using System.IO;

namespace TalbeRel.Zip
{
	public interface IZipEntry
	{
		string FileName { get;}
		bool IsDirectory { get;}
		DateTime LastModified { get;}
		Stream GetInputStream();

	}
}
