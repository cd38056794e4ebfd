/*
 * Holds editor options in which each setting may be left unset. ApplyOptions merges another
 * instance into this one, overwriting only the fields that are set there, so options can be
 * layered.
 */
using System.Windows.Forms;

namespace Adaptor
{
	public class FirefoxHtmlEditorOptions
	{
		/// <summary>
		/// Null means unset, so a later ApplyOptions leaves the current value in place.
		/// </summary>
		public bool? Graphite;
		public bool? Debug;
		public bool? CacheX11InputFocus;
		public bool? SimulatedBeforeNavigate;
		public bool? WhiteSpacePreWrap;
		public bool? EnableFindDialog;

		public IHtmlEditorCopyPaste CopyPasteImplementation;

		/// <summary>
		/// A null argument throws NullReferenceException on the first field read.
		/// </summary>
		public void ApplyOptions(FirefoxHtmlEditorOptions firefoxOptions)
		{
			if (firefoxOptions.Graphite != null)
			{
				Graphite = firefoxOptions.Graphite;
			}

			if (firefoxOptions.Debug != null)
			{
				Debug = firefoxOptions.Debug;
			}

			if (firefoxOptions.CacheX11InputFocus != null)
			{
				CacheX11InputFocus = firefoxOptions.CacheX11InputFocus;
			}

			if (firefoxOptions.SimulatedBeforeNavigate != null)
			{
				SimulatedBeforeNavigate = firefoxOptions.SimulatedBeforeNavigate;
			}

			if (firefoxOptions.WhiteSpacePreWrap != null)
			{
				WhiteSpacePreWrap = firefoxOptions.WhiteSpacePreWrap;
			}

			if (firefoxOptions.EnableFindDialog != null)
			{
				EnableFindDialog = firefoxOptions.EnableFindDialog;
			}

			if (firefoxOptions.CopyPasteImplementation != null)
			{
				CopyPasteImplementation = firefoxOptions.CopyPasteImplementation;
			}

		}
	}
}
