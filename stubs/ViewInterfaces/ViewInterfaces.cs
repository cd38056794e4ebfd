// Stand-in for the COM interfaces of the outside native view library (and of its writing-system and
// text-string libraries) that 010's class wrappers implement or name. The native library is not here:
// nothing creates those classes. Each interface holds exactly the members the wrappers implement;
// the types they only name are empty.
namespace SOLTATRO.FieldWorks.Common.COMInterfaces
{
	public interface ITsTextProps
	{
	}

	public interface ITsString
	{
	}

	public interface IVwStylesheet
	{
	}

	public interface IVwGraphics
	{
	}

	public interface ILgWritingSystemFactory
	{
	}

	/// <summary>The character render properties (chrp) that IVwPropertyStore.get_ChrpFor gives.</summary>
	public struct LgCharRenderProps
	{
	}

	public enum VwOverlayFlags
	{
	}

	public enum VwHeaderPositions
	{
	}

	public interface IVwPropertyStore
	{
		int get_IntProperty(int nID);
		string get_StringProperty(int sp);
		LgCharRenderProps get_ChrpFor(ITsTextProps _ttp);
		IVwStylesheet Stylesheet { set; }
		ILgWritingSystemFactory WritingSystemFactory { set; }
		IVwPropertyStore ParentStore { get; }
		ITsTextProps TextProps { get; }
		IVwPropertyStore get_DerivedPropertiesForTtp(ITsTextProps _ttp);
	}

	/// <summary>The COM class interface of the property store.</summary>
	public interface VwPropertyStore : IVwPropertyStore
	{
	}

	public interface IVwOverlay
	{
		string Name { get; set; }
		string Guid { get; set; }
		int PossListId { get; set; }
		VwOverlayFlags Flags { get; set; }
		string FontName { get; set; }
		void FontNameRgch(SOLTATRO.Utils.ArrayPtr _rgch);
		int FontSize { get; set; }
		int MaxShowTags { get; set; }
		int CTags { get; }
		void GetDbTagInfo(int itag, out int _hvo, out uint _clrFore, out uint _clrBack, out uint _clrUnder,
			out int _unt, out bool _fHidden, SOLTATRO.Utils.ArrayPtr _rgchGuid);
		void SetTagInfo(string _rgchGuid, int hvo, int grfosm, string bstrAbbr, string bstrName,
			uint clrFore, uint clrBack, uint clrUnder, int unt, bool fHidden);
		void GetTagInfo(string _rgchGuid, out int _hvo, out string _bstrAbbr, out string _bstrName,
			out uint _clrFore, out uint _clrBack, out uint _clrUnder, out int _unt, out bool _fHidden);
		void GetDlgTagInfo(int itag, out bool _fHidden, out uint _clrFore, out uint _clrBack,
			out uint _clrUnder, out int _unt, out string _bstrAbbr, out string _bstrName);
		void GetDispTagInfo(string _rgchGuid, out bool _fHidden, out uint _clrFore, out uint _clrBack,
			out uint _clrUnder, out int _unt, SOLTATRO.Utils.ArrayPtr _rgchAbbr, int cchMaxAbbr, out int _cchAbbr,
			SOLTATRO.Utils.ArrayPtr _rgchName, int cchMaxName, out int _cchName);
		void RemoveTag(string _rgchGuid);
		void Sort(bool fByAbbr);
		IVwOverlay Merge(IVwOverlay _vo);
	}

	/// <summary>The COM class interface of the overlay.</summary>
	public interface VwOverlay : IVwOverlay
	{
	}

	public interface IVwPrintContext
	{
		IVwGraphics Graphics { get; }
		int FirstPageNumber { get; }
		bool get_IsPageWanted(int nPageNo);
		bool get_AreMorePagesWanted(int nPageNo);
		bool Aborted { get; }
		int Copies { get; }
		bool Collate { get; }
		ITsString get_HeaderString(VwHeaderPositions grfvhp, int _n);
		void GetMargins(out int _dxpLeft, out int _dxpRight, out int _dypHeader, out int _dypTop,
			out int _dypBottom, out int _dypFooter);
		void OpenPage();
		void ClosePage();
		void OpenDoc();
		void CloseDoc();
		int LastPageNo { get; }
		VwHeaderPositions HeaderMask { set; }
		void SetHeaderString(VwHeaderPositions grfvhp, ITsString _tss);
		void SetMargins(int dxpLeft, int dxpRight, int dypHeader, int dypTop, int dypBottom, int dypFooter);
		void SetPagePrintInfo(int nFirstPageNo, int nFirstPrintPage, int nLastPrintPage, int nCopies, bool fCollate);
		void SetGraphics(IVwGraphics _vg);
		void RequestAbort();
		void AbortDoc();
	}

	/// <summary>The COM class interface of the Windows print context.</summary>
	public interface VwPrintContextWin32 : IVwPrintContext
	{
	}
}
