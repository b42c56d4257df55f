/*
 * Fades the edges of a ListBox's scrolled content by giving a named Border in the ScrollViewer
 * template an opacity mask. The mask is a VisualBrush over a translucent black outer Border whose
 * child is a blurred, fully black inner Border inset by margins. Content shows fully under the
 * inner border and at FadedEdgeOpacity outside it, and the blur softens the band between them.
 * Each ListBox resize finds the ScrollViewer and rebuilds the mask, viewer resizes refit it, and
 * scrolling moves the inner margins so that an edge scrolled to its limit is not faded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Interactivity;
using Norbezo.Utils;

namespace Selrolio.Core.Behaviors
{
    public class FadeListEdges : Behavior<ListBox>
    {
        private ScrollViewer _scrollViewer;
        private Border _scrollContentPresentationContainer;
        private const string PART_SCROLL_PRESENTER_CONTAINER_NAME = "PART_ScrollContentPresenterContainer";

        public double FadedEdgeThickness { get; set; } = 40;
        public double FadedEdgeFalloffSpeed { get; set; } = 0.5;
        public double FadedEdgeOpacity { get; set; } = 0.1;

        private BlurEffect InnerFadedBorderEffect { get; set; }
        private Border InnerFadedBorder { get; set; }
        private Border OuterFadedBorder { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached(); 
            // Renders the list through a bitmap cache at normal scale with ClearType text kept.
            AssociatedObject.CacheMode = new BitmapCache { EnableClearType = true, RenderAtScale = 1.0 };
            AssociatedObject.SizeChanged += AssociatedObject_SizeChanged;
            
        }

        void AssociatedObject_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _scrollViewer = AssociatedObject.GetChildOfType<ScrollViewer>();
            // This runs on every ListBox resize, so the handlers are removed before they are added
            // again, leaving one subscription each.
            _scrollViewer.ScrollChanged -= _scrollViewer_ScrollChanged;
            _scrollViewer.SizeChanged -= _scrollViewer_SizeChanged;
            _scrollViewer.ScrollChanged += _scrollViewer_ScrollChanged;
            _scrollViewer.SizeChanged += _scrollViewer_SizeChanged;
            _scrollContentPresentationContainer =
                _scrollViewer.Template.FindName(PART_SCROLL_PRESENTER_CONTAINER_NAME, _scrollViewer) as Border;
            if (_scrollContentPresentationContainer == null)
                return;
            // Order matters: the inner border takes the effect, and the outer border takes the
            // inner border as its child.
            BuildInnerFadedBorderEffectForOpacityMask();
            BuildInnerFadedBorderForOpacityMask();
            BuildOuterFadedBorderForOpacityMask();
            SetOpacityMaskOfScrollContainer();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SizeChanged -= AssociatedObject_SizeChanged;
            // Skips the ScrollViewer when no ListBox resize has yet happened to find it.
            if (_scrollViewer == null)
                return;
            _scrollViewer.ScrollChanged -= _scrollViewer_ScrollChanged;
            _scrollViewer.SizeChanged -= _scrollViewer_SizeChanged;
        }

        private void _scrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Does nothing until the mask is built. Otherwise it sizes the mask to the viewer and
            // resets the inset to half the thickness and the blur radius to the full thickness,
            // e.g. 20 and 40 for the default 40.
            if (OuterFadedBorder == null || InnerFadedBorder == null || InnerFadedBorderEffect == null)
                return;
            OuterFadedBorder.Width = e.NewSize.Width;
            OuterFadedBorder.Height = e.NewSize.Height;
            double newMarginThickness = FadedEdgeThickness / 2;
            InnerFadedBorder.Margin = new Thickness(newMarginThickness);
            InnerFadedBorderEffect.Radius = FadedEdgeThickness;
        }

        private void _scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (InnerFadedBorder == null)
                return;
            // Top and left use the current offsets, while bottom and right use the distance still
            // left to scroll, so each edge is measured from its own limit.
            double topMarginThickness =
                CalculateNewMarginBasedOnOffsetFromEdge(_scrollViewer.VerticalOffset);
            double bottomMarginThickness =
                CalculateNewMarginBasedOnOffsetFromEdge(_scrollViewer.ScrollableHeight - _scrollViewer.VerticalOffset);
            double leftMarginThickness =
                CalculateNewMarginBasedOnOffsetFromEdge(_scrollViewer.HorizontalOffset);
            double rightMarginThickness =
                CalculateNewMarginBasedOnOffsetFromEdge(_scrollViewer.ScrollableWidth - _scrollViewer.HorizontalOffset);
            InnerFadedBorder.Margin = new Thickness(leftMarginThickness, topMarginThickness, rightMarginThickness, bottomMarginThickness);
        }

        /// <summary>
        /// Maps the distance from an edge to an inner margin capped at half the thickness. With the
        /// defaults 40 and 0.5, offset 0 gives 20 - 1.5*(40 - 0) = -40, offset 10 gives -10, and
        /// offset 20 or more gives 20. A negative margin pushes the black border past the clipped
        /// outer one, so that edge shows fully opaque.
        /// </summary>
        private double CalculateNewMarginBasedOnOffsetFromEdge(double edgeOffset)
        {
            double maxAllowedMarginThickness = FadedEdgeThickness / 2;
            double desiredThickness =
                maxAllowedMarginThickness - (1.5 * (FadedEdgeThickness - edgeOffset / FadedEdgeFalloffSpeed));
            return Math.Min(maxAllowedMarginThickness, desiredThickness);
        }

        private void BuildInnerFadedBorderEffectForOpacityMask()
        {
            InnerFadedBorderEffect = new BlurEffect { RenderingBias = RenderingBias.Performance };
        }

        private void BuildInnerFadedBorderForOpacityMask()
        {
            InnerFadedBorder = new Border()
            {
                Background = Brushes.Black,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Effect = InnerFadedBorderEffect,
            };
        }

        private void BuildOuterFadedBorderForOpacityMask()
        {
            // The cast truncates: the default 0.1 gives 25.5, which is stored as 25.
            byte alphaValueForColor = (byte)(FadedEdgeOpacity * 255);
            OuterFadedBorder = new Border()
            {
                Background = new SolidColorBrush(Color.FromArgb(alphaValueForColor, 0x00, 0x00, 0x00)),
                ClipToBounds = true,
                Child = InnerFadedBorder,
            };
        }

        private void SetOpacityMaskOfScrollContainer()
        {
            VisualBrush brush = new VisualBrush { Visual = OuterFadedBorder };
            _scrollContentPresentationContainer.OpacityMask = brush; 
        }
    }
}
