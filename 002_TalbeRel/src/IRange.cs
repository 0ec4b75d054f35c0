namespace TalbeRel
{
	/// <summary>
	/// 範囲を持つオブジェクトのインターフェイスです。
	/// </summary>
	/// <typeparam name="T">構成要素の型</typeparam>
	public interface IRange<T>
	{
		/// <summary>
		/// 最小
		/// </summary>
		T Start { get; set; }
		/// <summary>
		/// 最大
		/// </summary>
		T End { get; set; }


		/// <summary>
		/// 範囲内。
		/// </summary>
		/// <param name="value">評価する値</param>
		/// <returns>評価値がStartと等しいかそれよりも大きい、Endよりも等しいかそれより小さい</returns>
		bool Hits(T value);
		/// <summary>
		/// 範囲内。
		/// </summary>
		/// <param name="value">評価する値</param>
		/// <param name="containsSmaller">Startと等しい値を範囲に含めるか</param>
		/// <param name="containsLarger">Endと等しい値を範囲に含めるか</param>
		/// <returns>評価値が範囲内であるか</returns>
		bool Hits(T value, bool containsSmaller, bool containsLarger);
	}
}
