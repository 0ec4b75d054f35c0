namespace TalbeRel.Zip.DNZ
{
	/// <summary>
	/// DotNetZipのライブラリを使用するIZipToolFactoryのインスタンスを生成するFactoryクラス
	/// </summary>
	public class DNZipToolFactory : IZipToolFactory
	{
		/// <summary>
		/// 圧縮ツールを生成します
		/// </summary>
		/// <param name="createParam">作成パラメータ</param>
		/// <returns>IZipCreator実装が返却されます</returns>
		public IZipCreator CreateZipCreator(ZipToolCreateParam createParam)
		{
			// Starts an empty archive for writing. Save later refuses a target that already
			// exists.
			return new DNZipFile(createParam);
		}
		/// <summary>
		/// 解凍ツールを生成します
		/// </summary>
		/// <param name="zipFile">ファイル名</param>
		/// <param name="createParam">作成パラメータ</param>
		/// <returns>IZipExtractor実装が返却されます</returns>
		public IZipExtractor CreateZipExtractor(string zipFile, ZipToolCreateParam createParam)
		{
			// Opens the file at once, so a missing or unreadable archive throws here rather than
			// on first use.
			return DNZipFile.Read(zipFile, createParam);
		}
	}
}
