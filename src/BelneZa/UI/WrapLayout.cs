/*
 * Lays out visible children in rows that wrap onto the next row when horizontal, or in columns
 * that wrap into the next column when vertical. Measuring and arranging are separate passes.
 * OnSizeRequest trims the constraints and hands off to one of two measure routines. LayoutChildren
 * then measures each child again and places it, starting a new row or column when the next child
 * would cross the edge. Hidden children are skipped in every pass.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace BelneZa.UI
{
    /// <summary>
    /// Layout view that shows its children in a wrapping view similar to CSS's "flex-wrap:wrap"
    /// </summary>
    public class WrapLayout : Layout<View>
    {
        /// <summary>
        /// Spacing defaults to 4 between items in both directions.
        /// </summary>
        StackOrientation _orientation = StackOrientation.Horizontal;
        double _spacingX = 4;
        double _spacingY = 4;

        public StackOrientation Orientation
        {
            get => _orientation;
            set
            {
                _orientation = value;
                OnSizeChanged();
            }
        }

        public double SpacingX
        {
            get => _spacingX;
            set
            {
                _spacingX = value;
                OnSizeChanged();
            }
        }

        public double SpacingY
        {
            get => _spacingY;
            set
            {
                _spacingY = value;
                OnSizeChanged();
            }
        }

        /// <summary>
        /// Any change to orientation or spacing forces a fresh measure and layout pass, so new values
        /// show at once.
        /// </summary>
        void OnSizeChanged()
        {
            InvalidateMeasure();
            ForceLayout();
        }

        [Obsolete]
        protected override SizeRequest OnSizeRequest(double widthConstraint, double heightConstraint)
        {
            // Only a positive request narrows the constraint, so an unset request leaves the
            // parent's limit as it is.
            if (WidthRequest > 0)
            {
                widthConstraint = Math.Min(widthConstraint, WidthRequest);
            }

            if (HeightRequest > 0)
            {
                heightConstraint = Math.Min(heightConstraint, HeightRequest);
            }

            // Infinite constraints pass through unchanged, and finite ones are floored at 0 so a
            // negative value never reaches the children.
            var horizontalConstraintOfChildren = double.IsPositiveInfinity(widthConstraint) ? double.PositiveInfinity : Math.Max(0, widthConstraint);
            var verticalConstraintOfChildren = double.IsPositiveInfinity(heightConstraint) ? double.PositiveInfinity : Math.Max(0, heightConstraint);

            return Orientation == StackOrientation.Horizontal
                ? DoHorizontalMeasure(horizontalConstraintOfChildren, verticalConstraintOfChildren)
                : DoVerticalMeasure(horizontalConstraintOfChildren, verticalConstraintOfChildren);
        }

        /// <summary>
        /// Stacks children down a column, adding each height plus SpacingY, and opens a new column
        /// when the sum would exceed heightConstraint. Example with heightConstraint 100, SpacingY
        /// 4 and three children 40 high: the column grows to 44, then 88. The third child would
        /// make 132, so a second column starts at 40, and the reported height is 88.
        /// </summary>
        SizeRequest DoVerticalMeasure(double widthConstraint, double heightConstraint)
        {
            var columns = 1;
            var totalWidth = 0.0;
            var colHeight = 0.0;
            var minimumWidth = 0.0;
            var minimumHeight = 0.0;
            var maxColHeight = 0.0;

            foreach (var child in Children.Where(c => c.IsVisible))
            {
                var request = child.Measure(widthConstraint, heightConstraint);

                totalWidth = Math.Max(totalWidth, request.Request.Width);
                var nextColHeight = colHeight + request.Request.Height + SpacingY;

                if (nextColHeight > heightConstraint)
                {
                    columns++;
                    maxColHeight = Math.Max(colHeight, maxColHeight);
                    colHeight = request.Request.Height;
                }
                else
                    colHeight = nextColHeight;

                // Minimum sizes are the largest minimum of any single child, not sums.
                minimumHeight = Math.Max(minimumHeight, request.Minimum.Height);
                minimumWidth = Math.Max(minimumWidth, request.Minimum.Width);
            }

            // With several columns, the reported height is that of the tallest column, and the
            // width is the widest child times the number of columns, plus SpacingX between them.
            if (columns > 1)
            {
                colHeight = Math.Max(colHeight, maxColHeight);
                totalWidth = totalWidth * columns + (columns - 1) * SpacingX;
            }

            return new SizeRequest(new Size(totalWidth, colHeight), new Size(minimumWidth, minimumHeight));
        }

        /// <summary>
        /// Fills rows left to right. The requested width is the widest row, and the height assumes
        /// every row is as tall as the tallest child overall. Example with widthConstraint 100,
        /// SpacingX 4 and children 60 and 50 wide: the second child would need 114, so it opens row
        /// two, and the width is 60.
        /// </summary>
        SizeRequest DoHorizontalMeasure(double widthConstraint, double heightConstraint)
        {
            var minWidth = 0d;
            var minHeight = 0d;
            var rowHeight = 0d;
            var isRowStart = true;
            double rowWidth = 0;
            double totalWidth = 0;
            int n = 1;

            foreach (var child in Children.Where(c => c.IsVisible))
            {
                var request = child.Measure(widthConstraint, heightConstraint);

                minHeight = Math.Max(minHeight, request.Minimum.Height);
                minWidth = Math.Max(minWidth, request.Minimum.Width);
                rowHeight = Math.Max(rowHeight, request.Request.Height);

                var nextWidth = rowWidth + request.Request.Width;
                if (!isRowStart)
                {
                    nextWidth += SpacingX;
                }

                // A child too wide for the row it starts is kept in that row.
                if (nextWidth > widthConstraint && !isRowStart)
                {
                    isRowStart = true;
                    rowWidth = 0;
                    n++;
                }

                rowWidth += request.Request.Width;
                // Spacing is added only after a child that did not start the row, matching the
                // nextWidth test above.
                if (!isRowStart)
                {
                    rowWidth += SpacingX;
                }

                totalWidth = Math.Max(totalWidth, rowWidth);

                isRowStart = false;
            }

            // Example: three rows whose tallest child is 20, with SpacingY 4, give 20*3 + 2*4 =
            // 68.
            var totalHeight = (rowHeight * n) + (n - 1) * SpacingY;

            return new SizeRequest(
                new Size(totalWidth, totalHeight),
                new Size(minWidth, minHeight)
            );
        }

        /// <summary>
        /// Places children by the same wrapping rules used in measuring, but against the final
        /// bounds, measuring each child again with the full width and height.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Orientation == StackOrientation.Vertical)
            {
                // In this branch maxItemHeight holds the widest child in the current column, and
                // that width steps xPos over to the next column.
                var maxItemHeight = 0.0;
                var yPos = y;
                var xPos = x;

                foreach (var child in Children.Where(c => c.IsVisible))
                {
                    var request = child.Measure(width, height);
                    var childWidth = request.Request.Width;
                    var childHeight = request.Request.Height;

                    // A column wraps when the child's bottom would pass the layout's bottom edge,
                    // y + height.
                    if (yPos + childHeight > height + y)
                    {
                        yPos = y;
                        xPos += maxItemHeight + SpacingX;
                        maxItemHeight = 0;
                    }
                    maxItemHeight = Math.Max(maxItemHeight, childWidth);

                    var rectangle = new Rectangle(xPos, yPos, childWidth, childHeight);
                    LayoutChildIntoBoundingRegion(child, rectangle);
                    yPos += rectangle.Height + SpacingY;
                }
            }
            else
            {
                var maxItemHeight = 0.0;
                var yPos = y;
                var xPos = x;

                foreach (var child in Children.Where(c => c.IsVisible))
                {
                    var request = child.Measure(width, height);
                    var childWidth = request.Request.Width;
                    var childHeight = request.Request.Height;

                    // The xPos > x test keeps the first child of a row in place even when it is
                    // wider than the layout, so an oversized child cannot produce an empty row.
                    if (xPos + childWidth > width + x && xPos > x)
                    {
                        xPos = x;
                        // The next row starts below the tallest child of the row just finished,
                        // plus SpacingY.
                        yPos += maxItemHeight + SpacingY;
                        maxItemHeight = 0;
                    }
                    maxItemHeight = Math.Max(maxItemHeight, childHeight);

                    var rectangle = new Rectangle(xPos, yPos, childWidth, childHeight);
                    LayoutChildIntoBoundingRegion(child, rectangle);
                    xPos += rectangle.Width + SpacingX;
                }
            }
        }
    }
}
