/*
 * Implements a static edit mode that overlays colour on blockable and unblockable UI components
 * and lets a right-click toggle whether a blockable component is unsafe. Once Initialize has
 * subscribed to the localizer, each localized form is scanned by StoreRelevantComponents, which
 * sorts its components into two weak sets. StartEditFunctionalityFor and StopEditFunctionality
 * both go through SetEditState, which attaches or detaches paint handlers and a custom ToolStrip
 * renderer and invalidates everything so the overlays appear or vanish. ControlRightClicked reads
 * the manager stored by SetEditState, so it relies on edit mode having been started.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Utilities;

namespace Synozo.SafeMode
{
	/// ----------------------------------------------------------------------------------------
	/// <summary>
	/// This class lets user select the functionality that should be excluded from the currently executing session.
	/// </summary>
	/// ----------------------------------------------------------------------------------------
	public static class SafeModeEditAdapter
	{
		/// <summary>
		/// Shared by every owner-drawn combo item; its colour is reset to the item's fore colour on
		/// each draw instead of allocating a new brush.
		/// </summary>
		private static readonly SolidBrush itemBrush = new SolidBrush(Color.Transparent);

		/// <summary>
		/// Opaque red that replaces a combo box item's background when the combo box is unsafe.
		/// </summary>
		private static readonly Brush unsafeBrush = new SolidBrush(Color.FromArgb(204, 82, 82));

		/// <summary>
		/// Alpha 153 of 255 (about 60%) lets the red overlay tint a component while its content
		/// stays visible.
		/// </summary>
		private static readonly Brush unsafeTransparentBrush = new SolidBrush(
			Color.FromArgb(153, 204, 82, 82));

		/// <summary>
		/// Yellow overlay with the same alpha, used for unblockable components.
		/// </summary>
		private static readonly Brush unblockableTransparentBrush = new SolidBrush(
			Color.FromArgb(153, 235, 235, 0));

		/// <summary>
		/// Set only by SetEditState; null whenever edit mode is off.
		/// </summary>
		private static SafeModeManager userFunctionalityLimiter;
		private static bool showBlockedComponents;

		/// All components that are relevant for user functionality limitation
		private static readonly WeakSet<Component> allBlockableComponents =
			new WeakSet<Component>();

		/// <summary>
		/// These components are only invalidated when the state changes; handlers are attached to
		/// blockable components only.
		/// </summary>
		private static readonly WeakSet<Component> unblockableComponents =
			new WeakSet<Component>();

		public static bool InEditMode
		{
			get { return showBlockedComponents; }
		}

		#region Public methods
		/// ------------------------------------------------------------------------------------
		public static void StartEditFunctionalityFor(SafeModeManager userFunctLimiter)
		{
			SetEditState(userFunctLimiter);
		}

		/// ------------------------------------------------------------------------------------
		public static void StopEditFunctionality()
		{
			SetEditState(null);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes the edit adapter.
		/// </summary>
		/// <param name="localizer">The localizer.</param>
		/// ------------------------------------------------------------------------------------
		public static void Initialize(Localizer localizer)
		{
			// Forms localized before this subscription are not recorded unless
			// StoreRelevantComponents is called for them directly.
			localizer.ControlLocalized += localizer_ControlLocalized;
		}

		/// ------------------------------------------------------------------------------------
		public static void StoreRelevantComponents(Control control)
		{
			// Blockability is tested first, so a component that passes both tests lands only in
			// the blockable set.
			foreach (Component component in Localizer.FindSubComponents(control).OfType<Component>())
			{
				if (SafeModeManager.IsBlockable(component))
				{
					allBlockableComponents.Add(component);
					// SetEditState covers only components already recorded, so one found while
					// edit mode is active needs its handlers now.
					if (showBlockedComponents)
						AddHandlersForEditMode(component);
				}
				else if (SafeModeManager.IsUnblockable(component))
				{
					unblockableComponents.Add(component);
				}
			}

			allBlockableComponents.CleanUpReferences();
			unblockableComponents.CleanUpReferences();
		}

		/// ------------------------------------------------------------------------------------
		public static bool ControlRightClicked(Control ctrl, Point mouseLocation) 
		{
			Component component;

			// For a tool strip the hit item is the target; GetItemAt gives null over empty space,
			// which leads to the false result below.
			if (ctrl is ToolStrip)
				component = ((ToolStrip)ctrl).GetItemAt(mouseLocation);
			else
				component = ctrl;
			
			if (component != null)
			{
				if (SafeModeManager.IsBlockable(component))
				{
					// Toggles the flag by writing its opposite, e.g. unsafe true becomes false,
					// then repaints so the overlay matches.
					bool showAsUnsafe = userFunctionalityLimiter.IsControlUnsafe(component);
					userFunctionalityLimiter.UpdateUnsafe(component, !showAsUnsafe);
					InvalidateComponent(component);
				}

				// Return true if the ctrl is a context menu so that its parent form will
				// know if it should also do edit mode right-clicking.
				return (ctrl is ContextMenuStrip);
			}

			// Reached only when no item lies under the mouse.
			return false;
		}

		#endregion

		#region Event handlers and private methods
		/// ------------------------------------------------------------------------------------
		private static void localizer_ControlLocalized(object sender, ControlLocalizedEventArgs e)
		{
			// Only forms trigger a scan, so a form's whole component tree is stored in one pass.
			if (e.Control is Form)
				StoreRelevantComponents(e.Control);
		}

		/// ------------------------------------------------------------------------------------
		private static void FunctionalityEditAdapter_DrawItem(object sender, DrawItemEventArgs e)
		{
			// This handler is attached only to combo boxes (set to OwnerDrawFixed), so the cast
			// holds.
			ComboBox cbx = (ComboBox)sender;
			RectangleF bounds = e.Bounds;

			// Unsafe status belongs to the whole combo box, so every item gets the red background.
			if (userFunctionalityLimiter.IsControlUnsafe(cbx))
				e.Graphics.FillRectangle(unsafeBrush, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
			else
				e.DrawBackground();

			// Index is -1 when there is no item to draw, so the text is skipped.
			if (e.Index >= 0 && e.Index < cbx.Items.Count)
			{
				itemBrush.Color = e.ForeColor;
				e.Graphics.DrawString(cbx.Items[e.Index].ToString(), cbx.Font,
					itemBrush, bounds);
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Renderer used in edit mode to override the default renderer, so
		/// we can draw over the menu items.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private class EditModeToolStripRenderer : ToolStripProfessionalRenderer
		{
			/// ------------------------------------------------------------------------------------
			protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
			{
				// The base background is painted first so the overlay sits on top; menu items get
				// a 4 by 2 pixel inset.
				base.OnRenderMenuItemBackground(e);
				DisplayRectangleIfNeeded(e, 4, 2);
			}

			/// ------------------------------------------------------------------------------------
			protected override void OnRenderSplitButtonBackground(ToolStripItemRenderEventArgs e)
			{
				base.OnRenderSplitButtonBackground(e);
				DisplayRectangleIfNeeded(e, 0, 0);
			}

			/// ------------------------------------------------------------------------------------
			protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
			{
				base.OnRenderButtonBackground(e);
				DisplayRectangleIfNeeded(e, 0, 0);
			}

			/// ------------------------------------------------------------------------------------
			protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
			{
				// Here the overlay is drawn first so the separator line stays visible above it.
				DisplayRectangleIfNeeded(e, 2, 0);
				base.OnRenderSeparator(e);
			}

			/// ------------------------------------------------------------------------------------
			private static void DisplayRectangleIfNeeded(ToolStripItemRenderEventArgs eventArgs,
				int xMargin, int yMargin)
			{
				// The renderer stays on its tool strip after edit mode ends, so this check makes
				// it stop drawing overlays.
				if (!showBlockedComponents)
					return;

				Brush brush = null;
				// Unsafe takes precedence over unblockable when choosing the colour.
				if (userFunctionalityLimiter.IsControlUnsafe(eventArgs.Item))
					brush = unsafeTransparentBrush;
				else if (SafeModeManager.IsUnblockable(eventArgs.Item))
					brush = unblockableTransparentBrush;

				if (brush == null)
					return;

				// On Mono the item's own size at the origin is used instead of the clip bounds;
				// e.g. a 100 by 22 item with margins 4 and 2 is filled at (4, 2) with size 92 by
				// 18.
				RectangleF bounds = Platform.IsMono ?
					new RectangleF(0, 0, eventArgs.Item.Width, eventArgs.Item.Height) :
					eventArgs.Graphics.VisibleClipBounds;
				eventArgs.Graphics.FillRectangle(brush, bounds.Left + xMargin, bounds.Top + yMargin,
					bounds.Width - 2 * xMargin, bounds.Height - 2 * yMargin);
			}
		}

		/// ------------------------------------------------------------------------------------
		private static void FunctionalityEditAdapter_Paint(object sender, PaintEventArgs e)
		{
			Control control = (Control)sender;
			bool isUnblockable = SafeModeManager.IsUnblockable(control);

			// Unblockable controls are tinted whatever the manager says; other controls are tinted
			// only when a manager exists and marks them unsafe.
			if (!isUnblockable)
			{
				if (userFunctionalityLimiter == null || !userFunctionalityLimiter.IsControlUnsafe(control))
					return;
			}

			Brush brush = (isUnblockable ? unblockableTransparentBrush : unsafeTransparentBrush);

			// Add a little margin
			RectangleF bounds = e.Graphics.VisibleClipBounds;
			// A 2 pixel inset on each side turns an 80 by 20 clip into a fill at (2, 2) sized 76
			// by 16.
			e.Graphics.FillRectangle(brush, bounds.Left + 2, bounds.Top + 2, bounds.Width - 4, bounds.Height - 4);
		}

		/// ------------------------------------------------------------------------------------
		private static void AddHandlersForEditMode(Component component)
		{
			// Removing first keeps repeated calls from subscribing the same handler twice.
			RemoveHandlersForEditMode(component);

			if (component is ToolStripItem)
			{
				var item = (ToolStripItem)component;
				// Tool strip items get no handlers; instead their owner's renderer is swapped
				// once, and the type check avoids replacing it again.
				if (item.Owner != null && !(item.Owner.Renderer is EditModeToolStripRenderer))
					item.Owner.Renderer = new EditModeToolStripRenderer();
			}
			else if (component is Control)
			{
				if (component is ComboBox)
				{
					((ComboBox)component).DrawMode = DrawMode.OwnerDrawFixed;
					((ComboBox)component).DrawItem += FunctionalityEditAdapter_DrawItem;
				}
				else
					((Control)component).Paint += FunctionalityEditAdapter_Paint;
			}
		}

		/// ------------------------------------------------------------------------------------
		private static void RemoveHandlersForEditMode(Component component)
		{
			// Only the combo box and paint handlers are undone; a swapped tool strip renderer is
			// left in place.
			if (component is ComboBox)
			{
				((ComboBox)component).DrawMode = DrawMode.Normal;
				((ComboBox)component).DrawItem -= FunctionalityEditAdapter_DrawItem;
			}
			else if (component is Control)
				((Control)component).Paint -= FunctionalityEditAdapter_Paint;
		}

		/// ------------------------------------------------------------------------------------
		private static bool IsDisposed(Component component)
		{
			// Components of any other type are reported as not disposed and keep being processed.
			if (component is ToolStripItem)
				return ((ToolStripItem) component).IsDisposed;
			if (component is Control)
				return ((Control)component).IsDisposed;
			return false;
		}

		/// ------------------------------------------------------------------------------------
		private static void SetEditState(SafeModeManager userFunctLimiter)
		{
			userFunctionalityLimiter = userFunctLimiter;
			// Edit mode is on exactly when a manager is supplied.
			showBlockedComponents = (userFunctLimiter != null);
			
			// Don't use a hash set here. We want to keep the items sorted.
			List<Component> itemsToUnregister = new List<Component>();

			// Disposed components are skipped and gathered for handler removal; they stay in the
			// weak sets.
			foreach (Component blockable in allBlockableComponents)
			{
				if (IsDisposed(blockable))
				{
					itemsToUnregister.Add(blockable);
					continue;
				}

				if (showBlockedComponents)
					AddHandlersForEditMode(blockable);
				else
					RemoveHandlersForEditMode(blockable);

				InvalidateComponent(blockable);
			}

			foreach (Component unblockable in unblockableComponents)
			{
				if (IsDisposed(unblockable))
				{
					itemsToUnregister.Add(unblockable);
					continue;
				}

				InvalidateComponent(unblockable);
			}

			// Handlers are detached from disposed components only after both sets have been
			// walked.
			foreach (var component in itemsToUnregister)
				RemoveHandlersForEditMode(component);
		}

		/// ------------------------------------------------------------------------------------
		private static void InvalidateComponent(Component component)
		{
			// Plain controls repaint themselves with their attached handler.
			if (component is Control)
				((Control)component).Invalidate();
			else if (component is ToolStripItem)
			{
				// Note: We cannot check 'item.Visible' here because we need to invalidate
				// items, like all children of a menu item, even though they are not visible.
				ToolStripItem item = (ToolStripItem)component;

				// Our own renderer has to paint the whole parent menu item.
				if (item.OwnerItem is ToolStripMenuItem)
				{
					// The renderer paints the parent's drop-down, so every sibling in it is
					// invalidated, hidden ones included.
					foreach (ToolStripItem subItem in((ToolStripMenuItem)item.OwnerItem).DropDownItems)
						subItem.Invalidate();
				}
				else
					item.Invalidate();

				// Recurses so nested drop-down children also repaint with the new state.
				if (component is ToolStripDropDownItem)
				{
					foreach (ToolStripItem subItem in ((ToolStripDropDownItem)component).DropDownItems)
						InvalidateComponent(subItem);
				}
			}
		}

		#endregion
	}
}
