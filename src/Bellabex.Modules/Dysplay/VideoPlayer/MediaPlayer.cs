using System;
using System.Windows;
using System.Windows.Controls;

namespace Bellabex.Modules.Dysplay.VideoPlayer
{
	/// <summary>
	/// Plays a video in the gallery. The template holds a MediaElement named "Media" with a
	/// manual LoadedBehavior; Play and Pause drive it.
	/// </summary>
	[TemplatePart(Name = "Media", Type = typeof(MediaElement))]
	public class MediaPlayer : Control
	{
		public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(MediaPlayer), new PropertyMetadata(null));

		private MediaElement _media;

		static MediaPlayer()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaPlayer), new FrameworkPropertyMetadata(typeof(MediaPlayer)));
		}

		public Uri Source
		{
			get { return (Uri)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_media = Template.FindName("Media", this) as MediaElement;
		}

		public void Play()
		{
			if (_media != null && _media.Source != null)
				_media.Play();
		}

		public void Pause()
		{
			if (_media != null && _media.Source != null)
				_media.Pause();
		}
	}
}
