using System;

namespace Utilities.Progress
{
	/// <summary>
	/// Every UI progress display implements this interface:
	/// * displays ProgressManager values by calling back to SetProgressText & SetProgressValue
	/// * tell the ProgressManager where to progress (cancel clicked, or program is closing)
	/// The display is on the UI thread
	/// Almost all ProgressDisplay-s are Windows.Forms.Forms
	/// </summary>
	public interface ProgressDisplay
	{
		void RegisterManager(ProgressManager mgr);
		void UnregisterManager(ProgressManager mgr);

		/// <summary>
		/// Almost all displays are Forms, so a caller on a worker thread must marshal these calls
		/// to the UI thread.
		/// </summary>
		void SetProgressText(string text);
		void SetProgressValue(double val);
	}
}
