namespace TalbeRel.Zip
{
	/// <summary>
	/// Zipツールの実装を作成するFactoryのインターフェイス
	/// </summary>
	public interface IZipToolFactory
	{
		/// <summary>
		/// 圧縮ツールを生成します
		/// </summary>
		/// <param name="createParam">作成パラメータ</param>
		/// <returns>IZipCreator実装が返却されます</returns>
		IZipCreator CreateZipCreator(ZipToolCreateParam createParam);
		/// <summary>
		/// 解凍ツールを生成します
		/// </summary>
		/// <param name="zipFile">ファイル名</param>
		/// <param name="createParam">作成パラメータ</param>
		/// <returns>IZipExtractor実装が返却されます</returns>
		IZipExtractor CreateZipExtractor(string zipFile, ZipToolCreateParam createParam);
	}
}
