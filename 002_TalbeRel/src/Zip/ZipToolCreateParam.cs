/*
 * Holds archive options: code page 932, Unicode off and an empty password by default. Setting
 * UseUnicode to true makes CodePage ignored.
 */
namespace TalbeRel.Zip
{
	/// <summary>
	/// Zipツール作成の作成パラメータクラス
	/// </summary>
	public class ZipToolCreateParam
	{
		private bool _bUseUnicode = false;
		/// <summary>
		/// 圧縮ファイル中での文字セットを指定します
		/// </summary>
		public int CodePage
		{
			get { return _cp; }
			set { _cp = value; }
		}
		/// <summary>
		/// ユニコードで作成するか。（CodePage設定を無視します。）
		/// </summary>
		public bool UseUnicode
		{
			get { return _bUseUnicode; }
			set { _bUseUnicode = value;}
		}

		/// <summary>
		/// Zip圧縮したファイルのパスワード
		/// </summary>
		public string Password
		{
			get { return _Password; }
			set { _Password = value; }
		}

		/// <summary>
		/// This default applies whenever CodePage is not set; GetEncoding reads it only when
		/// UseUnicode is false.
		/// </summary>
		private int _cp = 932;
		private string _Password = string.Empty;
	}
}
