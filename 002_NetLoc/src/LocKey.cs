using System;

namespace NetLoc
{
	/// <summary>
	/// Identifies one localizable text: its path (where it is used) and its English text.
	/// </summary>
	public class LocKey
	{
		public LocKey(string path, string text)
		{
			Path = path;
			Text = text;
		}

		public string Path { get; private set; }

		public string Text { get; private set; }

		public override bool Equals(object obj)
		{
			LocKey other = obj as LocKey;
			return other != null && other.Path == Path && other.Text == Text;
		}

		public override int GetHashCode()
		{
			return (Path ?? "").GetHashCode() ^ (Text ?? "").GetHashCode();
		}

		public override string ToString()
		{
			return Path + "=" + Text;
		}
	}
}
