/*
 * Holds one launcher category: its model, a list button showing its name, and the view models of
 * its applications. Initialize runs its setup once: it selects the first application, initializes
 * every application, copies the model name to the button and subscribes to the model's changes.
 * Dispose undoes that setup and clears the flag, so Initialize can run again. CanSave checks the
 * localized names for every available language, Save writes each application's info together with
 * this category's model, and GetLocalizedName fills those names from XML.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Norbezo.Localization;
using Norbezo.Models;
using Norbezo.ViewModels;
using Launcher.Core.DataManagers;
using Launcher.Models;
using Resources = Launcher.Core.Resources.LocalizableStrings;

namespace Launcher.ViewModels
{
    public class CategoryViewModel : BaseViewModel
    {
        #region Events
        /// <summary>
        /// Raised only through OnApplicationNavigation, with this category as sender and the
        /// requested direction as the argument.
        /// </summary>
        public event EventHandler<EDirection> ApplicationNavigationRequested;

        #endregion

        #region Properies

        public ObservableCollection<ApplicationViewModel> Applications { get; set; }

        /// <summary>
        /// Setting Model raises no PropertyChanged, so bindings only see a new model when they read
        /// it again.
        /// </summary>
        public CategoryModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
            }
        }

        public ESelectionState SelectionState
        {
            get
            {
                return _selectionState;
            }
            set
            {
                _selectionState = value;
                OnPropertyChanged("SelectionState");
            }
        }

        public EVisualState VisualState
        {
            get
            {
                return _visualState;
            }
            set
            {
                _visualState = value;
                OnPropertyChanged("VisualState");
            }
        }

        public ApplicationViewModel CurrentApplication
        {
            get
            {
                return _currentApplication;
            }

            set
            {
                _currentApplication = value;
                OnPropertyChanged("CurrentApplication");
            }
        }

        public UiElements.Buttons.ListButtonViewModel ButtonViewModel
        {
            get
            {
                return _buttonViewModel;
            }
            set
            {
                _buttonViewModel = value;
                OnPropertyChanged("ButtonViewModel");
            }
        }
        #endregion

        #region Fields
        private CategoryModel _model;

        /// <summary>
        /// Starts at Normal, and Initialize sets it back to Normal on every call, even once
        /// initialization has already run.
        /// </summary>
        private ESelectionState _selectionState = ESelectionState.Normal;
        private EVisualState _visualState;
        private ApplicationViewModel _currentApplication;
        private UiElements.Buttons.ListButtonViewModel _buttonViewModel;
        /// <summary>
        /// Guards the one-time part of Initialize, so applications are not initialized twice and
        /// the model handler is not attached twice; Dispose resets it.
        /// </summary>
        private bool _isInitialized;
        #endregion
       
        #region Constructor
        public CategoryViewModel()
            : base()
        {
            Applications = new ObservableCollection<ApplicationViewModel>();
            ButtonViewModel = new UiElements.Buttons.ListButtonViewModel();
            Model = new CategoryModel();
        }
        #endregion

        #region Methods
        /// <summary>
        /// The category's own state is set first, then each application receives the same state;
        /// Parallel.For makes one call per index, in no fixed order.
        /// </summary>
        public void SwitchToVisualState(EVisualState visualState)
        {
            VisualState = visualState;
            Parallel.For(0, Applications.Count, index =>
            {
                Applications[index].SwitchToVisualState(visualState);
            });
        }

        /// <summary>
        /// Every language in GlobalSettings.Instance.AvailableLanguages needs a non-empty name. For
        /// example, with English and German available and German missing or "", this returns false
        /// with CatSave_Error. An empty language list returns true.
        /// </summary>
        public bool CanSave(out string errorMsg)
        {
            foreach (ELanguage language in GlobalSettings.Instance.AvailableLanguages)
            {
                if (!Model.LocalizedName.ContainsKey(language) || string.IsNullOrEmpty(Model.LocalizedName[language]))
                {
                    errorMsg = Resources.CatSave_Error;
                    return false;
                }
            }
            errorMsg = "";
            return true;
        }

        public void Save()
        {
            // Each application is written with this category's model as the second argument; the
            // writes run in parallel, in no fixed order.
            Parallel.For(0, Applications.Count, index =>
            {
                DataWrapper.WriteApplicationInfo(Applications[index].Model, Model);
            });
        }

        public void Initialize()
        {
            SelectionState = ESelectionState.Normal;
            if (!_isInitialized)
            {
                if (Applications != null && Applications.Count > 0)
                {
                    // With no applications, CurrentApplication keeps its previous value, which is
                    // null after construction or Dispose.
                    CurrentApplication = Applications[0];
                    Parallel.For(0, Applications.Count, index =>
                    {
                        Applications[index].Initialize();
                    });
                }
                // The name is copied before the handler is attached, so the button starts in sync;
                // later changes arrive through OnModelPropertyChanged.
                ButtonViewModel.Name = Model.Name;
                Model.Initialize();
                Model.PropertyChanged += OnModelPropertyChanged;
                _isInitialized = true;
            }
        }

        public void Dispose()
        {
            // The handler is detached before the model is disposed and set to null, since
            // OnModelPropertyChanged reads Model.
            Model.PropertyChanged -= OnModelPropertyChanged;
            Model.Dispose();
            CurrentApplication = null;

            // Clear is queued on the application's dispatcher, so it runs later on that thread,
            // and callers may still see the items right after Dispose returns.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                Applications.Clear();
            });
            Model = null;
            // Initialize reads Model.Name, so a new Model must be assigned before Initialize is
            // called again after Dispose.
            _isInitialized = false;
        }

        /// <summary>
        /// Runs for any model property change, but touches the button only when the names differ.
        /// </summary>
        void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Model.Name != ButtonViewModel.Name)
            {
                ButtonViewModel.Name = Model.Name;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Reads the French, English, German and Italian child elements; Add throws if the same
        /// language is already present, so call this once per model.
        /// </summary>
        public void GetLocalizedName(XElement currentXElement)
        {
            // Child element names are the enum names, for example <English>, and only the first
            // matching child is read. A missing element leaves that language out, and CanSave then
            // rejects it if the language is available.
            if (currentXElement.Elements(ELanguage.English.ToString()).FirstOrDefault() != null)
                Model.LocalizedName.Add(ELanguage.English, currentXElement.Elements(ELanguage.English.ToString()).FirstOrDefault().Value);


            if (currentXElement.Elements(ELanguage.German.ToString()).FirstOrDefault() != null)
                Model.LocalizedName.Add(ELanguage.German, currentXElement.Elements(ELanguage.German.ToString()).FirstOrDefault().Value);


            if (currentXElement.Elements(ELanguage.French.ToString()).FirstOrDefault() != null)
                Model.LocalizedName.Add(ELanguage.French, currentXElement.Elements(ELanguage.French.ToString()).FirstOrDefault().Value);


            if (currentXElement.Elements(ELanguage.Italian.ToString()).FirstOrDefault() != null)
                Model.LocalizedName.Add(ELanguage.Italian, currentXElement.Elements(ELanguage.Italian.ToString()).FirstOrDefault().Value);
        }

        /// <summary>
        /// The event is raised only when there is at least one subscriber.
        /// </summary>
        public void OnApplicationNavigation(EDirection eDirection)
        {
            if (ApplicationNavigationRequested != null)
                ApplicationNavigationRequested(this, eDirection);
        }

        #endregion
    }
}
