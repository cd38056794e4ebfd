/*
 * Implements markup-services calls over the Firefox editor by creating markup pointers bound to
 * that editor and copying positions between text ranges and pairs of pointers. Both move methods
 * treat their interface arguments as the concrete adaptor types, so they expect objects created by
 * this adaptor layer.
 */
using System.Windows.Forms;
using Adaptor;

namespace Adaptor
{
	public partial class MarkupServicesAdaptor: HtmlDocumentAdaptor, quavitra.IMarkupServices2
	{
		public MarkupServicesAdaptor(FirefoxHtmlEditor adaptor)
			: base(adaptor)
		{
		}

		#region IMarkupServices2 Members

		public void CreateMarkupPointer(out quavitra.IMarkupPointer ppPointer)
		{
			ppPointer = new MarkupPointerAdaptor(FirefoxHtmlEditor);
		}

		public void MovePointersToRange(quavitra.IHTMLTxtRange pIRange, quavitra.IMarkupPointer pPointerStart, quavitra.IMarkupPointer pPointerFinish)
		{
			Adaptor.HtmlRangeObjectAdaptor range = (Adaptor.HtmlRangeObjectAdaptor)pIRange;
			MarkupPointerAdaptor start = (MarkupPointerAdaptor)pPointerStart;
			MarkupPointerAdaptor finish = (MarkupPointerAdaptor)pPointerFinish;

			// The end position is the range start plus its length; a range at offset 10 with
			// length 5 puts the finish pointer at 15.
			int finishPosition = range.Offset + range.Length ;
			start.SetLocation(range.Offset, range.GetStartPointer());
			finish.SetLocation(finishPosition, range.GetEndPointer());
		}

		public void MoveRangeToPointers(quavitra.IMarkupPointer pPointerStart, quavitra.IMarkupPointer pPointerFinish, quavitra.IHTMLTxtRange pIRange)
		{
			(pIRange as Adaptor.HtmlRangeObjectAdaptor).SetFromMarkupPointers(pPointerStart, pPointerFinish);
		}

		#endregion
	}
}
