/*
 * Bindable category with only an id, localized Names and an icon string; it shares the ICategory
 * contract with CategoryModel but has no parent, depth, order or products.
 */
using System.Collections.Generic;
using Selrolio.Data.Configuration.Contracts;
using Selrolio.Data.Configuration.Domain;
using Prism.Mvvm;

namespace Selrolio.Data.Configuration.Models
{
    public class MenuCategoryModel : BindableBase, ICategory
    {
        private int _id;
        private ICollection<LocalizedTextModel> _names;
        private string _icon;

        public int Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public ICollection<LocalizedTextModel> Names
        {
            get => _names;
            set => SetProperty(ref _names, value);
        }

        public string Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }
    }
}
