/*
 * Decides whether a keystroke or an erase may proceed by walking IMarkupPointers through the
 * document and checking each scope passed. CanBackspace and CanDelete handle a collapsed caret by
 * stepping left or right until they cross text, and pass any non-empty selection to CanErase,
 * which steps from start to end. IsScopeEditable is the shared rule: the nearest ancestor class
 * decides, and the caller's default applies where none does.
 */
using System;
using System.Linq;
using quavitra;
using Synozo.FormattedEditor;

namespace Synozo.ScriptureEditor
{
	class EditabilityUtils
	{
		public static bool CanBackspace(IHTMLTxtRange selection, bool defaultValue)
		{
			IMarkupPointer start = selection.GetStartPointer();
			IMarkupPointer end = selection.GetEndPointer();
			MARKUP_CONTEXT_TYPE contextType = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None;
			IHTMLElement element = null;
			int charsMoved;
			string unused = null;
			bool pointersAreEqual = false;
			start.IsEqualTo(end, ref pointersAreEqual);
			if (pointersAreEqual)
			{
				IHTMLElement scope = null;
				IMarkupPointer pos = selection.GetStartPointer();
				// Steps left past tag boundaries until a step crosses text. Every scope visited,
				// including the one at the caret, must be editable, and reaching the document
				// start or the body refuses the backspace.
				do
				{
					pos.CurrentScope(ref scope);
					if (!IsScopeEditable(scope, defaultValue))
						return false;

					// Reset on every step because the call writes back through the ref.
					charsMoved = -1;
					pos.IMarkupPointer_Left(true, out contextType, out element, ref charsMoved, out unused);
					if (contextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None || element is IHTMLBodyElement)
						return false;
				} while (contextType != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text);
				return true;
			}
			else
			{
				return CanErase(selection, defaultValue);
			}
		}

		public static bool CanDelete(IHTMLTxtRange selection, bool defaultValue)
		{
			IMarkupPointer start = selection.GetStartPointer();
			IMarkupPointer end = selection.GetEndPointer();
			MARKUP_CONTEXT_TYPE contextType = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None;
			IHTMLElement element = null;
			int charsMoved;
			string unused = null;
			bool pointersAreEqual = false;
			start.IsEqualTo(end, ref pointersAreEqual);
			if (pointersAreEqual)
			{
				IHTMLElement scope = null;
				IMarkupPointer pos = selection.GetStartPointer();
				// Mirror of the backspace walk, stepping right toward the next text.
				do
				{
					pos.CurrentScope(ref scope);
					if (!IsScopeEditable(scope, defaultValue))
						return false;

					charsMoved = -1;
					pos.IMarkupPointer_Right(true, out contextType, out element, ref charsMoved, out unused);
					if (contextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None || element is IHTMLBodyElement)
						return false;
				} while (contextType != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text);
				return true;
			}
			else
			{
				return CanErase(selection, defaultValue);
			}
		}

		public static bool CanErase(IHTMLTxtRange selection, bool defaultValue)
		{
			IMarkupPointer end = selection.GetEndPointer();
			IMarkupPointer start = selection.GetStartPointer();
			MARKUP_CONTEXT_TYPE contextType = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None;
			IHTMLElement element = null;
			int charsMoved;
			string unused = null;
			IHTMLElement scope = null;
			bool isLeftOf = false;
			do
			{
				start.CurrentScope(ref scope);
				if (!IsScopeEditable(scope, defaultValue))
				{
					return false;
				}
				// The scope check runs before this test, so the scope at the end position is also
				// checked before returning true.
				start.IsLeftOf(end, ref isLeftOf);
				if (!isLeftOf)
					return true;

				charsMoved = -1;
				start.IMarkupPointer_Right(true, out contextType, out element, ref charsMoved, out unused);
				// Running off the document or into the body before reaching end throws rather than
				// returning a result.
				if (contextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None || element is IHTMLBodyElement)
					throw new ArgumentException("end before start");
			} while (element == null || IsScopeEditable(element, defaultValue));
			return false;
		}

		public static bool IsScopeEditable(IHTMLElement scope, bool defaultValue)
		{
			do
			{
				// Nearest ancestor wins and "editable" is tested first. A span classed "readonly"
				// inside a div classed "editable" gives false, while one element with both classes
				// gives true. The body's own classes are checked before the walk stops.
				var matches = (scope.className ?? "").Split(' ').ToList();
				
				if (matches.Contains("editable"))
					return true;

				if (matches.Contains("readonly") || matches.Contains("unselectable"))
					return false;

				if (scope is IHTMLBodyElement)
					break;

				scope = scope.parentElement;
			} while (scope != null);
			return defaultValue;
		}

		public static bool IsScopeContentEditable(IHTMLElement scope)
		{
			do
			{
				// Only the strings "true" and "false" decide; any other value defers to the
				// parent, and with none found the result is true rather than a caller default.
				object o = scope.GetAttribute("contentEditable", 0);
				if (Equals(o, "false"))
				{
					return false;
				}
				if (Equals(o, "true"))
				{
					return true;
				}
				if (scope is IHTMLBodyElement)
					break;
				scope = scope.parentElement;
			} while (scope != null);
			return true;
		}
	}
}
