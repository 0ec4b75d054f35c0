using System;

namespace TalbeRel.Logging
{
	#region LogSeverity
	/// <summary>
	/// ログシビリティ
	/// </summary>
	public enum LogSeverity
	{
		/// <summary>
		/// Ordered from most to least severe, Critical = 0 to Verbose = 4, so a threshold can be
		/// compared numerically. Inserting a member shifts every later value.
		/// </summary>
		Critical,
		Error,
		Warning,
		Information,
		Verbose,
	}
	#endregion
	/// <summary>
	/// ログを提供するインターフェイスです。
	/// </summary>
	public interface ILog
	{
		/// <summary>
		/// ログを出力します。
		/// </summary>
		/// <param name="severity">ログシビリティ</param>
		/// <param name="message">メッセージ</param>
		void Write(LogSeverity severity, object message);
		/// <summary>
		/// ログを出力します。
		/// </summary>
		/// <param name="ex">例外</param>
		/// <param name="message">メッセージ</param>
		/// <param name="severity">ログシビリティ</param>
		void Write(Exception ex, object message, LogSeverity severity);
		/// <summary>
		/// 例外とメッセージのログを出力します。
		/// </summary>
		/// <param name="ex">例外</param>
		/// <param name="message">メッセージ</param>
		void Write(Exception ex, object message);
		/// <summary>
		/// 例外のログを出力します。
		/// </summary>
		/// <param name="ex">例外</param>
		void Write(Exception ex);
	}
}
