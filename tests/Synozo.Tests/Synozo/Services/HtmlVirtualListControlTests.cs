/*
 * Sets the item count and the selection before the control's HTML document exists. EditorHost.Run
 * then waits until the document is loaded and the last row, row2, is present before asserting. The
 * RenderItem handler supplies each row's cell HTML from its index.
 */
using quavitra;
using Synozo.Tests.Adaptor;
using Xunit;

namespace Synozo.Tests.Synozo.Services
{
	[Collection("Projects")]
	public class HtmlVirtualListControlTests
	{
		[Fact]
		public void ListDrawsItsItemsOnceLoadedWithTheSelectionSetBefore()
		{
			var list = new HtmlVirtualListControl();
			list.RenderItem += (s, e) => e.Html = "<td>Item " + e.Index + "</td>";
			list.ItemCount = 3;
			list.SelectedIndex = 1;
			EditorHost.Run(list, () => list.HtmlEditor.IsDocumentLoaded && list.HtmlEditor.DocumentHTML.GetElementByID("row2") != null, () =>
			{
				IDocHTML doc = list.HtmlEditor.DocumentHTML;
				Assert.Equal("Item 0", doc.GetElementByID("row0").innerText);
				Assert.Equal("Item 2", doc.GetElementByID("row2").innerText);
				Assert.Equal("unselected", doc.GetElementByID("row0").className);
				Assert.Equal("selected", doc.GetElementByID("row1").className);
				// The selection set before loading is kept, and row1 carries the selected class.
				Assert.Equal(1, list.SelectedIndex);
			});
		}
	}
}
