/*
 * Contract for building an archive: add files or directories, then save; it is disposable.
 */
using System;

namespace TalbeRel.Zip
{
	/// <summary>
	/// Zipファイル作成用インターフェイス
	/// </summary>
	public interface IZipCreator : IDisposable
	{
		void AddItem(string addFileOrDirectoryName);
		void AddItem(string addFileOrDirectoryName, string directoryPathInArchive);
		void Save(string fileName);
	}
}
