using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SOLTATRO.Utils;

namespace SOLTATRO.FieldWorks.Common.COMInterfaces
{
	/// <summary>
	/// Overlay class.
	/// </summary>
	[ComImport]
	[Guid("73F5DB01-3D2A-11d4-8078-0000C0FB81B5")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ClassInterface(ClassInterfaceType.None)]
	internal class _VwOverlayClass
		: VwOverlay, IVwOverlay
	{
		/// <summary>
		/// Get or set the name of the overlay
		/// </summary>
		public virtual extern string Name
		{
			// Every accessor carries InternalCall with an extern body, so the runtime routes the
			// call through COM to the native object named by the class Guid; no managed code runs
			// here.
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			// The setter needs its own InternalCall attribute, because the attribute on the getter
			// does not cover it.
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		/// <summary>
		/// Get or set the guid of the parent CmPossibilityList
		/// </summary>
		public virtual extern string Guid
		{
			// This property is typed as a string, not System.Guid, so callers pass and receive the
			// guid in text form.
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		/// <summary>
		/// Get or set the id of the parent CmPossibilityList
		/// </summary>
		public virtual extern int PossListId
		{
			// As with the other accessors, a getter or setter without InternalCall would be an
			// extern member with no implementation.
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		/// <summary>
		/// Combo flags to determine if the overlay is hidden, on, show abbreviation, show name, or set explicitly
		/// </summary>
		public virtual extern VwOverlayFlags Flags
		{
			// VwOverlayFlags is a combination of flags, so one set replaces every flag at once;
			// read the current value and change single bits to keep the others.
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		/// <summary>
		/// Get or set the font this overlay is set to display names in
		/// </summary>
		public virtual extern string FontName
		{
			// FontName returns a managed string, while FontNameRgch fills a caller-supplied
			// ArrayPtr with the same name as characters.
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		/// <summary>
		/// Get the font this overlay is set to display names in as a character array
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void FontNameRgch(
			[MarshalAs(UnmanagedType.CustomMarshaler,
				 MarshalType = "SOLTATRO.FieldWorks.Common.COMInterfaces.ArrayPtrMarshaler")] ArrayPtr _rgch);

		/// <summary>
		/// Sets or gets the point size for names
		/// </summary>
		public virtual extern int FontSize
		{
			// A point size, going by the summary; the wrapper passes the int through without
			// checking its range.
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		/// <summary>
		/// Sets or gets the maximum number of overlay names to show
		/// </summary>
		public virtual extern int MaxShowTags
		{
			// Limits only how many names are shown; CTags still counts every overlay.
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		/// <summary>
		/// Get the count of overlays
		/// </summary>
		public virtual extern int CTags
		{
			// Read-only. The itag argument of GetDbTagInfo and GetDlgTagInfo is a position in the
			// list that this count sizes.
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// Get an overlay by position in the list
		/// </summary>
		/// <param name="itag">index to overlay in list</param>
		/// <param name="_hvo">hvo of overlay in list</param>
		/// <param name="_clrFore">Get foreground color</param>
		/// <param name="_clrBack">Get background color </param>
		/// <param name="_clrUnder">Get underline color</param>
		/// <param name="_unt">Get underline type</param>
		/// <param name="_fHidden">Get whether overlay is hidden or not</param>
		/// <param name="_rgchGuid">Receives the guid of the overlay</param>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void GetDbTagInfo(int itag, out int _hvo,
			out uint _clrFore,
			out uint _clrBack,
			out uint _clrUnder,
			out int _unt, out bool _fHidden,
			[MarshalAs(UnmanagedType.CustomMarshaler,
				 MarshalType = "SOLTATRO.FieldWorks.Common.COMInterfaces.ArrayPtrMarshaler")] ArrayPtr _rgchGuid);

		/// <summary>
		/// Sets the information for an overlay
		/// </summary>
		/// <param name="_rgchGuid">Guid of overlay you want to tweak</param>
		/// <param name="clrFore">Set foreground color</param>
		/// <param name="clrBack">Set background color</param>
		/// <param name="clrUnder">Set underline color</param>
		/// <param name="unt">Set underline type</param>
		/// <param name="fHidden">Set the overlay hidden or not</param>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetTagInfo(string _rgchGuid, int hvo, int grfosm, string bstrAbbr, string bstrName,
			uint clrFore, uint clrBack, uint clrUnder, int unt, bool fHidden);

		/// <summary>
		/// Gets the information for an overlay by guid
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void GetTagInfo(string _rgchGuid, out int _hvo,
			out string _bstrAbbr,
			out string _bstrName,
			out uint _clrFore,
			out uint _clrBack,
			out uint _clrUnder,
			out int _unt, out bool _fHidden);

		/// <summary>
		/// Gets an overlay by position from the original list of overlays
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void GetDlgTagInfo(int itag, out bool _fHidden,
			out uint _clrFore,
			out uint _clrBack,
			out uint _clrUnder,
			out int _unt, out string _bstrAbbr,
			out string _bstrName);

		/// <summary>
		/// Gets an overlay by guid.  This rtns a string abbrev
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void GetDispTagInfo(string _rgchGuid, out bool _fHidden,
			out uint _clrFore,
			out uint _clrBack,
			out uint _clrUnder,
			out int _unt,
			[MarshalAs(UnmanagedType.CustomMarshaler,
				 MarshalType = "SOLTATRO.FieldWorks.Common.COMInterfaces.ArrayPtrMarshaler")] ArrayPtr _rgchAbbr,
			int cchMaxAbbr, out int _cchAbbr,
			[MarshalAs(UnmanagedType.CustomMarshaler,
				 MarshalType = "SOLTATRO.FieldWorks.Common.COMInterfaces.ArrayPtrMarshaler")] ArrayPtr _rgchName,
			int cchMaxName, out int _cchName);

		/// <summary>
		/// Removes an overlay from the property
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void RemoveTag(string _rgchGuid);

		/// <summary>
		/// Use to sort the list of overlays by name or abbreviation
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void Sort(bool fByAbbr);

		/// <summary>
		/// Merge an overlay with another overlay set
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern IVwOverlay Merge(IVwOverlay _vo);
	}
}
