/*
 * Arranges children in a grid of equal-width cells, fitting as many columns of at least
 * ContentWidth as the width allows, up to nine, with every row as tall as the tallest child.
 * Measure and ArrangeChildren repeat the same column and row arithmetic, so both must change
 * together or the arranged height will disagree with the measured one.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;

namespace Debate.Controls
{
	public class FlowWrapLayout : StackLayout
	{
		public FlowWrapLayout() : base()
		{
		}

		/// <summary>
		/// Desired minimum cell width; zero or negative falls back to nearly the whole inner width,
		/// which normally gives a single column.
		/// </summary>
		public static readonly BindableProperty ContentWidthProperty = BindableProperty.Create(nameof(ContentWidth),
			typeof(double), typeof(FlowWrapLayout), -1.0, BindingMode.OneWay);

		public double ContentWidth
		{
			get => (double)GetValue(ContentWidthProperty);
			set => SetValue(ContentWidthProperty, value);
		}

		protected override ILayoutManager CreateLayoutManager() => new FlowWrapLayoutManager(this);
	}

	public class FlowWrapLayoutManager : StackLayoutManager
	{
		private readonly FlowWrapLayout _layout;

		public FlowWrapLayoutManager(FlowWrapLayout horizontalWrapLayout) : base(horizontalWrapLayout) =>
			_layout = horizontalWrapLayout;

		public override Size Measure(double widthConstraint, double heightConstraint)
		{
			// Collapsed children take no cell; hidden ones still do.
			var views = _layout.Where(m => m.Visibility != Visibility.Collapsed).ToList();

			var padding = _layout.Padding;
			var spacing = _layout.Spacing;

			widthConstraint -= padding.HorizontalThickness;

			double cw = _layout.ContentWidth;
			
            if(cw <= 0)
				cw = widthConstraint - padding.HorizontalThickness;

            var horizontalCount = 1;
			// Counts columns until one more would not fit, capped so at most nine remain after the
			// decrement; e.g. 400 wide, ContentWidth 120, spacing 10: 120, 250 and 380 fit, 510
			// does not, so 3 columns.
			while (cw * horizontalCount + spacing * (horizontalCount - 1) <= widthConstraint && horizontalCount < 10)
				horizontalCount++;

			horizontalCount--;
			horizontalCount = Math.Max(horizontalCount, 1);
			// Cells are then widened to fill the row exactly, e.g. (400 - 2 * 10) / 3 ≈ 126.7.
			cw = (widthConstraint - spacing * (horizontalCount - 1)) / horizontalCount;

			// Rows are at least 16 high, even with no children.
			double itemHeight = 16;

			foreach (var view in views)
			{
				var s = view.Measure(cw, heightConstraint);
				itemHeight = Math.Max(itemHeight, s.Height);
			}

            // Rounds the row count up, e.g. 7 children in 3 columns gives 1 + 6 / 3 = 3 rows; with
            // no children (-1) / 3 truncates to 0, leaving one empty row.
            var verticalCount = 1 + ((views.Count - 1) / horizontalCount);
            var contentHeight = verticalCount * itemHeight + (verticalCount - 1) * spacing;
            contentHeight += padding.VerticalThickness;

            double height = ResolveConstraints(heightConstraint, Stack.Height, contentHeight, Stack.MinimumHeight, Stack.MaximumHeight);
			double width = ResolveConstraints(widthConstraint + padding.HorizontalThickness, Stack.Width, widthConstraint + padding.HorizontalThickness, Stack.MinimumWidth, Stack.MaximumWidth);

			return new Size(width, height);
		}

		public override Size ArrangeChildren(Rect bounds)
		{
			var views = _layout.Where(m => m.Visibility != Visibility.Collapsed).ToList();

			var widthConstraint = bounds.Width;
			var heightConstraint = bounds.Height;

			var padding = _layout.Padding;
			var spacing = _layout.Spacing;

			widthConstraint -= padding.HorizontalThickness;

			double cw = _layout.ContentWidth;

            if (cw <= 0)
                cw = widthConstraint - padding.HorizontalThickness;

            var horizontalCount = 1;
			while (cw * horizontalCount + spacing * (horizontalCount - 1) <= widthConstraint && horizontalCount < 10)
				horizontalCount++;

			horizontalCount--;
			horizontalCount = Math.Max(horizontalCount, 1);
			cw = (widthConstraint - spacing * (horizontalCount - 1)) / horizontalCount;

			double itemHeight = 16;

			foreach (var view in views)
			{
				var s = view.Measure(cw, heightConstraint);
				itemHeight = Math.Max(itemHeight, s.Height);
			}

			for (var i = 0; i < views.Count; i++)
			{
				var view = views[i];
				// Fills rows left to right, e.g. the child at index 5 with 3 columns lands in
				// column 2 of row 1.
				var x = i % horizontalCount;
				var y = i / horizontalCount;
				var r = new Rect(
				   padding.Left + x * cw + x * spacing,
				   padding.Top + y * itemHeight + y * spacing,
				   cw,
				   itemHeight);
				view.Arrange(r);
			}

			var verticalCount = 1 + ((views.Count - 1) / horizontalCount);
			var contentHeight = verticalCount * itemHeight + (verticalCount - 1) * spacing;
			contentHeight += padding.VerticalThickness;

			var height = ResolveConstraints(heightConstraint, Stack.Height, contentHeight, Stack.MinimumHeight, Stack.MaximumHeight);
			var width = ResolveConstraints(widthConstraint, Stack.Width, widthConstraint, Stack.MinimumWidth, Stack.MaximumWidth);

			return new Size(bounds.Width, height);
		}
	}
}
