using System;

namespace TalbeRel.Zip
{
	/// <summary>
	/// Zip解凍機能のインターフェイスです。
	/// </summary>
	public interface IZipExtractor : IDisposable
	{
		IZipEntry[] Entries { get;}
		bool ExistEntry(string name);
		/// <summary>
		/// DNZipFile returns null for an unknown name instead of throwing.
		/// </summary>
		IZipEntry GetEntry(string name);
		/// <summary>
		/// すべての圧縮ファイルを解凍します
		/// </summary>
		/// <param name="path">解凍先</param>
		void ExtractAll(string path);
	}
}
