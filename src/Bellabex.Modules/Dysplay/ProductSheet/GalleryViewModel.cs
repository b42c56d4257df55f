/*
 * Holds the gallery's media list and selection state, and publishes DisplayImageEvent for the
 * selected media through the Prism aggregator. SelectedItemIndex drives which thumbnail arrows are
 * enabled. CurrentPhotoNumber is a separate wrapping cursor from which PreviousPhoto and NextPhoto
 * derive their URIs. Both rest on the photo count set in the constructor. Name is reloaded from
 * localized resources on each locale change.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Norbezo.Localization;
using Norbezo.ViewModels;
using Prism.Commands;
using Prism.Events;
using Bellabex.Modules.Dysplay.Events;
using Bellabex.Modules.Dysplay.VideoPlayer;

namespace Bellabex.Modules.Dysplay.ProductSheet
{
	public class GalleryViewModel : BaseViewModel, IDysplayModule
	{
		private ObservableCollection<MediaModel> _photos;
		/// <summary>
		/// Public field read by GalleryView when it loads and by SendDisplayEvent. While it is
		/// null, nothing is published and the view does not subscribe.
		/// </summary>
		public IEventAggregator EventAggregator;
		private DymediaElementViewModel _dymediaElementViewModel;
		private bool _isArrowThumbnailVisible;
		private bool _isArrowTopThumbnailEnabled;
		private bool _isArrowBottomThumbnailEnabled;
		/// <summary>
		/// Starts at -1, so the first assignment of 0 counts as a change and sets the arrow flags.
		/// </summary>
		private int _selectedItemIndex = -1;
		private bool _isArrowVisible;
		private int _currentPhoto;
		private int _photoCount;
		private bool _zoomVisibility;
		private string _name;
		private StreamGeometry _icon;
		public ICommand ZoomCommand { get; set; }

		#region Arrow visibility properties

		/// <summary>
		/// The getter is computed from the Photos count (more than one). The setter only raises the
		/// change notification so bindings reread it.
		/// </summary>
		public bool IsArrowVisible
		{
			get { return _photos.Count > 1; }
			set
			{
				_isArrowVisible = value;
				OnPropertyChanged("IsArrowVisible");
			}
		}

		/// <summary>
		/// Thumbnail arrows show with more than four photos; as above, the setter only notifies.
		/// </summary>
		public bool IsArrowThumbnailVisible
		{
			get
			{
				return _photos.Count > 4;
			}
			set
			{
				_isArrowThumbnailVisible = value;
				OnPropertyChanged("IsArrowThumbnailVisible");
			}
		}

		public bool IsArrowTopThumbnailEnabled
		{
			get { return _isArrowTopThumbnailEnabled; }
			set
			{
				_isArrowTopThumbnailEnabled = value;
				OnPropertyChanged("IsArrowTopThumbnailEnabled");
			}
		}

		public bool IsArrowBottomThumbnailEnabled
		{
			get { return _isArrowBottomThumbnailEnabled; }
			set
			{
				_isArrowBottomThumbnailEnabled = value;
				OnPropertyChanged("IsArrowBottomThumbnailEnabled");
			}
		}

		/// <summary>
		/// Equal values are ignored. Index 0 enables only the top arrow, and the last index
		/// (_photoCount - 1) only the bottom one. Any other value, -1 included, disables both. With
		/// a single photo, index 0 takes the first branch.
		/// </summary>
		public int SelectedItemIndex
		{
			get { return _selectedItemIndex; }
			set
			{
				if (_selectedItemIndex != value)
				{
					_selectedItemIndex = value;

					if (value == 0)
					{
						IsArrowTopThumbnailEnabled = true;
						IsArrowBottomThumbnailEnabled = false;
					}
					else if (value == this._photoCount - 1)
					{
						IsArrowTopThumbnailEnabled = false;
						IsArrowBottomThumbnailEnabled = true;
					}
					else
					{
						IsArrowTopThumbnailEnabled = false;
						IsArrowBottomThumbnailEnabled = false;
					}
				}
			}
		}

		#endregion Arrow visibility properties

		public ObservableCollection<MediaModel> Photos
		{
			get { return _photos; }
			set
			{
				_photos = value;
				OnPropertyChanged("Photos");
			}
		}

		public StreamGeometry Icon
		{
			get { return _icon; }
			set
			{
				_icon = value;
				OnPropertyChanged("Icon");
			}
		}

		/// <summary>
		/// Wraps out-of-range values: with 4 photos, 4 becomes 0 and -1 becomes 3. PreviousPhoto
		/// and NextPhoto are notified too, since both derive from this cursor.
		/// </summary>
		public int CurrentPhotoNumber
		{
			get { return _currentPhoto; }
			set
			{
				if (value >= this._photoCount)
				{
					this._currentPhoto = 0;
				}
				else if (value < 0)
				{
					this._currentPhoto = this._photoCount - 1;
				}
				else
				{
					this._currentPhoto = value;
				}
				OnPropertyChanged("PreviousPhoto");
				OnPropertyChanged("NextPhoto");
				OnPropertyChanged("CurrentPhotoNumber");
			}
		}

		/// <summary>
		/// A null list leaves Photos empty and the count at 0. The count is read only here, so
		/// replacing Photos later does not change it.
		/// </summary>
		public GalleryViewModel(List<MediaModel> medias)
		{
			if (medias != null)
			{
				Photos = new ObservableCollection<MediaModel>(medias);
				this._photoCount = medias.Count;
			}
			else
			{
				Photos = new ObservableCollection<MediaModel>();
			}
			this._currentPhoto = 0;
			Name = Dysplay.Modules_Gallery;
			Icon = Application.Current.FindResource(new ComponentResourceKey(typeof(GalleryView), "GalleryMenuIcon")) as StreamGeometry;
			ResourceManagerService.LocaleChanged +=OnLocaleChanged;
			ZoomCommand = new DelegateCommand(OnZoom);
			IsArrowTopThumbnailEnabled = true;
			IsArrowBottomThumbnailEnabled = false;
		}

		private void OnZoom()
		{
			this.SendDisplayEvent();
		}

		public void SetEventAggregator(IEventAggregator eventAggregator)
		{
			EventAggregator = eventAggregator;
		}

		protected virtual void OnLocaleChanged(object sender, LocaleChangedEventArgs e)
		{
			Name = Dysplay.Modules_Gallery;
		}

		/// <summary>
		/// Raises PropertyChanged with an empty name, which WPF bindings treat as every property
		/// changed.
		/// </summary>
		public void Refresh()
		{
			OnPropertyChanged("");
		}

		/// <summary>
		/// At cursor 0 it wraps to the last photo. With no photos, GetPhoto(-1) returns null.
		/// </summary>
		public Uri PreviousPhoto
		{
			get
			{
				if (this._currentPhoto < 1)
				{
					return this.GetPhoto(this._photoCount - 1);

				}
				return this.GetPhoto(this._currentPhoto - 1);
			}
		}

		/// <summary>
		/// Wraps from the last photo to the first: with 3 photos, cursor 2 gives photo 0.
		/// </summary>
		public Uri NextPhoto
		{
			get
			{
				if (this._currentPhoto >= this._photoCount - 1)
				{
					return this.GetPhoto(0);
				}

				return this.GetPhoto(this._currentPhoto + 1);
			}
		}

		/// <summary>
		/// Indices outside the constructor-time count give null. The single-argument Uri
		/// constructor rejects relative strings, so MediaPath must be absolute.
		/// </summary>
		private Uri GetPhoto(int index)
		{
			if (index < 0 || index >= this._photoCount)
			{
				return null;
			}

			return new Uri(this._photos[index].MediaPath);
		}

		public DymediaElementViewModel ElementViewModel
		{
			get { return this._dymediaElementViewModel; }
			set
			{
				this._dymediaElementViewModel = value;
				this.OnPropertyChanged("ElementViewModel");
			}
		}

		/// <summary>
		/// Both step through CurrentPhotoNumber, so its wrap applies.
		/// </summary>
		public void SelectNextPhoto()
		{
			this.CurrentPhotoNumber++;
		}

		public void SelectPreviousPhoto()
		{
			this.CurrentPhotoNumber--;
		}

		public string Name
		{
			get { return this._name; }
			set
			{
				this._name = value;
				this.OnPropertyChanged("Name");
			}
		}

		/// <summary>
		/// Media is read from Photos at SelectedItemIndex; while nothing is selected (-1) nothing
		/// is published.
		/// </summary>
		public void SendDisplayEvent()
		{
			if (this.EventAggregator != null && this.SelectedItemIndex >= 0)
			{
				this.EventAggregator.GetEvent<DisplayImageEvent>().Publish(new DisplayImageEventArgs()
				{
					Sender = this,
					Media = this.Photos[this.SelectedItemIndex]
				});
			}
		}
	}
}
