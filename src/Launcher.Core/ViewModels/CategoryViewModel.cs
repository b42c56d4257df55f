/*
 * Holds one category's applications for a list in which one application at a time is current and
 * only that one may be launched. Initialize picks the first application and initializes the model
 * and the applications once, and OnApplicationNavigation moves the current item round the list.
 * OnSelectionChanged, Disable and Enable share the _isDisabled flag and the applications'
 * LineTouchUpCommand: every command is cleared, then only the current application gets one, unless
 * the category is disabled. Dispose releases the model and queues the clearing of the list on the
 * UI dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Launcher.Core.Models;
using Norbezo.Models;
using Norbezo.ViewModels;
using Prism.Commands;

namespace Launcher.Core.ViewModels
{
    public class CategoryViewModel : BaseViewModel
    {
        #region Fields
        private CategoryModel _model;
        private ESelectionState _selectionState;
        private ApplicationViewModel _currentApplication;
        /// <summary>
        /// Set by Initialize and reset by Dispose; it guards the one-time part of Initialize.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// While this is true, OnSelectionChanged assigns no launch command.
        /// </summary>
        private bool _isDisabled;
        #endregion

        #region Navigation Behaviour
        public event EventHandler<EDirection> NavigationRequested;
        protected virtual void OnApplicationNavigationRequested(EDirection eDirection)
        {
            // Raises NavigationRequested with the direction; nothing happens when no handler is
            // attached.
            var handler = NavigationRequested;
            handler?.Invoke(this, eDirection);
        }
        #endregion

        #region Accessors
        /// <summary>
        /// List of applications contained by this category.
        /// </summary>
        public ObservableCollection<ApplicationViewModel> Applications { get; set; }
        /// <summary>
        /// Datasource for serialization, avoid using it.
        /// </summary>
        public CategoryModel Model
        {
            get { return _model; }
            // Unlike the other properties, setting Model raises no PropertyChanged.
            set { _model = value; }
        }
        /// <summary>
        /// Tells if the category has been selected.
        /// </summary>
        public ESelectionState SelectionState
        {
            get { return _selectionState; }
            set
            {
                _selectionState = value;
                OnPropertyChanged("SelectionState");
            }
        }
        /// <summary>
        /// Current application whithin the list.
        /// </summary>
        public ApplicationViewModel CurrentApplication
        {
            get { return _currentApplication; }
            set
            {
                _currentApplication = value;
                OnPropertyChanged("CurrentApplication");
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Command that is called when a selection changes occurs within the cell, sets the current application as selectable.
        /// </summary>
        public ICommand SelectionChangedCommand { get; set; }
        #endregion

        #region Constructor
        public CategoryViewModel()
        {
            Applications = new ObservableCollection<ApplicationViewModel>();
            Model = new CategoryModel();
            SelectionChangedCommand = new DelegateCommand((OnSelectionChanged));
        }
        #endregion

        #region Methodes

        public void Initialize()
        {
            // This is reset on every call, even when the rest of Initialize is skipped.
            SelectionState = ESelectionState.Disselected;

            if (!_isInitialized)
            {
                //Initialize the application list.
                if (Applications != null && Applications.Count > 0)
                {
                    // An empty list leaves CurrentApplication as it was.
                    CurrentApplication = Applications[0];

                    //Initializes 
                    Parallel.For(0, Applications.Count,
                        (index) =>
                        {
                            // Each application's Initialize may run on a pool thread, and the
                            // calls run in no set order.
                            Applications[index].Initialize();
                        });

                }

                Model.Initialize();
                _isInitialized = true;
            }
        }

        public void Dispose()
        {
            Model.Dispose();
            CurrentApplication = null;
            // The clearing is queued to the UI dispatcher and runs after Dispose returns, so the
            // list still holds its items right after the call.
            Application.Current.Dispatcher.InvokeAsync(() =>
                                           {
                                               Applications.Clear();
                                           });
            Model = null;
            // Lets a later Initialize run its one-time part again.
            _isInitialized = false;
        }

        public void GetLocalizedName(System.Xml.Linq.XElement currentXElement)
        {
            // Each FR, EN, DE or ES child element that is found adds one entry. Dictionary.Add
            // throws if that language is already present, so call this once per model.
            if (currentXElement.Elements("FR").FirstOrDefault() != null)
                Model.LocalizedName.Add(ELanguage.FR, currentXElement.Elements("FR").FirstOrDefault().Value);
            if (currentXElement.Elements("EN").FirstOrDefault() != null)
                Model.LocalizedName.Add(ELanguage.EN, currentXElement.Elements("EN").FirstOrDefault().Value);
            if (currentXElement.Elements("DE").FirstOrDefault() != null)
                Model.LocalizedName.Add(ELanguage.DE, currentXElement.Elements("DE").FirstOrDefault().Value);
            if (currentXElement.Elements("ES").FirstOrDefault() != null)
                Model.LocalizedName.Add(ELanguage.ES, currentXElement.Elements("ES").FirstOrDefault().Value);
        }

        /// <summary>
        /// Called by the command to handle navigation whithin applications.
        /// </summary>
        public void OnApplicationNavigation(EDirection eDirection)
        {
            //Finds where is the current application.
            int currentIndex = Applications.IndexOf(CurrentApplication);
            int newInedx;

            // The index wraps round the ends: with 3 applications, Left from index 0 gives -1 and
            // so 2, and Right from 2 gives 3 and so 0. If CurrentApplication is not in the list,
            // IndexOf gives -1 and either direction still lands on an end item. This assumes at
            // least one application.
            if (eDirection == EDirection.Left)
            {
                newInedx = currentIndex - 1;
                if (newInedx < 0)
                {
                    newInedx = Applications.Count - 1;
                }
            }
            else
            {
                newInedx = currentIndex + 1;
                if (newInedx > Applications.Count - 1)
                {
                    newInedx = 0;
                }
            }

            CurrentApplication = Applications[newInedx];
        }

        private async void OnSelectionChanged()
        {
            if (_isDisabled)
            {
                return;
            }
            
            //Désélection de l'app en cours
            foreach (ApplicationViewModel app in Applications)
            {
                // Every application loses its launch command first, so at most one is launchable
                // after the delay.
                app.LineTouchUpCommand = null;
            }

            // Pauses 100 ms before the current application gets its command; control returns to
            // the caller here.
            await Task.Delay(100);
            // Disable or Dispose may have run during the delay.
            if (_isDisabled || CurrentApplication == null)
            {
                return;
            }
            
            //Sélection de la prochaine app
            CurrentApplication.LineTouchUpCommand = new DelegateCommand(() => CurrentApplication.OnTouchUp());
        }

        public void Disable()
        {
            foreach (ApplicationViewModel appVM in Applications)
            {
                appVM.LineTouchUpCommand = null;
                // Commands are cleared as well as disabled, so no application can be launched
                // until Enable runs.
                appVM.IsEnabled = false;
            }

            _isDisabled = true;
        }

        public void Enable()
        {
            foreach (ApplicationViewModel appVM in Applications)
            {
                appVM.LineTouchUpCommand = null;
                appVM.IsEnabled = true;
            }

            // The lambda reads CurrentApplication when it runs, so it launches whichever
            // application is current at tap time. CurrentApplication must be set before this line.
            CurrentApplication.LineTouchUpCommand = new DelegateCommand(() => CurrentApplication.OnTouchUp());

            _isDisabled = false;
        }
        #endregion
    }
}
