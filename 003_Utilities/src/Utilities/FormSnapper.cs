/*
 * Snaps a form's edges to nearby edges of other open forms and of its screen's working area while
 * it is moved or resized. Each LocationChanged or Resize event in the Normal state runs Update,
 * which tests all four sides in screen space and writes the adjusted bounds back in parent
 * coordinates. It then stores the result as the previous bounds, which tell a one-edge resize from
 * a move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Utilities {
	public class FormSnapper {
		/// <summary>
		/// An edge snaps when it is within this many pixels of a candidate edge, inclusive.
		/// </summary>
		public const int snapThreshold = 15;
		protected readonly Form snapperForm;
		/// <summary>
		/// These are the bounds after the last Update. An unchanged opposite edge marks a
		/// single-edge resize rather than a move.
		/// </summary>
		private Rectangle prevSnapperFormBounds;
		/// <summary>
		/// Setting snapperForm.Bounds raises the same events, so this flag keeps the handler from
		/// snapping its own write-back.
		/// </summary>
		private bool dontUpdateMe = false;

		public FormSnapper(Form snapperForm) {
			this.snapperForm = snapperForm;
			snapperForm.LocationChanged += snapperForm_LocationOrSizeChanged;
			snapperForm.Resize += snapperForm_LocationOrSizeChanged;
			prevSnapperFormBounds = FormScreenBounds(snapperForm);
		}

		/// <summary>
		/// This list is rebuilt on every read, once per side in each Update. It leaves out disposed
		/// and maximized forms, the snapper itself, and forms named "GuideForm".
		/// </summary>
		protected virtual List<Rectangle> OtherFormBounds {
			get {
				return 
					Application.OpenForms.Cast<Form>()
					.Where(f => !f.IsDisposed && f != snapperForm && f.WindowState != FormWindowState.Maximized && f.Name != "GuideForm")
					.Select(f => FormScreenBounds(f))
					.ToList();
			}
		}
		
		protected virtual Rectangle ParentBounds {
			get {
				return Screen.FromControl(snapperForm).WorkingArea;
			}
		}

		void snapperForm_LocationOrSizeChanged(object sender, EventArgs e) {
			if (dontUpdateMe || snapperForm.WindowState != FormWindowState.Normal) return;

			Update();
		}

		void Update() {
			var snappedNewBounds = FormScreenBounds(snapperForm);
			// The non-short-circuit | makes all four checks run. Each one measures distance from
			// the form's current bounds, not from adjustments made by earlier checks.
			var anyChanges =
				CheckForTopSnapping(ref snappedNewBounds) |
				CheckForBottomSnapping(ref snappedNewBounds) |
				CheckForLeftSnapping(ref snappedNewBounds) |
				CheckForRightSnapping(ref snappedNewBounds);
			if (anyChanges) {
				dontUpdateMe = true;
				snapperForm.Bounds = ToSnapperFormClientCoordinates(snappedNewBounds);
				dontUpdateMe = false;
			}
			prevSnapperFormBounds = FormScreenBounds(snapperForm);
		}

		bool CheckForTopSnapping(ref Rectangle snappedNewBounds) {
			int newValue;
			if (GetClosestValueInSnapRange(Side.Top, out newValue)) {
				// An unchanged bottom means the top edge is being dragged, so the form stretches.
				// With Bottom 500 and a snap to 100, Height becomes 400 and Y becomes 100.
				// Otherwise the whole form moves.
				if (snappedNewBounds.Bottom == prevSnapperFormBounds.Bottom) {
					snappedNewBounds.Height = snappedNewBounds.Bottom - newValue;
					snappedNewBounds.Y = newValue;
				} else {
					snappedNewBounds.Y = newValue;
				}
				return true;
			}
			return false;
		}

		bool CheckForBottomSnapping(ref Rectangle snappedNewBounds) {
			int newValue;
			if (GetClosestValueInSnapRange(Side.Bottom, out newValue)) {
				// With the top fixed, only Height changes: Y 100 with a bottom snapping to 400
				// gives Height 300. Otherwise the form shifts and keeps its height.
				if (snappedNewBounds.Top == prevSnapperFormBounds.Top) {
					snappedNewBounds.Height = newValue - snappedNewBounds.Y;
				} else {
					snappedNewBounds.Y = newValue - snappedNewBounds.Height;
				}
				return true;
			}
			return false;
		}

		bool CheckForLeftSnapping(ref Rectangle snappedNewBounds) {
			int newValue;
			if (GetClosestValueInSnapRange(Side.Left, out newValue)) {
				if (snappedNewBounds.Right == prevSnapperFormBounds.Right) {
					snappedNewBounds.Width = snappedNewBounds.Right - newValue;
					snappedNewBounds.X = newValue;
				} else {
					snappedNewBounds.X = newValue;
				}
				
				return true;
			}
			return false;
		}

		bool CheckForRightSnapping(ref Rectangle snappedNewBounds) {
			int newValue;
			if (GetClosestValueInSnapRange(Side.Right, out newValue)) {
				if (snappedNewBounds.Left == prevSnapperFormBounds.Left) {
					snappedNewBounds.Width = newValue - snappedNewBounds.X;
				} else {
					snappedNewBounds.X = newValue - snappedNewBounds.Width;
				}
				return true;
			}
			return false;
		}

		bool GetClosestValueInSnapRange(Side side, out int newValue) {
			var bounds = OtherFormBounds;
			var ourBounds = FormScreenBounds(snapperForm);
			int ourValue = GetValueFor(side, ourBounds);
			int closestValue = int.MaxValue;
			int closestDist = int.MaxValue;

			foreach (var b in bounds) {
				if ((side == Side.Top || side == Side.Bottom) && !VerticallyInSamePlane(ourBounds, b))
					continue; //if top or bottom, the boxes need to be somewhat lined up
				if ((side == Side.Left || side == Side.Right) && !HorizontallyInSamePlane(ourBounds, b))
					continue; //if left or right, the boxes need to be somewhat lined up or we'll snap horizontally a lot
				// Our side meets the other form's opposite side, so our top snaps under its
				// bottom. A top at 210 against a bottom at 200 is distance 10, which qualifies.
				int newV = GetValueForOpposite(side, b);
				int dist = Math.Abs(ourValue - newV);
				if (dist < closestDist && dist <= snapThreshold) {
					closestDist = dist;
					closestValue = newV;
				}
			}

			{
				// The working area is compared on the same side, aligning edges with the screen
				// border. It wins only when strictly closer than the best form edge.
				int newV = GetValueFor(side, ParentBounds);
				int dist = Math.Abs(ourValue - newV);
				if (dist < closestDist && dist <= snapThreshold) {
					closestValue = newV;
				}
			}

			newValue = closestValue;
			return closestValue < int.MaxValue;
		}

		int GetValueFor(Side side, Rectangle r) {
			switch (side) {
				case Side.Top:
					return r.Top;
				case Side.Bottom:
					return r.Bottom;
				case Side.Left:
					return r.Left;
				case Side.Right:
					return r.Right;
				default:
					throw new ArgumentException("invalid side", "side");
			}
		}

		int GetValueForOpposite(Side side, Rectangle r) {
			switch (side) {
				case Side.Top:
					return r.Bottom;
				case Side.Bottom:
					return r.Top;
				case Side.Left:
					return r.Right;
				case Side.Right:
					return r.Left;
				default:
					throw new ArgumentException("invalid side", "side");
			}
		}

		static bool VerticallyInSamePlane(Rectangle r1, Rectangle r2) {
			// This is true when the x ranges overlap or touch, and it gates top and bottom
			// snapping.
			return r1.Right >= r2.Left && r1.Left <= r2.Right;
		}
		static bool HorizontallyInSamePlane(Rectangle r1, Rectangle r2) {
			return r1.Bottom >= r2.Top && r1.Top <= r2.Bottom;
		}

		protected static Rectangle FormScreenBounds(Form form) {
			// A parented form's Location is in its parent's client coordinates, so it is converted
			// to screen space. A top-level form's Bounds already are in screen space.
			if (form.Parent != null) {
				return new Rectangle(form.Parent.PointToScreen(form.Location), form.Size);
			}
			return form.Bounds;
		}

		//given the parent of the snapperForm's bounds, it points them in the snapper form's client coordinate system
		Rectangle ToSnapperFormClientCoordinates(Rectangle rectangle) {
			if (snapperForm.Parent != null) {
				return new Rectangle(snapperForm.Parent.PointToClient(rectangle.Location), rectangle.Size);
			}
			return rectangle;
		}

		enum Side {
			Top, Bottom, Left, Right
		}
	}
}
