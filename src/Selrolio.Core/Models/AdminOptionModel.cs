/*
 * Bindable admin option that pairs a display name and a vector icon with an Action to run and a
 * sort Order; each setter uses Prism's SetProperty, so bound views refresh only when a value
 * really changes.
 */
using System;
using System.Windows.Media;
using Prism.Commands;
using Prism.Mvvm;

namespace Selrolio.Data.Configuration.Models
{
    public class AdminOptionModel : BindableBase
    {
        private string _name;
        private StreamGeometry _icon;
        private Action _action;
        private int _order;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public StreamGeometry Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }

        public Action Action
        {
            get => _action;
            set => SetProperty(ref _action, value);
        }

        public int Order
        {
            get => _order;
            set => SetProperty(ref _order, value);
        }
    }
}
