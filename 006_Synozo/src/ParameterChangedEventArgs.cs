using System;

namespace Synozo
{
	/// <summary>
	/// A setting of a project changed: which one, its value before (null when it was never set)
	/// and after.
	/// </summary>
	public class ParameterChangedEventArgs : EventArgs
	{
		public ParameterChangedEventArgs(ScrText.ParamName paramName, string oldValue, string newValue)
		{
			ParamName = paramName;
			OldValue = oldValue;
			NewValue = newValue;
		}

		public ScrText.ParamName ParamName { get; private set; }
		public string OldValue { get; private set; }
		public string NewValue { get; private set; }
	}
}
