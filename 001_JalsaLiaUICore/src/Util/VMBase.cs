/*
 * Base for bindable objects: subclasses call OnPropertyChanged with a property name to raise
 * PropertyChanged, which does nothing when no handler is attached.
 */
using System.ComponentModel;


namespace JalsaLia.UI.Core.Util
{
	public class VMBase : INotifyPropertyChanged
	{
		/// <summary>
		/// プロパティ変更通知イベント
		/// </summary>
		/// <param name="propertyName">変更するプロパティの名前</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		/// <summary>
		/// プロパティ変更イベント
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
