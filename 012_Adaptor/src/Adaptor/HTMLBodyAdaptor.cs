/*
 * Exposes the editor document's body element through the IHTMLBodyElement interface, building on
 * HTMLElementAdaptor for the general element behaviour. The numbered temp members have empty
 * bodies. createTextRange is the one member here that does work: it returns a range adaptor
 * spanning the body.
 */
using quavitra;

namespace Adaptor
{
	public class HTMLBodyAdaptor :
		HTMLElementAdaptor,
		IHTMLBodyElement
	{
		/// <summary>
		/// Passes adaptor.Document.Body to the base class, so the adaptor's Document must already
		/// exist when this is constructed, or the constructor throws.
		/// </summary>
		public HTMLBodyAdaptor(FirefoxHtmlEditor adaptor)
			: base(adaptor, adaptor.Document.Body)
		{

		}

		#region //interface IHTMLBodyElement
		/// <summary>
		/// temp1 through temp34 satisfy the interface but do nothing, so calling any of them has no
		/// effect.
		/// </summary>
		public void temp1()
		{
		}

		public void temp2()
		{
		}

		public void temp3()
		{
		}

		public void temp4()
		{
		}

		public void temp5()
		{
		}

		public void temp6()
		{
		}

		public void temp7()
		{
		}

		public void temp8()
		{
		}

		public void temp9()
		{
		}

		public void temp10()
		{
		}

		public void temp11()
		{
		}

		public void temp12()
		{
		}

		public void temp13()
		{
		}

		public void temp14()
		{
		}

		public void temp15()
		{
		}

		public void temp16()
		{
		}

		public void temp17()
		{
		}

		public void temp18()
		{
		}

		public void temp19()
		{
		}

		public void temp20()
		{
		}

		public void temp21()
		{
		}

		public void temp22()
		{
		}

		public void temp23()
		{
		}

		public void temp24()
		{
		}

		public void temp25()
		{
		}

		public void temp26()
		{
		}

		public void temp27()
		{
		}

		public void temp28()
		{
		}

		public void temp29()
		{
		}

		public void temp30()
		{
		}

		public void temp31()
		{
		}

		public void temp32()
		{
		}

		public void temp33()
		{
		}

		public void temp34()
		{
		}

		public IHTMLTxtRange createTextRange()
		{
			// Each call creates a new range object, so separate calls never share a range.
			HtmlRangeObjectAdaptor range = new HtmlRangeObjectAdaptor(this.m_firefoxHtmlEditor, false);
			// SelectAll runs before the range is handed back, so callers get a range already
			// covering the whole content instead of a fresh, empty one.
			range.SelectAll();
			return range;
		}
		#endregion //interface IHTMLBodyElement
	}
}
