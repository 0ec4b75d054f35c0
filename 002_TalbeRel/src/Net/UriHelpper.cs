namespace TalbeRel.Net
{
	/// <summary>
	/// リソース更新で起きるステータス
	/// </summary>
	public enum UriFileResourceUpdateStatus
	{
		/// <summary>
		/// サーバとの接続に成功
		/// </summary>
		Connected,
		/// <summary>
		/// ダウンロードしています
		/// </summary>
		Downloading,
		/// <summary>
		/// ダウンロード完了
		/// </summary>
		Finished,
	}
	/// <summary>
	/// UriFileResourceの更新結果
	/// </summary>
	public enum UriFileResourceUpdateResultStatus
	{
		/// <summary>
		/// 変更なし
		/// </summary>
		NotChange,
		/// <summary>
		/// レプレイス
		/// </summary>
		Replace,
		/// <summary>
		/// ユーザーが中断
		/// </summary>
		UserCancel
	}
}
