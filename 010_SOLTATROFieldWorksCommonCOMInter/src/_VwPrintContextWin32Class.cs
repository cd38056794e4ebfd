using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SOLTATRO.Utils;

namespace SOLTATRO.FieldWorks.Common.COMInterfaces
{
	/// <summary>
	/// Implementation of IVwPrintContext.
	/// </summary>
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("5E9FB977-66AE-4c16-A036-1D40E7713573")]
	internal class _VwPrintContextWin32Class : VwPrintContextWin32, IVwPrintContext
	{
		/// <summary>
		/// Gets the Graphics object.  Useful for changing page orientation and other Win32 settings.
		/// </summary>
		public virtual extern IVwGraphics Graphics
		{
			// Read-only here; set the graphics object through SetGraphics, since this interface
			// has no setter for it.
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// Gets the first page number.
		/// </summary>
		/// <value>The first page number.</value>
		public virtual extern int FirstPageNumber
		{
			// The first page number as given to SetPagePrintInfo, so read it only after that call.
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// Determines if the page is in the range set in SetPagePrintInfo
		/// </summary>
		/// <param name="nPageNo">Page number.</param>
		/// <returns>
		/// 	<c>true</c> if the page number is desired; otherwise, <c>false</c>.
		/// </returns>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern bool get_IsPageWanted(int nPageNo);

		/// <summary>
		/// Determines if the current page is the last page wanted
		/// </summary>
		/// <param name="nPageNo">Page number.</param>
		/// <returns>
		/// 	<c>true</c> if the page number wanted is after <c>nPageNo</c>; otherwise, <c>false</c>.
		/// </returns>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern bool get_AreMorePagesWanted(int nPageNo);

		/// <summary>
		/// Gets a value indicating whether the print job is aborted.  Used to check for
		/// cancellation of job from the print dialog.
		/// </summary>
		/// <value><c>true</c> if aborted; otherwise, <c>false</c>.</value>
		public virtual extern bool Aborted
		{
			// RequestAbort asks for this flag to become true; a print loop should poll it between
			// pages to honour a cancel from the dialog.
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// Gets the number of copies to print.
		/// </summary>
		/// <value>The copies.</value>
		public virtual extern int Copies
		{
			// Copies and Collate give back the nCopies and fCollate values passed to
			// SetPagePrintInfo.
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// Gets a value indicating whether to collate: print the document in order.
		/// </summary>
		/// <value><c>true</c> if collate; otherwise, <c>false</c>.</value>
		public virtual extern bool Collate
		{
			// Together with Copies this decides the output order: when true, whole sets of pages
			// are printed one after another; when false, each page is repeated before the next
			// one.
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// Returns the header specified in SetHeaderString.
		/// </summary>
		/// <param name="grfvhp">The grfvhp.</param>
		/// <param name="_n">The n.</param>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern ITsString get_HeaderString(VwHeaderPositions grfvhp, int _n);

		/// <summary>
		/// Returns the margins.
		/// </summary>
		/// <param name="_dxpLeft">Dxp left.</param>
		/// <param name="_dxpRight">Dxp right .</param>
		/// <param name="_dypHeader">Dyp header.</param>
		/// <param name="_dypTop">Dyp top.</param>
		/// <param name="_dypBottom">Dyp bottom.</param>
		/// <param name="_dypFooter">Dyp footer.</param>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void GetMargins(out int _dxpLeft, out int _dxpRight,
			out int _dypHeader, out int _dypTop,
			out int _dypBottom, out int _dypFooter);

		/// <summary>
		/// Signal the printing engine that a new page is about to start.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void OpenPage();

		/// <summary>
		/// Signal the printing engine that a page is finished.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void ClosePage();

		/// <summary>
		/// Signal the printing engine that a doc is starting.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void OpenDoc();

		/// <summary>
		/// Signal the printing engine that a doc is finishing.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void CloseDoc();

		/// <summary>
		/// Gets the last page number.
		/// </summary>
		/// <value>The last page no.</value>
		public virtual extern int LastPageNo
		{
			// Together with FirstPageNumber this bounds the pages; get_IsPageWanted and
			// get_AreMorePagesWanted test page numbers against the range set in SetPagePrintInfo.
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		/// Sets the header mask that determines which headers are enabled.
		/// </summary>
		/// <value>The header mask.</value>
		public virtual extern VwHeaderPositions HeaderMask
		{
			// Write-only. The mask only switches header positions on or off; the text for each
			// position comes from SetHeaderString. VwHeaderPositions is a flag set, so one value
			// can cover several positions.
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		/// <summary>
		/// Sets the header string.
		/// </summary>
		/// <param name="grfvhp">The grfvhp.</param>
		/// <param name="_tss">Text of header.</param>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetHeaderString(VwHeaderPositions grfvhp, ITsString _tss);

		/// <summary>
		/// Sets the margins from the left, right, top, header, bottom, and footer.
		/// </summary>
		/// <param name="dxpLeft">The dxp left.</param>
		/// <param name="dxpRight">The dxp right.</param>
		/// <param name="dypHeader">The dyp header.</param>
		/// <param name="dypTop">The dyp top.</param>
		/// <param name="dypBottom">The dyp bottom.</param>
		/// <param name="dypFooter">The dyp footer.</param>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetMargins(int dxpLeft, int dxpRight, int dypHeader, int dypTop,
			int dypBottom, int dypFooter);

		/// <summary>
		/// Sets the info relating to the print job.  Must call before using print context to do
		/// a print job.
		/// </summary>
		/// <param name="nFirstPageNo">First page no.</param>
		/// <param name="nFirstPrintPage">First print page.</param>
		/// <param name="nLastPrintPage">Last print page.</param>
		/// <param name="nCopies">The number of copies.  Supplied by print dialog.</param>
		/// <param name="fCollate">if set to <c>true</c> [collate].</param>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetPagePrintInfo(int nFirstPageNo, int nFirstPrintPage, int nLastPrintPage,
			int nCopies, bool fCollate);

		/// <summary>
		/// Sets the graphics object.
		/// </summary>
		/// <param name="_vg">The vg.</param>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetGraphics(IVwGraphics _vg);

		/// <summary>
		/// Requests that the abort variable be set to true.  Used for cancel button on print
		/// dialog.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void RequestAbort();

		/// <summary>
		/// Aborts the doc.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void AbortDoc();
	}
}
