/*
 * Bindable category node holding localized Names, an icon string, a sort Order, a Delete flag and
 * its Products. Parent and Depth form a tree that CategoryModelExtensions walks upward, treating
 * depth 1 as the root. Every setter goes through Prism's SetProperty, which raises PropertyChanged
 * only when the new value differs from the stored one.
 */
using System.Collections.Generic;
using Selrolio.Data.Configuration.Contracts;
using Selrolio.Data.Configuration.Domain;
using Prism.Mvvm;

namespace Selrolio.Data.Configuration.Models
{
    public class CategoryModel : BindableBase, ICategory
    {
        private int _id;
        private ICollection<LocalizedTextModel> _names;
        private CategoryModel _parent;
        private int _depth;
        private string _icon;
        private int _order;
        private bool _delete;
        private ICollection<ProductModel> _products;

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

        /// <summary>
        /// Must be set whenever Depth is above the depth a caller walks up to, because the
        /// extension methods follow Parent without a null check.
        /// </summary>
        public CategoryModel Parent
        {
            get => _parent;
            set => SetProperty(ref _parent, value);
        }

        public int Depth
        {
            get => _depth;
            set => SetProperty(ref _depth, value);
        }

        public string Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }

        public int Order
        {
            get => _order;
            set => SetProperty(ref _order, value);
        }

        public bool Delete
        {
            get => _delete;
            set => SetProperty(ref _delete, value);
        }

        public ICollection<ProductModel> Products
        {
            get => _products;
            set => SetProperty(ref _products, value);
        }
    }
}
