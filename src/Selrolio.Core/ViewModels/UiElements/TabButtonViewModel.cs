/*
 * Bindable data for one tab button: its label, icon geometry and the parameterless System.Action
 * that the owner's tab command runs; each setter notifies only when the value changes.
 */
using System;
using System.Windows.Media;
using Prism.Mvvm;

namespace Selrolio.Core.ViewModels.UiElements
{
    public class TabButtonViewModel : BindableBase
    {
        private string _tabName;
        private Action _action;
        private StreamGeometry _icon;

        public string TabName
        {
            get { return this._tabName; }
            set { this.SetProperty(ref this._tabName, value); }
        }

        public Action ActionToExecute
        {
            get { return this._action; }
            set { this.SetProperty(ref this._action, value); }
        }

        public StreamGeometry Icon
        {
            get { return this._icon; }
            set { this.SetProperty(ref this._icon, value); }
        }
    }
}
