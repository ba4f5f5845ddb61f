/*
 * Draws a cell-division outline over a radio button that fills the whole grid. The Type dependency
 * property picks the layout. UpdatePath reads the canvas's laid-out size and rebuilds the outline
 * as black polylines; it runs on Loaded, on every SizeChanged and whenever Type changes to a
 * different value. Every instance gives its radio button the same GroupName, so instances under
 * one visual root form a single mutually exclusive group, and checking one re-raises
 * CheckedChanged with the grid as sender. UpdatePath draws nothing until layout has given the
 * canvas a positive width and height.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;

namespace Ui.Controls
{
	/// <summary>
	/// A Grid holding two children in a fixed order: the outline canvas first and the radio button
	/// second, so the button sits above the lines in z-order.
	/// </summary>
	public class MultipleSubGrid : Grid
	{
		/// <summary>
		/// Target of every redraw: UpdatePath clears its Children and refills them, so anything
		/// else added here would be removed on the next resize or Type change.
		/// </summary>
		private Canvas _BorderCanvas;

		/// <summary>
		/// Registered with TypeValueChanged as its change callback, so setting Type through the
		/// property or a binding triggers a redraw.
		/// </summary>
		public static readonly DependencyProperty TypeProperty;
		/// <summary>
		/// Registered without a callback; assigning it only stores the value and hooks up no event
		/// handler.
		/// </summary>
		public static readonly DependencyProperty RadioButtonProperty;

		/// <summary>
		/// Forwarded from the radio button's Checked event only, so it fires when this grid becomes
		/// the selected one and not when it is unchecked.
		/// </summary>
		public event RoutedEventHandler CheckedChanged;

		static MultipleSubGrid()
		{
			TypeProperty = DependencyProperty.Register("Type", typeof(MultiGridType), typeof(MultipleSubGrid), new PropertyMetadata(new PropertyChangedCallback(TypeValueChanged)));
			RadioButtonProperty = DependencyProperty.Register("RadioButton", typeof(RadioButton), typeof(MultipleSubGrid));
			// Makes the framework look up an implicit style keyed by MultipleSubGrid instead of
			// reusing the one keyed by Grid.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MultipleSubGrid), new FrameworkPropertyMetadata(typeof(MultipleSubGrid)));
		}

		public MultipleSubGrid()
			: base()
		{
			// Created and added before the radio button, so the outline is drawn beneath it.
			_BorderCanvas = new Canvas();
			_BorderCanvas.HorizontalAlignment = HorizontalAlignment.Stretch;
			_BorderCanvas.VerticalAlignment = VerticalAlignment.Stretch;
			// Polyline coordinates are relative to the canvas, so the outline starts 21 units
			// right of the grid's left edge. The width UpdatePath reads is the grid's width minus
			// those 21 units, e.g. 221 becomes 200.
			_BorderCanvas.Margin = new Thickness(21, 0, 0, 0);
			Children.Add(_BorderCanvas);

			// Stretched over the whole grid. The constant GroupName puts every instance's button
			// in the same WPF group, so checking one unchecks the others under the same root.
			RadioButton = new RadioButton()
				              {
					              HorizontalAlignment = HorizontalAlignment.Stretch,
					              VerticalAlignment = VerticalAlignment.Stretch,
					              GroupName = "We are in the same group"
				              };
			// The handler is attached to the button created here, the same object stored in the
			// RadioButton property and added to Children below.
			RadioButton.Checked += RadioButtonChecked;
			// Added second, so it is rendered above the canvas and its lines.
			Children.Add(RadioButton);

			// ActualWidth and ActualHeight are zero before the first layout pass, so the first
			// real drawing can only happen once the control is loaded.
			Loaded += OnLoaded;
			// The points are absolute values computed from the current size, so every size change
			// needs a full rebuild to keep the lines at their fractions.
			SizeChanged += OnSizeChanged;
		}

		/// <summary>
		/// Re-raises the event with this grid, not the inner radio button, as sender and passes the
		/// original routed event args through unchanged.
		/// </summary>
		private void RadioButtonChecked(object sender, RoutedEventArgs e)
		{
			// Skips the call when no handler is attached, which would otherwise throw a null
			// reference.
			if (CheckedChanged != null)
			{
				CheckedChanged(this, e);
			}
		}

		/// <summary>
		/// First chance to draw with a real size; see the guard inside UpdatePath.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			UpdatePath();
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdatePath();
		}

		#region Setter And Getter

		/// <summary>
		/// CLR wrapper; reading or writing it goes through the dependency property system, so
		/// styles and bindings on Type reach TypeValueChanged too.
		/// </summary>
		public MultiGridType Type
		{
			get { return (MultiGridType)GetValue(TypeProperty); }
			set { SetValue(TypeProperty, value); }
		}

		/// <summary>
		/// Exposes the inner radio button so callers can change its content or check it from code.
		/// </summary>
		public RadioButton RadioButton
		{
			get { return (RadioButton)GetValue(RadioButtonProperty); }
			set { SetValue(RadioButtonProperty, value); }
		}

		/// <summary>
		/// Static callback shared by all instances; the instance is recovered from sender.
		/// </summary>
		private static void TypeValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			MultiGridType typeNew = (MultiGridType)e.NewValue;
			MultiGridType typeOld = (MultiGridType)e.OldValue;

			// Identical old and new layouts need no redraw, so the method stops before touching
			// the canvas.
			if (typeNew == typeOld)
			{
				return;
			}

			(sender as MultipleSubGrid).UpdatePath();
		}

		#endregion

		/// <summary>
		/// Rebuilds the whole outline from the canvas's current size and Type. It puts a frame
		/// polyline and the layout's divider polylines in a list, then styles them and adds them to
		/// the canvas in list order.
		/// </summary>
		private void UpdatePath()
		{
			// Guards against being called before the constructor has created the canvas.
			if (_BorderCanvas == null)
			{
				return;
			}

			// Actual sizes after layout, not Width and Height, which may be unset; all coordinates
			// below are fractions of these two values.
			double _width = _BorderCanvas.ActualWidth;
			double _height = _BorderCanvas.ActualHeight;

			// Returning here, before Clear, leaves any earlier drawing on screen while the canvas
			// is collapsed or not yet measured.
			if (_width <= 0 || _height <= 0)
			{
				return;
			}

			// Old lines are dropped first, so each call leaves exactly one set of lines for the
			// current Type.
			_BorderCanvas.Children.Clear();
			List<Polyline> _polylineList = new List<Polyline>();
			// Closed frame around the whole canvas with five points, the last repeating the first.
			// For a 200 by 100 canvas: (0,0), (0,100), (200,100), (200,0), (0,0).
			Polyline _polyline = new Polyline();
			_polyline.Points.Add(new Point(0, 0));
			_polyline.Points.Add(new Point(0, _height));
			_polyline.Points.Add(new Point(_width, _height));
			_polyline.Points.Add(new Point(_width, 0));
			_polyline.Points.Add(new Point(0, 0));

			// Each case adds the frame first and then two-point divider lines. A Type not listed
			// here leaves the list empty, so the canvas stays blank after the Clear above.
			switch (Type)
			{
				// Frame only: one undivided cell.
				case MultiGridType.Narrow_1:
					_polylineList.Add(_polyline);
					break;

				// One horizontal at half height and one vertical at half width give a 2 by 2 grid.
				// For 200 by 100 the lines are y=50 and x=100, making four 100 by 50 cells.
				case MultiGridType.Narrow_4:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, _height / 2));
					_polyline.Points.Add(new Point(_width, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 2, 0));
					_polyline.Points.Add(new Point(_width / 2, _height));
					_polylineList.Add(_polyline);
					break;

				// Full lines at x=2w/3 and y=2h/3, plus short lines in the right column at y=h/3
				// and along the bottom row at x=w/3. For 300 by 300 that is one 200 by 200 cell at
				// top left, two 100 by 100 cells on the right and three along the bottom: 1+2+3=6.
				case MultiGridType.Narrow_6:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, _height / 3));
					_polyline.Points.Add(new Point(_width, _height / 3));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width, 2 * _height / 3));
					_polyline.Points.Add(new Point(0, 2 * _height / 3));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 3, 2 * _height / 3));
					_polyline.Points.Add(new Point(_width / 3, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, 0));
					_polyline.Points.Add(new Point(2 * _width / 3, _height));
					_polylineList.Add(_polyline);
					break;

				// Full lines at half width and half height make four quadrants. Two short lines at
				// 3h/4 and 3w/4 split only the bottom-right quadrant into four, giving 3+4=7
				// cells.
				case MultiGridType.Narrow_7:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, _height / 2));
					_polyline.Points.Add(new Point(_width, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 2, 3 * _height / 4));
					_polyline.Points.Add(new Point(_width, 3 * _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 2, 0));
					_polyline.Points.Add(new Point(_width / 2, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 4, _height / 2));
					_polyline.Points.Add(new Point(3 * _width / 4, _height));
					_polylineList.Add(_polyline);
					break;

				// Both types share this geometry. Full lines at 3w/4 and 3h/4 leave one large
				// top-left cell. The right column is cut at h/4 and h/2 into three, and the bottom
				// row is cut at w/4 and w/2 into four: 1+3+4=8.
				case MultiGridType.Narrow_8:
				case MultiGridType.Wide_8:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 4, _height / 4));
					_polyline.Points.Add(new Point(_width, _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 4, _height / 2));
					_polyline.Points.Add(new Point(_width, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, 3 * _height / 4));
					_polyline.Points.Add(new Point(_width, 3 * _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 4, 3 * _height / 4));
					_polyline.Points.Add(new Point(_width / 4, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 2, 3 * _height / 4));
					_polyline.Points.Add(new Point(_width / 2, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 4, 0));
					_polyline.Points.Add(new Point(3 * _width / 4, _height));
					_polylineList.Add(_polyline);
					break;

				// Two horizontals and two verticals at thirds give a 3 by 3 grid of equal cells.
				case MultiGridType.Narrow_9:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, _height / 3));
					_polyline.Points.Add(new Point(_width, _height / 3));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, 2 * _height / 3));
					_polyline.Points.Add(new Point(_width, 2 * _height / 3));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 3, 0));
					_polyline.Points.Add(new Point(_width / 3, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, 0));
					_polyline.Points.Add(new Point(2 * _width / 3, _height));
					_polylineList.Add(_polyline);
					break;

				// The half-height line and the full half-width vertical give two top cells. The
				// bottom half is cut by the line at 3h/4 and by verticals at w/4 and 3w/4, which
				// start at half height, into 4 columns by 2 rows: 2+8=10.
				case MultiGridType.Narrow_10:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, _height / 2));
					_polyline.Points.Add(new Point(_width, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, 3 * _height / 4));
					_polyline.Points.Add(new Point(_width, 3 * _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 4, _height / 2));
					_polyline.Points.Add(new Point(_width / 4, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 2, 0));
					_polyline.Points.Add(new Point(_width / 2, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 4, _height / 2));
					_polyline.Points.Add(new Point(3 * _width / 4, _height));
					_polylineList.Add(_polyline);
					break;

				// Same outer split as the 8-cell layout: 3w/4 and 3h/4 full, right column cut at
				// h/4 and h/2, bottom row at w/4 and w/2. The large top-left region is also
				// quartered by lines at 3h/8 and 3w/8 that stop at its edges: 4+3+4=11.
				case MultiGridType.Narrow_11:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 4, _height / 4));
					_polyline.Points.Add(new Point(_width, _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, 3 * _height / 8));
					_polyline.Points.Add(new Point(3 * _width / 4, 3 * _height / 8));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 4, _height / 2));
					_polyline.Points.Add(new Point(_width, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, 3 * _height / 4));
					_polyline.Points.Add(new Point(_width, 3 * _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 8, 0));
					_polyline.Points.Add(new Point(3 * _width / 8, 3 * _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 4, 3 * _height / 4));
					_polyline.Points.Add(new Point(_width / 4, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 2, 3 * _height / 4));
					_polyline.Points.Add(new Point(_width / 2, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 4, 0));
					_polyline.Points.Add(new Point(3 * _width / 4, _height));
					_polylineList.Add(_polyline);
					break;

				// Full lines at h/2, 3h/4, w/2 and 3w/4. The top-left quadrant stays whole. The
				// top-right quadrant is cut by a short line at h/4, giving 2 by 2. A short
				// vertical at w/4 completes 4 columns by 2 rows in the bottom half: 1+4+8=13.
				case MultiGridType.Narrow_13:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 2, _height / 4));
					_polyline.Points.Add(new Point(_width, _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, _height / 2));
					_polyline.Points.Add(new Point(_width, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, 3 * _height / 4));
					_polyline.Points.Add(new Point(_width, 3 * _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 4, _height / 2));
					_polyline.Points.Add(new Point(_width / 4, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 2, 0));
					_polyline.Points.Add(new Point(_width / 2, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 4, 0));
					_polyline.Points.Add(new Point(3 * _width / 4, _height));
					_polylineList.Add(_polyline);
					break;

				// Three horizontals and three verticals at quarters give a 4 by 4 grid.
				case MultiGridType.Narrow_16:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, _height / 4));
					_polyline.Points.Add(new Point(_width, _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, _height / 2));
					_polyline.Points.Add(new Point(_width, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, 3 * _height / 4));
					_polyline.Points.Add(new Point(_width, 3 * _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 4, 0));
					_polyline.Points.Add(new Point(_width / 4, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 2, 0));
					_polyline.Points.Add(new Point(_width / 2, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 4, 0));
					_polyline.Points.Add(new Point(3 * _width / 4, _height));
					_polylineList.Add(_polyline);
					break;

				// Full lines at h/3, 2h/3, 5h/6, w/3 and 2w/3. Short verticals at w/6, w/2 and
				// 5w/6 run from 2h/3 down. For 600 by 600 the top 400 rows hold 3 by 2 cells of
				// 200, and the bottom strip holds 6 columns by 2 rows of 100 by 100: 6+12=18.
				case MultiGridType.Narrow_18:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, _height / 3));
					_polyline.Points.Add(new Point(_width, _height / 3));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, 2 * _height / 3));
					_polyline.Points.Add(new Point(_width, 2 * _height / 3));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, 5 * _height / 6));
					_polyline.Points.Add(new Point(_width, 5 * _height / 6));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 6, 2 * _height / 3));
					_polyline.Points.Add(new Point(_width / 6, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 3, 0));
					_polyline.Points.Add(new Point(_width / 3, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 2, 2 * _height / 3));
					_polyline.Points.Add(new Point(_width / 2, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, 0));
					_polyline.Points.Add(new Point(2 * _width / 3, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(5 * _width / 6, 2 * _height / 3));
					_polyline.Points.Add(new Point(5 * _width / 6, _height));
					_polylineList.Add(_polyline);
					break;

				// A full vertical at 2w/3 leaves one large left cell. The right third is halved by
				// a line from x=2w/3 to the right edge: 1+2=3.
				case MultiGridType.Wide_3:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, _height / 2));
					_polyline.Points.Add(new Point(_width, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, 0));
					_polyline.Points.Add(new Point(2 * _width / 3, _height));
					_polylineList.Add(_polyline);
					break;

				// A full vertical at 3w/4 leaves one large left cell. The right quarter is cut at
				// h/3 and 2h/3 into three: 1+3=4.
				case MultiGridType.Wide_4:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 4, _height / 3));
					_polyline.Points.Add(new Point(_width, _height / 3));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 4, 2 * _height / 3));
					_polyline.Points.Add(new Point(_width, 2 * _height / 3));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 4, 0));
					_polyline.Points.Add(new Point(3 * _width / 4, _height));
					_polylineList.Add(_polyline);
					break;

				// One horizontal at half height and verticals at thirds give a 3 by 2 grid.
				case MultiGridType.Wide_6:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, _height / 2));
					_polyline.Points.Add(new Point(_width, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 3, 0));
					_polyline.Points.Add(new Point(_width / 3, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, 0));
					_polyline.Points.Add(new Point(2 * _width / 3, _height));
					_polylineList.Add(_polyline);
					break;

				// Full verticals at w/3 and 2w/3. The half-height line stops at 2w/3, so the left
				// two columns are 2 by 2. The right column is cut at h/3 and 2h/3 into three:
				// 4+3=7.
				case MultiGridType.Wide_7:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, _height / 3));
					_polyline.Points.Add(new Point(_width, _height / 3));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, _height / 2));
					_polyline.Points.Add(new Point(2 * _width / 3, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, 2 * _height / 3));
					_polyline.Points.Add(new Point(_width, 2 * _height / 3));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 3, 0));
					_polyline.Points.Add(new Point(_width / 3, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, 0));
					_polyline.Points.Add(new Point(2 * _width / 3, _height));
					_polylineList.Add(_polyline);
					break;

				// The half-height line and verticals at thirds give three top cells and two plain
				// bottom-left cells. The bottom-right block is quartered by a short horizontal at
				// 3h/4 and a short vertical at 5w/6: 3+2+4=9.
				case MultiGridType.Wide_9A:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, _height / 2));
					_polyline.Points.Add(new Point(_width, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, 3 * _height / 4));
					_polyline.Points.Add(new Point(_width, 3 * _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 3, 0));
					_polyline.Points.Add(new Point(_width / 3, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, 0));
					_polyline.Points.Add(new Point(2 * _width / 3, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(5 * _width / 6, _height / 2));
					_polyline.Points.Add(new Point(5 * _width / 6, _height));
					_polylineList.Add(_polyline);
					break;

				// Full verticals at 2w/3 and 5w/6 leave one large left cell. Short horizontals at
				// h/4, h/2 and 3h/4, starting at 2w/3, cut the right third into 2 columns by 4
				// rows: 1+8=9.
				case MultiGridType.Wide_9B:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, _height / 4));
					_polyline.Points.Add(new Point(_width, _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, _height / 2));
					_polyline.Points.Add(new Point(_width, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, 3 * _height / 4));
					_polyline.Points.Add(new Point(_width, 3 * _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, 0));
					_polyline.Points.Add(new Point(2 * _width / 3, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(5 * _width / 6, 0));
					_polyline.Points.Add(new Point(5 * _width / 6, _height));
					_polylineList.Add(_polyline);
					break;

				// The twenty-fourths reduce to 5w/12 and 5w/6. For 240 by 80, full verticals at
				// x=100 and x=200 are drawn. The right strip from 200 to 240 is cut at y=20, 40
				// and 60 into four. A line at y=50 stops at x=200, splitting the left part into
				// two upper cells and four lower cells through x=50, 100 and 150: 4+2+4=10.
				case MultiGridType.Wide_10:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(5 * _width / 6, _height / 4));
					_polyline.Points.Add(new Point(_width, _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(5 * _width / 6, _height / 2));
					_polyline.Points.Add(new Point(_width, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, 5 * _height / 8));
					_polyline.Points.Add(new Point(5 * _width / 6, 5 * _height / 8));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(5 * _width / 6, 3 * _height / 4));
					_polyline.Points.Add(new Point(_width, 3 * _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(5 * _width / 24, 5 * _height / 8));
					_polyline.Points.Add(new Point(5 * _width / 24, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(10 * _width / 24, 0));
					_polyline.Points.Add(new Point(10 * _width / 24, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(15 * _width / 24, 5 * _height / 8));
					_polyline.Points.Add(new Point(15 * _width / 24, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(20 * _width / 24, 0));
					_polyline.Points.Add(new Point(20 * _width / 24, _height));
					_polylineList.Add(_polyline);
					break;

				// Verticals at w/3 and 2w/3 stop at half height, giving three top cells. The
				// bottom half is cut at 3h/4 and by verticals at w/4, w/2 and 3w/4 into 4 columns
				// by 2 rows: 3+8=11.
				case MultiGridType.Wide_11:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, _height / 2));
					_polyline.Points.Add(new Point(_width, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, 3 * _height / 4));
					_polyline.Points.Add(new Point(_width, 3 * _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 4, _height / 2));
					_polyline.Points.Add(new Point(_width / 4, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 3, 0));
					_polyline.Points.Add(new Point(_width / 3, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 2, _height / 2));
					_polyline.Points.Add(new Point(_width / 2, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, 0));
					_polyline.Points.Add(new Point(2 * _width / 3, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 4, _height / 2));
					_polyline.Points.Add(new Point(3 * _width / 4, _height));
					_polylineList.Add(_polyline);
					break;

				// Verticals at thirds give three top cells. The 3h/4 line starts at w/3, so the
				// bottom-left third stays one tall cell. The rest of the bottom half is cut at
				// w/2, 2w/3 and 5w/6 into 4 columns by 2 rows: 3+1+8=12.
				case MultiGridType.Wide_12A:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, _height / 2));
					_polyline.Points.Add(new Point(_width, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 3, 3 * _height / 4));
					_polyline.Points.Add(new Point(_width, 3 * _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 3, 0));
					_polyline.Points.Add(new Point(_width / 3, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 2, _height / 2));
					_polyline.Points.Add(new Point(_width / 2, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, 0));
					_polyline.Points.Add(new Point(2 * _width / 3, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(5 * _width / 6, _height / 2));
					_polyline.Points.Add(new Point(5 * _width / 6, _height));
					_polylineList.Add(_polyline);
					break;

				// Full verticals at 2w/5, 3w/5 and 4w/5 and a full line at 2h/3. In the top
				// two-thirds the left 2w/5 stays one cell, and the h/3 line cuts the other three
				// columns into 3 by 2. The short w/5 line makes five bottom cells: 1+6+5=12.
				case MultiGridType.Wide_12B:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 5, _height / 3));
					_polyline.Points.Add(new Point(_width, _height / 3));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, 2 * _height / 3));
					_polyline.Points.Add(new Point(_width, 2 * _height / 3));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 5, 2 * _height / 3));
					_polyline.Points.Add(new Point(_width / 5, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 5, 0));
					_polyline.Points.Add(new Point(2 * _width / 5, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 5, 0));
					_polyline.Points.Add(new Point(3 * _width / 5, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(4 * _width / 5, 0));
					_polyline.Points.Add(new Point(4 * _width / 5, _height));
					_polylineList.Add(_polyline);
					break;

				// Verticals at thirds give three top cells. The bottom half is cut at 3h/4 and by
				// short verticals at w/6, w/2 and 5w/6 into 6 columns by 2 rows: 3+12=15.
				case MultiGridType.Wide_15A:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, _height / 2));
					_polyline.Points.Add(new Point(_width, _height / 2));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, 3 * _height / 4));
					_polyline.Points.Add(new Point(_width, 3 * _height / 4));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 6, _height / 2));
					_polyline.Points.Add(new Point(_width / 6, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 3, 0));
					_polyline.Points.Add(new Point(_width / 3, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 2, _height / 2));
					_polyline.Points.Add(new Point(_width / 2, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 3, 0));
					_polyline.Points.Add(new Point(2 * _width / 3, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(5 * _width / 6, _height / 2));
					_polyline.Points.Add(new Point(5 * _width / 6, _height));
					_polylineList.Add(_polyline);
					break;

				// Horizontals at thirds and verticals at fifths give a 5 by 3 grid of equal cells.
				case MultiGridType.Wide_15B:
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, _height / 3));
					_polyline.Points.Add(new Point(_width, _height / 3));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(0, 2 * _height / 3));
					_polyline.Points.Add(new Point(_width, 2 * _height / 3));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(_width / 5, 0));
					_polyline.Points.Add(new Point(_width / 5, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(2 * _width / 5, 0));
					_polyline.Points.Add(new Point(2 * _width / 5, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(3 * _width / 5, 0));
					_polyline.Points.Add(new Point(3 * _width / 5, _height));
					_polylineList.Add(_polyline);

					_polyline = new Polyline();
					_polyline.Points.Add(new Point(4 * _width / 5, 0));
					_polyline.Points.Add(new Point(4 * _width / 5, _height));
					_polylineList.Add(_polyline);
					break;
			}

			// Strokes are set here in one place, so every layout uses a 0.5-unit black line.
			// Polylines are added in list order, so the frame is painted first and the dividers
			// over it.
			foreach (var item in _polylineList)
			{
				item.Stroke = Brushes.Black;
				item.StrokeThickness = 0.5;
				_BorderCanvas.Children.Add(item);
			}
		}
	}
}
