/*
 * Turns touches on a full-screen ad into AdsEvent messages on the event aggregator. Each message
 * carries Position, so only the user zone whose filter matches that Position reacts. Close
 * publishes Closed. MediaTouched publishes Clicked for a non-blank URL and otherwise behaves as
 * Close. UserZoneViewModel imports this part and copies its own Position into it in Load.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using Awesomium.Core;
using Selrolio.Data.Navigation.Contracts;
using Selrolio.Data.Navigation.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace Selrolio.Core.ViewModels.UiElements
{
    /// <summary>
    /// Exported under the contract name "FullscreenAd", which is the name UserZoneViewModel
    /// imports. NonShared gives each importer its own instance and its own Position.
    /// </summary>
    [Export("FullscreenAd", typeof(IPositioned))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FullscreenAdViewModel : BindableBase, IPositioned
    {
        public IEventAggregator EventAggregator { get; set; }
        /// <summary>
        /// Position is 0 until the owner sets it, and every published event carries this value.
        /// </summary>
        public int Position { get; set; }

        public ICommand Close { get; set; }
        public ICommand MediaTouched { get; set; }

        [ImportingConstructor]
        public FullscreenAdViewModel(IEventAggregator eventAggregator)
        {
            this.EventAggregator = eventAggregator;

            this.Close = new DelegateCommand(this.OnClose);
            this.MediaTouched = new DelegateCommand<string>(this.OnMediaTouched);
        }

        private void OnMediaTouched(string destinationUrl)
        {
            // Touching media that has no destination acts as closing the ad. Otherwise Clicked is
            // published, and the receiving zone opens its own CurrentAd.Url, not this argument.
            if (string.IsNullOrWhiteSpace(destinationUrl))
            {
                this.OnClose();
                return;
            }
            this.EventAggregator.GetEvent<AdsEvent>()
                .Publish(new AdsEventArgs()
                {
                    Action = Action.Clicked,
                    Position = this.Position
                });
        }

        /// <summary>
        /// Publishes Closed; the receiving zone only clears its CurrentAd.
        /// </summary>
        private void OnClose()
        {
            this.EventAggregator.GetEvent<AdsEvent>()
                .Publish(new AdsEventArgs()
                {
                    Action = Action.Closed,
                    Position = this.Position
                });
        }
    }
}
