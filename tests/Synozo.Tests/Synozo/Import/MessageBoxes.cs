using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Synozo.Tests.Synozo.Import
{
	/// <summary>
	/// Runs an action that may show message boxes, closing each box as it appears (a timer ticks in
	/// the box's own modal loop) and returning their captions in order.
	/// </summary>
	public static class MessageBoxes
	{
		public static List<string> CloseWhile(Action action)
		{
			return CloseWhile(action, form => true);
		}

		/// <summary>The same, closing only the boxes the filter picks (others are left to end by themselves).</summary>
		public static List<string> CloseWhile(Action action, Func<Form, bool> close)
		{
			List<string> captions = new List<string>();
			using (Timer timer = new Timer { Interval = 50 })
			{
				timer.Tick += (sender, e) =>
				{
					foreach (Form form in new List<Form>(Application.OpenForms.Cast<Form>()))
					{
						if (form.Modal && close(form))
						{
							captions.Add(form.Text);
							form.Close();
						}
					}
				};
				timer.Start();
				action();
				timer.Stop();
			}
			return captions;
		}

		/// <summary>The text of a message box: Mono's box paints it, kept in a field of its own.</summary>
		public static string Text(Form box)
		{
			return (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(box);
		}

		private static IEnumerable<T> Cast<T>(this System.Collections.IEnumerable items)
		{
			foreach (object item in items)
				yield return (T)item;
		}
	}
}
