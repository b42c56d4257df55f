/*
 * Touch-driven photo and video gallery control. A large looping strip of media (lbPhotos, laid out
 * by a LoopPanel whose Offset is counted in items) is kept in step with a thumbnail ListBox
 * (lbMini). Vertical drags, the previous and next buttons and thumbnail selection changes all lead
 * to ScrollToOffset. ScrollToOffset animates the offset to an item centre, selects the matching
 * thumbnail and scrolls the thumbnail list to it. Selection changes pause the old item's video and
 * play the new one's. While loaded, the view listens to DisplayImageEvent on the view model's
 * aggregator and pauses the current video. Template parts are wired in OnApplyTemplate, and the
 * loop panel only after layout has run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Norbezo.Extensions;
using Norbezo.UiElements.Controls;
using Norbezo.UiElements.Panels;
using Norbezo.Utils;
using Prism.Events;
using Bellabex.Modules.Dysplay.VideoPlayer;
using Rect = System.Windows.Rect;
using Point = System.Windows.Point;
using System.Linq;
using System.Windows.Media.Animation;
using Bellabex.Modules.Dysplay.Events;
using MediaPlayer = Bellabex.Modules.Dysplay.VideoPlayer.MediaPlayer;

namespace Bellabex.Modules.Dysplay.ProductSheet
{
	public class GalleryView : Control
	{
		/// <summary>
		/// Total vertical travel below which a completed drag counts as a tap. Such a drag snaps
		/// back to the current item instead of moving to another.
		/// </summary>
		public static double TAP_TOLERANCE = 20;

		#region ViewModel

		public GalleryViewModel ViewModel
		{
			get { return this.DataContext as GalleryViewModel; }
			set { this.DataContext = value; }
		}

		#endregion ViewModel

		#region Event handling

		//Event handling
		public event EventHandler<ManipulationDeltaEventArgs> OnHorizontalScroll;

		#endregion Event handling

		#region Fields

		/// <summary>
		/// Photo count, read when the data context changes. It is the modulus for turning offsets
		/// into indices, and with zero or one item it turns vertical scrolling off.
		/// </summary>
		private int _itemCount;
		/// <summary>
		/// Offset is measured in items: item i sits centred at i + 0.5, plus any whole number of
		/// laps of _itemCount.
		/// </summary>
		private LoopPanel _loopPanel;
		/// <summary>
		/// Set by vertical drags on either list and cleared when a photo-strip drag completes.
		/// While it is set, inertia on the photo strip is marked handled.
		/// </summary>
		private bool _captureTouch;
		private ScrollViewer _scrollViewer;
		private ItemsControl lbPhotos;
		private ListBox lbMini;
		private Grid gdPhoto;
		private UIElement _zoomButton;
		private IEventAggregator _eventAggregator;

		#endregion Fields

		#region Constructors

		public GalleryView()
		{
			this.DataContextChanged += OnDataContextChanged;
			this.IsVisibleChanged += ProductSheet_IsVisibleChanged;
			this.Loaded += GalleryView_Loaded;
			this.Unloaded += GalleryView_Unloaded;
		}

		void GalleryView_Unloaded(object sender, RoutedEventArgs e)
		{
			if (_eventAggregator != null)
			{
				_eventAggregator.GetEvent<DisplayImageEvent>().Unsubscribe(OnZoom);
			}
		}

		/// <summary>
		/// The aggregator comes from the view model, so the view subscribes only if a
		/// GalleryViewModel is the data context at load time. The aggregator is kept so Unloaded
		/// can remove the same handler.
		/// </summary>
		void GalleryView_Loaded(object sender, RoutedEventArgs e)
		{
			if (ViewModel != null)
			{
				_eventAggregator = ViewModel.EventAggregator;
				_eventAggregator.GetEvent<DisplayImageEvent>().Subscribe(OnZoom);
			}
		}

		/// <summary>
		/// Pauses the video of the item selected in the thumbnail list, if its container holds a
		/// MediaPlayer. This also runs when this gallery publishes the event itself through
		/// SendDisplayEvent.
		/// </summary>
		void OnZoom(DisplayImageEventArgs args)
		{
			var player = lbPhotos.ItemContainerGenerator.ContainerFromIndex(lbMini.SelectedIndex).GetChildOfType<MediaPlayer>();
			if (player != null)
			{
				Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(player.Pause));
			}
		}

		static GalleryView()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(GalleryView), new FrameworkPropertyMetadata(typeof(GalleryView)));
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			gdPhoto = Template.FindName("gdPhoto", this) as Grid;
			lbPhotos = Template.FindName("lbPhotos", this) as ItemsControl;
			lbMini = Template.FindName("lbMini", this) as ListBox;
			_zoomButton = Template.FindName("zoomButton", this) as UIElement;
			if (_zoomButton != null)
				_zoomButton.ManipulationCompleted += ZoomButtonOnManipulationCompleted;
			var btnPrevious = Template.FindName("btnPrevious", this) as UIElement;
			if (btnPrevious != null)
				btnPrevious.TouchDown += btnPrevious_TouchDown;
			var btnNext = Template.FindName("btnNext", this) as UIElement;
			if (btnNext != null)
				btnNext.TouchDown += btnNext_TouchDown;
			if (lbMini != null)
			{
				lbMini.SelectionChanged += list_SelectionChanged;
				lbMini.MouseLeftButtonDown += LbMini_OnMouseLeftButtonDown;
				lbMini.ManipulationDelta += LbMini_OnManipulationDelta;
				lbMini.ManipulationCompleted += LbMini_OnManipulationCompleted;

				// Deferred to ContextIdle because the LoopPanel and the thumbnail ScrollViewer sit
				// inside generated templates and are only found after layout. Offset 0.5 centres
				// item 0. ViewModel.SelectedItemIndex is set to 0 before SelectItemIndex(0), so
				// the thumbnail selection that follows matches it and list_SelectionChanged does
				// not play or scroll again. The first video is started here explicitly, at
				// ApplicationIdle.
				this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(
					() =>
						 {
							 _loopPanel = lbPhotos.GetChildOfType<LoopPanel>();
							_loopPanel.Offset = 0.5;
							_loopPanel.ManipulationDelta += GdPhoto_OnManipulationDelta;
							_loopPanel.ManipulationCompleted += GdPhoto_OnManipulationCompleted;
							_loopPanel.ManipulationInertiaStarting += LbPhotos_OnManipulationInertiaStarting;
							 _scrollViewer = lbMini.GetChildOfType<ScrollViewer>();
							if (ViewModel.Photos.Count > 0)
							{
								ViewModel.SelectedItemIndex = 0;
								if (lbPhotos != null)
								{
									DependencyObject item = null;
									if (lbMini.SelectedIndex < 0)
									{
										item = lbPhotos.ItemContainerGenerator.ContainerFromIndex(0);
									}
									else
									{
										item = lbPhotos.ItemContainerGenerator.ContainerFromIndex(lbMini.SelectedIndex);
									}
									if (item != null)
									{
										
										MediaPlayer media = item.GetChildOfType<MediaPlayer>();
										if (media != null)
										{
											Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
											{
												media.Play();
											}));
										}
									}
								}
								SelectItemIndex(0);
							}
						}));
			}
		}

		#endregion Constructors

		#region Event Handling

		/// <summary>
		/// A tap on the zoom button publishes the display event for the selected photo.
		/// </summary>
		private void ZoomButtonOnManipulationCompleted(object sender, ManipulationCompletedEventArgs manipulationCompletedEventArgs)
		{
			if (manipulationCompletedEventArgs.TotalManipulation.IsTap())
			{
				ViewModel.SendDisplayEvent();
			}
		}

		/// <summary>
		/// Refresh raises PropertyChanged with an empty name, which WPF treats as every property
		/// changed, so all bindings reread the new view model.
		/// </summary>
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			if (ViewModel == null)
				return;

			ViewModel.Refresh();

			// Init the unlimited scrolling
			_itemCount = ViewModel.Photos.Count;
		}

		private void ProductSheet_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{

			}
		}

		#endregion Event Handling

		private void SwithOffOthers(int index)
		{
		}

		public void SwitchOffVideos()
		{
		}

		/// <summary>
		/// Runs for user taps and also when ScrollToOffset sets SelectedIndex. If the new index
		/// differs from the view model's, it pauses the old video, plays the new one and scrolls
		/// the strip. The nested ScrollToOffset assigns the same SelectedIndex again, which raises
		/// no further event. The view model index is written last in every case, so -1 is stored
		/// too.
		/// </summary>
		private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (lbMini.SelectedIndex >= 0 && lbMini.SelectedIndex != ViewModel.SelectedItemIndex)
			{
				var player = lbPhotos.ItemContainerGenerator.ContainerFromIndex(ViewModel.SelectedItemIndex).GetChildOfType<MediaPlayer>();
				var playerNext = lbPhotos.ItemContainerGenerator.ContainerFromIndex(lbMini.SelectedIndex).GetChildOfType<MediaPlayer>();
				if (player != null)
				{
					Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(player.Pause));
				}
				if (playerNext != null)
				{
						Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(playerNext.Play));
				}
				SelectItemIndex(lbMini.SelectedIndex);
			}
			ViewModel.SelectedItemIndex = lbMini.SelectedIndex;
		}


		#region Vertical Scrolling

		/// <summary>
		/// Handle manipulation in object coordinates.
		/// </summary>
		public void HandleVerticalManipulationDelta(double deltaY)
		{
			if (_itemCount <= 1)
				return;

			// Subtracting makes the strip follow the finger. A 61-unit drag shifts the offset by
			// 0.1 item.
			_loopPanel.Offset -= deltaY / (610);
		}

		/// <summary>
		/// Handle end of manipulation in object coordinates.
		/// </summary>
		public void HandleVerticalManipulationCompleted(double totalY)
		{
			if(_itemCount <= 1)
				return;

			// Snaps to the next centre in the drag direction. Offset 2.3 with totalY 40 gives temp
			// 2.8 and a target of 1.5; with totalY -40 the target is 2.5.
			if (Math.Abs(totalY) > TAP_TOLERANCE) // The user has scrolled, we manually snap
			{
				var temp = Math.Round(_loopPanel.Offset + 0.5, 1);
				var targetOffset = totalY >= 0
											 ? Math.Floor(temp) - 0.5
											 : Math.Ceiling(temp) - 0.5;
				ScrollToOffset(targetOffset);
			}
			else // The user has not scrolled, we restore the centered view
			{
				// Returns to the nearest centre: offset 2.3 gives Round(1.8) + 0.5 = 2.5.
				var targetOffset = Math.Round(_loopPanel.Offset - 0.5) + 0.5;
				ScrollToOffset(targetOffset);
			}
		}

		#endregion Vertical Scrolling

		#region Mini Vertical Scrolling

		/// <summary>
		/// Handle manipulation in object coordinates.
		/// </summary>
		public void MiniHandleVerticalManipulationDelta(double deltaY)
		{
			if (_itemCount <= 1)
				return;
		}

		/// <summary>
		/// Handle mouse or touch tap
		/// </summary>
		/// <param name="screenPosition">Position of mouse or touch</param>
		/// <param name="manipulationContainer">The referencial to calculate the screen position</param>
		public void HandleMiniTap(Point screenPosition, IInputElement manipulationContainer)
		{
			var y = screenPosition.Y;
			foreach (var item in lbMini.Items)
			{
				var container = lbMini.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
				var itemArea = container.TransformToVisual(manipulationContainer as Visual).TransformBounds(new Rect(0, 0, container.ActualWidth, container.ActualHeight));
				if (y >= itemArea.Top && y <= itemArea.Bottom)
				{
					lbMini.SelectedItem = item;
				}
			}
		}

		#endregion Mini Vertical Scrolling

		/// <summary>
		/// Raises the offset by one item: 2.5 becomes Floor(3.5) + 0.5 = 3.5, and an off-centre 2.3
		/// also becomes 3.5.
		/// </summary>
		private void btnPrevious_TouchDown(object sender, TouchEventArgs e)
		{
			var targetOffset = Math.Floor(_loopPanel.Offset + 1) + 0.5;
			ScrollToOffset(targetOffset);
		}

		/// <summary>
		/// Lowers the offset by one item: 2.5 becomes Ceiling(1.5) - 0.5 = 1.5, and 2.3 also
		/// becomes Ceiling(1.3) - 0.5 = 1.5.
		/// </summary>
		private void btnNext_TouchDown(object sender, TouchEventArgs e)
		{
			var targetOffset = Math.Ceiling(_loopPanel.Offset - 1) - 0.5;
			ScrollToOffset(targetOffset);
		}

		/// <summary>
		/// FillBehavior.Stop drops the animated value once the half-second ease ends. The local
		/// Offset is therefore set to the target at once: the animation overrides it while running,
		/// and afterwards the strip stays put instead of jumping back. Setting the thumbnail
		/// selection here can re-enter through list_SelectionChanged.
		/// </summary>
		private void ScrollToOffset(double targetedOffset)
		{
			var animation = new DoubleAnimation
			{
				From = _loopPanel.Offset,
				To = targetedOffset,
				Duration = new Duration(TimeSpan.FromSeconds(0.5)),
				EasingFunction = new ElasticEase { EasingMode = EasingMode.EaseOut, Oscillations = 1, Springiness = 6 },
				FillBehavior = FillBehavior.Stop
			};
			_loopPanel.BeginAnimation(LoopPanel.OffsetProperty, animation);
			_loopPanel.Offset = targetedOffset;
			lbMini.SelectedIndex = GetSelectedIndex(targetedOffset);
			SwithOffOthers(ViewModel.SelectedItemIndex);
			MiniScrollToItem(lbMini.SelectedItem);
		}

		public bool ScreenPointInPhoto(Point screenPoint)
		{
			return gdPhoto.ScreenPointInControl(screenPoint);
		}

		public bool ScreenPointInMini(Point screenPoint)
		{
			return true;
		}

		/// <summary>
		/// C# % keeps the dividend's sign, so negative results get _itemCount added. With 5 items,
		/// 7.5 gives 7 % 5 = 2, and -1.5 gives -2 % 5 + 5 = 3. An exact multiple such as -5 gives 0
		/// + 5 = 5, which the range check turns into 0.
		/// </summary>
		private int GetSelectedIndex(double offset)
		{
			var index = (int)Math.Round(offset - 0.5);
			index = index >= 0? index % _itemCount : index % _itemCount + _itemCount;
			if (index < 0 || index >= _itemCount)
			{
				index = 0;
			}
			return index;
		}

		/// <summary>
		/// Keeps the target within the current lap rather than going back to the first. With 5
		/// items at offset 12.5 the lap is Floor(2.5) = 2, so index 1 becomes 1.5 + 10 = 11.5. At
		/// offset -3 the lap is Ceiling(-0.6) - 1 = -1, giving 1.5 - 5 = -3.5.
		/// </summary>
		private void SelectItemIndex(int id)
		{
			var offsetID = (double)id + 0.5;
			var loop = 0;
			if (_loopPanel.Offset > 0)
				loop = (int)Math.Floor(_loopPanel.Offset / _itemCount);
			else
				loop = (int)Math.Ceiling(_loopPanel.Offset / _itemCount) - 1;
			offsetID += loop * _itemCount;
			ScrollToOffset(offsetID);
		}

		/// <summary>
		/// Scrolls the thumbnails only when the item lies outside the viewport. An item below it
		/// gets its bottom placed 50 units above the viewport's bottom edge: viewport 400 at offset
		/// 0 with bottom 420 gives 70. An item above it is aligned to the top.
		/// </summary>
		private void MiniScrollToItem(object item)
		{
			if (_scrollViewer == null)
				return;

			var itemBounds = item.ListBoxItemBoundsFromObject(lbMini);
			if (!itemBounds.HasValue)
				return;

			double newScrollOffset = 0;
			if (itemBounds.Value.Bottom >= _scrollViewer.VerticalOffset + _scrollViewer.ViewportHeight)
			{
				newScrollOffset = Math.Max(0, itemBounds.Value.Bottom - _scrollViewer.ViewportHeight + 50);
			}
			else if (itemBounds.Value.Top <= _scrollViewer.VerticalOffset)
			{
				newScrollOffset = Math.Max(0, itemBounds.Value.Top);
			}
			else
			{
				return;
			}

			_scrollViewer.ScrollToVerticalOffset(newScrollOffset);
		}

		/// <summary>
		/// Finds the current item with the same wrap as GetSelectedIndex and stops if that index is
		/// beyond the photo items.
		/// </summary>
		public void HandleTouchEvent(object sender, TouchEventArgs e)
		{
			if (_itemCount > 0)
			{
				var currentItem = (int)Math.Round(_loopPanel.Offset - 0.5);
				currentItem = (currentItem >= 0) ? currentItem % _itemCount : currentItem % _itemCount + _itemCount;

				if (currentItem >= lbPhotos.Items.Count)
				{
					return;
				}
				else
				{
					var selected = ViewModel.Photos[currentItem];
				}
			}
		}

		/// <summary>
		/// Copies the delegate to a local so an unsubscribe between the null check and the call
		/// cannot leave a null handler.
		/// </summary>
		protected virtual void OnOnHorizontalScroll(ManipulationDeltaEventArgs e)
		{
			var handler = OnHorizontalScroll;
			if (handler != null) handler(this, e);
		}

		#region Manipulation Handling

		/// <summary>
		/// Deltas where vertical movement is at least the horizontal one move the strip and are
		/// marked handled; the others pass on. Any delta with more than one touch point publishes
		/// the display event, as the zoom button does.
		/// </summary>
		private void GdPhoto_OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
		{
			if (Math.Abs(e.DeltaManipulation.Translation.Y) >= Math.Abs(e.DeltaManipulation.Translation.X))
			{
				// Vertical manipulation only
				if (Math.Abs(e.DeltaManipulation.Translation.Y) > 0)
				{
					HandleVerticalManipulationDelta(e.DeltaManipulation.Translation.Y);
					_captureTouch = true;
					e.Handled = true;
				}
			}

			if (e.Manipulators.Count() > 1)
			{
				ViewModel.SendDisplayEvent();
			}
		}

		/// <summary>
		/// Snaps to an item centre from the total vertical translation, then clears the drag flag.
		/// </summary>
		private void GdPhoto_OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
		{
			HandleVerticalManipulationCompleted(e.TotalManipulation.Translation.Y);
			_captureTouch = false;
		}

		/// <summary>
		/// Marks inertia handled only once a vertical drag has been taken over here.
		/// </summary>
		private void LbPhotos_OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
		{
			if (_captureTouch)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Scrolls the thumbnails directly; subtracting the translation makes the content follow
		/// the finger.
		/// </summary>
		private void LbMini_OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
		{
			if (Math.Abs(e.DeltaManipulation.Translation.Y) >= Math.Abs(e.DeltaManipulation.Translation.X))
			{
				// Vertical manipulation only
				if (Math.Abs(e.DeltaManipulation.Translation.Y) > 0)
				{
					_scrollViewer.ScrollToVerticalOffset(_scrollViewer.VerticalOffset - e.DeltaManipulation.Translation.Y);
					_captureTouch = true;
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Only taps select a thumbnail, since drags have already scrolled the list.
		/// </summary>
		private void LbMini_OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
		{
			if (e.TotalManipulation.IsTap())
			{
				HandleMiniTap(e.ManipulationOrigin, e.ManipulationContainer);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Mouse clicks take the touch-tap path, with the position measured in lbMini's
		/// coordinates.
		/// </summary>
		private void LbMini_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.HandleMiniTap(e.GetPosition(sender as IInputElement), sender as IInputElement);
		}

		#endregion Manipulation Handling
	}
}
