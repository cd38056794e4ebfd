/*
 * Checks UndoRedoStack using a small change type. SetText saves the old text and applies the new
 * one in its constructor, so the stack is only ever given changes that are already done.
 */
using System.Text;
using Utilities.UndoRedo;
using Xunit;

namespace Synozo.Tests.Utilities
{
	public class UndoRedoTests
	{
		/// <summary>A change that sets a text from one value to another.</summary>
		private class SetText : UndoRedoChange
		{
			private readonly StringBuilder target;
			private readonly string before, after;

			public SetText(StringBuilder target, string after)
			{
				this.target = target;
				before = target.ToString();
				this.after = after;
				Redo();
			}

			public void Undo() { target.Length = 0; target.Append(before); }
			public void Redo() { target.Length = 0; target.Append(after); }
			public string Description { get { return "Set " + after; } }
		}

		[Fact]
		public void MultiPartChangeUndoesToTheStartAndRedoesToTheEnd()
		{
			StringBuilder text = new StringBuilder("a");
			UndoRedoStack stack = new UndoRedoStack();
			SetText first = new SetText(text, "ab");
			SetText second = new SetText(text, "abc");
			// The two parts are undone as one step under the group's description, back to the text
			// before the first part.
			stack.AddChange(new MultiItemChange(new UndoRedoChange[] { first, second }, "Type bc"));
			Assert.Equal("Type bc", stack.UndoDescription);

			stack.Undo();
			Assert.Equal("a", text.ToString());
			Assert.True(stack.CanRedo);
			Assert.False(stack.CanUndo);

			stack.Redo();
			Assert.Equal("abc", text.ToString());
			Assert.Equal("Type bc", stack.UndoDescription);
		}

		[Fact]
		public void NewChangeDropsTheRedoHistory()
		{
			StringBuilder text = new StringBuilder("a");
			UndoRedoStack stack = new UndoRedoStack();
			stack.AddChange(new SetText(text, "ab"));
			stack.Undo();
			// Adding a change after an undo discards the undone change, so Redo now throws.
			stack.AddChange(new SetText(text, "ax"));
			Assert.False(stack.CanRedo);
			Assert.Throws<System.InvalidOperationException>(() => stack.Redo());
		}
	}
}
