using System.Collections.Specialized;
using TalbeRel.Logging.Provider;

namespace TalbeRel.Logging.Provider
{
	/// <summary>
	/// ランタイムオブジェクトプロバイダインターフェイス
	/// </summary>
	public interface ILogProvider
	{
		/// <summary>
		/// プロバイダの初期化
		/// </summary>
		/// <param name="args">初期化引数</param>
		void Init(NameValueCollection args);

		/// <summary>
		/// ログの書き込み
		/// </summary>
		/// <param name="logEntry"></param>
		void Write(LogEntry logEntry);
	}
}
