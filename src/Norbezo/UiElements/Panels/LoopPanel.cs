using System;
using System.Windows;
using System.Windows.Controls;

namespace Norbezo.UiElements.Panels
{
    /// <summary>
    /// Lays its children out in a row (or a column) that loops: the child at index Offset (counted
    /// in children, modulo their number) starts the row, the fraction of Offset shifts it back, and
    /// the children that do not fit after it are placed before it.
    /// </summary>
    public class LoopPanel : Panel
    {
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            "Offset", typeof(double), typeof(LoopPanel),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(LoopPanel),
            new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private bool IsHorizontal => Orientation == Orientation.Horizontal;

        protected override Size MeasureOverride(Size availableSize)
        {
            var childSize = IsHorizontal
                ? new Size(double.PositiveInfinity, availableSize.Height)
                : new Size(availableSize.Width, double.PositiveInfinity);
            double along = 0, across = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(childSize);
                along += IsHorizontal ? child.DesiredSize.Width : child.DesiredSize.Height;
                across = Math.Max(across, IsHorizontal ? child.DesiredSize.Height : child.DesiredSize.Width);
            }
            along = Math.Min(along, IsHorizontal ? availableSize.Width : availableSize.Height);
            return IsHorizontal ? new Size(along, across) : new Size(across, along);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var count = InternalChildren.Count;
            if (count == 0)
            {
                return finalSize;
            }

            var first = Math.Floor(Offset);
            var index = (int)(((long)first % count + count) % count);
            var extent = IsHorizontal ? finalSize.Width : finalSize.Height;

            // Forward from the first child until the panel is full.
            var position = -(Offset - first) * Length(InternalChildren[index]);
            var placed = 0;
            for (; placed < count && (placed == 0 || position < extent); placed++)
            {
                var child = InternalChildren[(index + placed) % count];
                Place(child, position, finalSize);
                position += Length(child);
            }

            // The others go before the first child, the last of the list nearest to it.
            position = -(Offset - first) * Length(InternalChildren[index]);
            for (var k = 1; k <= count - placed; k++)
            {
                var child = InternalChildren[((index - k) % count + count) % count];
                position -= Length(child);
                Place(child, position, finalSize);
            }
            return finalSize;
        }

        private double Length(UIElement child) => IsHorizontal ? child.DesiredSize.Width : child.DesiredSize.Height;

        private void Place(UIElement child, double position, Size finalSize)
        {
            child.Arrange(IsHorizontal
                ? new Rect(position, 0, child.DesiredSize.Width, finalSize.Height)
                : new Rect(0, position, finalSize.Width, child.DesiredSize.Height));
        }
    }
}
