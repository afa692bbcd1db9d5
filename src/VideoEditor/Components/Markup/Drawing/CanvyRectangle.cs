/*
 * Draws an editable rectangle whose outline is a RectangleGeometry wrapped in a PathGeometry, with
 * four CanvyPoint corner handles as its vertices. When one corner moves, its ShapeMoved handler
 * slides the two neighbouring corners so the figure stays axis-aligned. The handler then rebuilds
 * the geometry from the top-left and bottom-right corners. IsCreating is shared state that
 * switches those handlers off: code that rewrites all four corners at once sets it, then puts back
 * its earlier value. UpdateGeometry is where the rectangle is rebuilt, after an optional
 * minimum-size fix.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace VideoEditor.Components.Markup.Drawing
{
	public sealed class CanvyRectangle : CanvyFigure
	{
		/// <summary>
		/// The single rectangle figure served as the defining geometry; it is cleared and refilled
		/// on each update.
		/// </summary>
		private readonly PathGeometry _geometry;
		private readonly RectangleGeometry _rectangle;

		/// <summary>
		/// Corner handles in clockwise order from top-left; their Coordinates, not _rectangle, are
		/// what the rectangle is rebuilt from.
		/// </summary>
		private CanvyPoint _bl;
		private CanvyPoint _br;
		private CanvyPoint _tl;
		private CanvyPoint _tr;

		public CanvyRectangle()
		{
			// The starting 10 by 10 box at the origin only seeds the corner positions below.
			_rectangle = new RectangleGeometry(new Rect(0, 0, 10, 10));
			_geometry = new PathGeometry();
			_geometry.AddGeometry(_rectangle);

			var bounds = _rectangle.Rect;
			_tl = new CanvyPoint {Coordinates = bounds.TopLeft, ZIndex = 2};
			_tl.ShapeMoved += TlShapeMoved;
			_tr = new CanvyPoint {Coordinates = bounds.TopRight, ZIndex = 2};
			_tr.ShapeMoved += TrShapeMoved;
			_br = new CanvyPoint {Coordinates = bounds.BottomRight, ZIndex = 2};
			_br.ShapeMoved += BrShapeMoved;
			_bl = new CanvyPoint {Coordinates = bounds.BottomLeft, ZIndex = 2};
			_bl.ShapeMoved += BlShapeMoved;

			Points.AddRange(new[] {_tl, _tr, _br, _bl});
		}

		public override double Area
		{
			get { return _geometry.GetArea(); }
		}

		protected override Geometry DefiningGeometry
		{
			get { return _geometry; }
		}

		public Point TopLeft
		{
			get { return _tl.Coordinates; }
			set
			{
				// IsCreating is cleared for the write so the corner's ShapeMoved handler, if the
				// point raises one, does its work and pulls the two neighbouring corners along.
				var old = IsCreating;
				IsCreating = false;
				_tl.Coordinates = value;
				IsCreating = old;
			}
		}

		public Point TopRight
		{
			get { return _tr.Coordinates; }
			set
			{
				var old = IsCreating;
				IsCreating = false;
				_tr.Coordinates = value;
				IsCreating = old;
			}
		}

		public Point BottomRight
		{
			get { return _br.Coordinates; }
			set
			{
				var old = IsCreating;
				IsCreating = false;
				_br.Coordinates = value;
				IsCreating = old;
			}
		}

		public Point BottomLeft
		{
			get { return _bl.Coordinates; }
			set
			{
				var old = IsCreating;
				IsCreating = false;
				_bl.Coordinates = value;
				IsCreating = old;
			}
		}

		public override Point Coordinates
		{
			get { return _rectangle.Rect.Location; }
			set
			{
				// Setting the same location is a no-op and raises no ShapeMoved; nor does a set
				// while IsCreating is on (Move raises the event itself).
				if(Point.Equals(_rectangle.Rect.Location, value)) return;
				// Only the position changes; width and height carry over, and all four handles
				// move to the shifted box.
				var rect = _rectangle.Rect;
				_rectangle.Rect = new Rect(value.X, value.Y, rect.Width, rect.Height);
				rect = _rectangle.Rect;

				_tl.Coordinates = rect.TopLeft;
				_tr.Coordinates = rect.TopRight;
				_br.Coordinates = rect.BottomRight;
				_bl.Coordinates = rect.BottomLeft;

				UpdateGeometry();
				if(!IsCreating) RaiseShapeMoved();
			}
		}

		public override Point[] Vertices
		{
			// Builds a new array on each call, in the same top-left, top-right, bottom-right,
			// bottom-left order as the handles.
			get { return new[] {_tl.Coordinates, _tr.Coordinates, _br.Coordinates, _bl.Coordinates}; }
		}

		public double RWidth
		{
			get { return _rectangle.Rect.Width; }
			set
			{
				// IsCreating stays set while all four corners are rewritten so each corner move
				// does not trigger the others to adjust mid-update; its value before is restored.
				var old = IsCreating;
				IsCreating = true;
				// The top-left stays in place, so a new width moves only the right-hand edge;
				// RHeight does the same for the bottom edge.
				var rect = new Rect(_rectangle.Rect.X, _rectangle.Rect.Y, value, _rectangle.Rect.Height);
				_tl.Coordinates = rect.TopLeft;
				_tr.Coordinates = rect.TopRight;
				_br.Coordinates = rect.BottomRight;
				_bl.Coordinates = rect.BottomLeft;
				IsCreating = old;
				UpdateGeometry();
			}
		}

		public double RHeight
		{
			get { return _rectangle.Rect.Height; }
			set
			{
				var old = IsCreating;
				IsCreating = true;
				var rect = new Rect(_rectangle.Rect.X, _rectangle.Rect.Y, _rectangle.Rect.Width, value);
				_tl.Coordinates = rect.TopLeft;
				_tr.Coordinates = rect.TopRight;
				_br.Coordinates = rect.BottomRight;
				_bl.Coordinates = rect.BottomLeft;
				IsCreating = old;
				UpdateGeometry();
			}
		}

		public override List<CanvyPoint> Points
		{
			get
			{
				// A fresh list is built on each get, so adding to or removing from it leaves the
				// shape's handles unchanged.
				var pts = new List<CanvyPoint>();
				pts.Add(_tl);
				pts.Add(_tr);
				pts.Add(_br);
				pts.Add(_bl);
				return pts;
			}

			set
			{
				// Exactly four points are taken, read as top-left, top-right, bottom-right,
				// bottom-left; any other count leaves the handles as they are.
				if(value.Count != 4) return;
				_tl = value[0];
				_tl.ShapeMoved += TlShapeMoved;
				_tr = value[1];
				_tr.ShapeMoved += TrShapeMoved;
				_br = value[2];
				_br.ShapeMoved += BrShapeMoved;
				_bl = value[3];
				_bl.ShapeMoved += BlShapeMoved;
			}
		}

		private void BlShapeMoved(object sender, CanvyShapeEventArgs e)
		{
			if(IsCreating) return;
			// The top-left takes this corner's X and the bottom-right its Y, so the left and
			// bottom edges follow while the top-right stays put.
			_tl.Coordinates = new Point(_bl.Coordinates.X, _tl.Coordinates.Y);
			_br.Coordinates = new Point(_br.Coordinates.X, _bl.Coordinates.Y);

			UpdateGeometry();
			OnShapeResized();
		}

		private void BrShapeMoved(object sender, CanvyShapeEventArgs e)
		{
			if(IsCreating) return;
			_tr.Coordinates = new Point(_br.Coordinates.X, _tr.Coordinates.Y);
			_bl.Coordinates = new Point(_bl.Coordinates.X, _br.Coordinates.Y);

			UpdateGeometry();
			OnShapeResized();
		}

		private void TrShapeMoved(object sender, CanvyShapeEventArgs e)
		{
			if(IsCreating) return;
			_tl.Coordinates = new Point(_tl.Coordinates.X, _tr.Coordinates.Y);
			_br.Coordinates = new Point(_tr.Coordinates.X, _br.Coordinates.Y);

			UpdateGeometry();
			OnShapeResized();
		}

		/// <summary>
		/// Keeps the moved corner and its opposite, sliding the two neighbours to share its X or Y:
		/// with a 10 by 10 box at the origin, moving top-left to (2,3) puts top-right at (10,3) and
		/// bottom-left at (2,10), giving a rectangle of (2,3,8,7).
		/// </summary>
		private void TlShapeMoved(object sender, CanvyShapeEventArgs e)
		{
			if(IsCreating) return;
			_tr.Coordinates = new Point(_tr.Coordinates.X, _tl.Coordinates.Y);
			_bl.Coordinates = new Point(_tl.Coordinates.X, _bl.Coordinates.Y);

			UpdateGeometry();
			OnShapeResized();
		}

		public override void Move(Point offset, bool raiseEvent = true)
		{
			// IsCreating is set so the Coordinates setter's corner moves do not run the resize
			// handlers and the setter does not raise ShapeMoved.
			IsCreating = true;
			// The new location is the old top-left plus the offset; for example, (5,5) moved by
			// (2,-1) gives (7,4).
			Coordinates = new Point(Coordinates.X + offset.X, Coordinates.Y + offset.Y);
			IsCreating = false;
			UpdateGeometry();

			// ShapeMoved is raised once, here, and only when raiseEvent is true.
			if(raiseEvent) RaiseShapeMoved();
		}

		public override void UpdateGeometry()
		{
			// Size is fixed first so the rectangle rebuilt below reads the corrected corners.
			CheckFixRect();

			_geometry.Clear();
			// Rect(Point, Point) builds the smallest box holding both points, so a corner dragged
			// past its opposite one still gives a non-negative size.
			_rectangle.Rect = new Rect(_tl.Coordinates, _br.Coordinates);
			_geometry.AddGeometry(_rectangle);

			UpdateContentLayout();
		}

		private void CheckFixRect()
		{
			if(!IsAutoFixing) return;
			var rect = BoundingRectangle;
			// A width or height below twice the vertex size is raised to that minimum with the
			// top-left kept; with a vertex size of 5, a width of 4 becomes 10.
			var min = 2 * Canvy.DefaultVertexSize;
			var old = IsCreating;
			// Set so the corner writes below do not run the resize handlers.
			IsCreating = true;

			if(rect.Width < min)
			{
				rect.Width = min;
				_tl.Coordinates = rect.TopLeft;
				_tr.Coordinates = rect.TopRight;
				_br.Coordinates = rect.BottomRight;
				_bl.Coordinates = rect.BottomLeft;
			}

			if(rect.Height < min)
			{
				// rect already carries any width fix from above, so rewriting the corners here
				// keeps it.
				rect.Height = min;
				_tl.Coordinates = rect.TopLeft;
				_tr.Coordinates = rect.TopRight;
				_br.Coordinates = rect.BottomRight;
				_bl.Coordinates = rect.BottomLeft;
			}

			IsCreating = old;
		}
	}
}
