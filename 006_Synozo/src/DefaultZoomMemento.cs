using Utilities;

namespace Synozo
{
	/// <summary>
	/// The zoom a window last used for a text, kept in the user's settings (Memento) under the
	/// window's key and the text's name; 1 for a text not zoomed yet.
	/// </summary>
	public class DefaultZoomMemento
	{
		public double Zoom = 1;

		public static double GetZoom(ScrText scrText, string key)
		{
			return Memento.Get<DefaultZoomMemento>(typeof(DefaultZoomMemento), key + ":" + scrText.Name).Zoom;
		}

		public static void SaveZoom(ScrText scrText, string key, double zoom)
		{
			Memento.Set(typeof(DefaultZoomMemento), key + ":" + scrText.Name, new DefaultZoomMemento { Zoom = zoom });
		}
	}
}
