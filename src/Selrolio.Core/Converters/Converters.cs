/*
 * Static WPF value and multi-value converters, built with LambdaConverters and exposed as readonly
 * fields for XAML bindings. They turn view-model state such as flags, counts, option selections
 * and carts keyed by position into Visibility, bool, strings, prices and layout numbers. Two
 * private helpers do shared work: MoreThan compares a count against a string threshold, and
 * ComputeCartesianCoordinate places radial menu items. Converters that show localized text read
 * LocalizeDictionary.CurrentCulture on every call, so they follow a culture change when the
 * binding is re-evaluated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Selrolio.Common.Helpers;
using Selrolio.Core.ViewModels.UiElements;
using Selrolio.Data.Configuration.Contracts;
using Selrolio.Data.Configuration.Models;
using Selrolio.Data.Configuration.Services;
using LambdaConverters;
using Point = System.Windows.Point;
using WPFLocalizeExtension.Engine;

namespace Selrolio.Core.Converters
{
  public static class Converters
  {
    /// <summary>
    /// Parses the threshold on every call with Convert.ToInt32, so a null parameter counts as 0 and
    /// a non-numeric one throws FormatException. The comparison is strict: n=3 with p="2" is true,
    /// and n=2 with p="2" is false.
    /// </summary>
    public static bool MoreThan(int n, string p)
    {
      return n > Convert.ToInt32(p);
    }

    /// <summary>
    /// Takes the angle in degrees with 0 at the top, and turns clockwise on screen because WPF's y
    /// axis points down. For example, with center (100,100) and radius 50, angle 0 gives (100,50),
    /// angle 90 gives (150,100) and angle 180 gives (100,150).
    /// </summary>
    private static Point ComputeCartesianCoordinate(Point center, double angle, double radius)
    {
      double angleRad = (Math.PI / 180) * (angle - 90);
      double x = radius * Math.Cos(angleRad);
      double y = radius * Math.Sin(angleRad);
      return new Point(x + center.X, y + center.Y);
    }


    /// <summary>
    /// Collapses only when the first int is strictly greater than the second, so equal values stay
    /// visible: (3,2) collapses and (2,2) shows.
    /// </summary>
    public static readonly System.Windows.Data.IMultiValueConverter PositionToVisibility =
      global::LambdaConverters.MultiValueConverter.Create<int, System.Windows.Visibility>(converterArgs =>
      {
        var values = converterArgs.Values;
        if (values[0] > values[1])
          return System.Windows.Visibility.Collapsed;
        return System.Windows.Visibility.Visible;
      });

    /// <summary>
    /// Appends a space and an asterisk after a label when the field is mandatory, and adds nothing
    /// otherwise.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter MandatoryAlertConverter =
      global::LambdaConverters.ValueConverter.Create<bool, string>(mandatory => mandatory.Value ? " *" : string.Empty);

    public static readonly System.Windows.Data.IMultiValueConverter AreStringsEqual =
      global::LambdaConverters.MultiValueConverter.Create<string, bool>(converterArgs =>
        {
          var values = converterArgs.Values;
          return values[0] == values[1];
        });

    /// <summary>
    /// Any two MenuCategoryModel instances match whatever their Ids are. Every other pair of
    /// categories is compared by Id.
    /// </summary>
    public static readonly System.Windows.Data.IMultiValueConverter CategoryEqualsToBool =
      global::LambdaConverters.MultiValueConverter.Create<ICategory, bool>(converterArgs =>
      {
        var values = converterArgs.Values;
        if (values[0] is MenuCategoryModel && values[1] is MenuCategoryModel) return true;
        return values[0].Id == values[1].Id;
      });

    /// <summary>
    /// Tabs match by TabName rather than by reference, and a missing tab on either side yields
    /// false.
    /// </summary>
    public static readonly System.Windows.Data.IMultiValueConverter TabEqualsToBool =
      global::LambdaConverters.MultiValueConverter.Create<TabButtonViewModel, bool>(converterArgs =>
      {
        var values = converterArgs.Values;
        if (values[0] == null || values[1] == null) return false;
        return values[0].TabName == values[1].TabName;
      });

    public static readonly System.Windows.Data.IMultiValueConverter IntAreEqual =
      global::LambdaConverters.MultiValueConverter.Create<int, bool>(converterArgs =>
      {
        var values = converterArgs.Values;
        return values[0] == values[1];
      });

    /// <summary>
    /// Expects four values: two ints, a ProductModel and an
    /// ObservableCollection&lt;ProductModel&gt;. If no product in the collection has the product's
    /// Id, the result is true before the ints are looked at. Otherwise the result is whether the
    /// two ints differ.
    /// </summary>
    public static readonly System.Windows.Data.IMultiValueConverter IntAreDifferent =
      global::LambdaConverters.MultiValueConverter.Create<object, bool>(converterArgs =>
      {
        var values = converterArgs.Values;

        if (((ObservableCollection<ProductModel>)values[3]).FirstOrDefault(p => p.Id == ((ProductModel)values[2]).Id) == null) return true;

        return (int)values[0] != (int)values[1];
      });

    public static readonly System.Windows.Data.IMultiValueConverter MenusEqualsToBool =
      global::LambdaConverters.MultiValueConverter.Create<MenuModel, bool>(converterArgs =>
        {
          var values = converterArgs.Values;
          return values[0].Id == values[1].Id;
        });

    public static readonly System.Windows.Data.IValueConverter ToUppercase =
      global::LambdaConverters.ValueConverter.Create<string, string>(t => t.Value?.ToUpper());

    public static readonly System.Windows.Data.IValueConverter NotBool =
      global::LambdaConverters.ValueConverter.Create<bool, bool>(b => !b.Value);

    public static readonly System.Windows.Data.IValueConverter NullToVisibility =
      global::LambdaConverters.ValueConverter.Create<object, System.Windows.Visibility>(
        o => o.Value != null ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);

    public static readonly System.Windows.Data.IValueConverter NullToBool =
      global::LambdaConverters.ValueConverter.Create<object, bool>(o => o.Value == null);

    /// <summary>
    /// Lowers even sizes by one before the integer division, so 5 and 6 both give 2, and 7 and 8
    /// both give 3. The int result is widened to double on return.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter SizeToOffset =
      global::LambdaConverters.ValueConverter.Create<int, double>(s =>
      {
        int size = s.Value;
        if (size % 2 == 0) size--;
        return size / 2;
      });

    /// <summary>
    /// Sums the Price of each item and formats the total. An empty collection still goes through
    /// ToPriceFormatted, while a null collection returns the literal "0".
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter SingleCartToTotal =
      global::LambdaConverters.ValueConverter.Create<ObservableCollection<IOrderable>, string>(
        c =>
        {
          ObservableCollection<IOrderable> val = c.Value;
          return val?.Sum(p => p.Price).ToPriceFormatted() ?? "0";
        });


    /// <summary>
    /// The cart is a list of position-keyed item lists, and every position is added into one total.
    /// For example, position 1 with prices 2.5 and 3 plus position 2 with price 4 gives 9.5 before
    /// formatting.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter CartToTotal =
      global::LambdaConverters.ValueConverter.Create<List<KeyValuePair<int, List<IOrderable>>>, string>(
        c =>
        {
          List<KeyValuePair<int, List<IOrderable>>> val = c.Value;
          return val?.Sum(kvp => kvp.Value.Sum(p => p.Price)).ToPriceFormatted() ?? "0";
        });

    public static readonly System.Windows.Data.IValueConverter IntToVisibility =
      global::LambdaConverters.ValueConverter.Create<int, System.Windows.Visibility>(
        converterArgs => (converterArgs.Value > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed));

    public static readonly System.Windows.Data.IValueConverter BoolToSelectionMode =
      global::LambdaConverters.ValueConverter.Create<bool, System.Windows.Controls.SelectionMode>(
        converterArgs => (converterArgs.Value ? System.Windows.Controls.SelectionMode.Multiple : System.Windows.Controls.SelectionMode.Single));

    /// <summary>
    /// Although typed for string, it only tests for null, so an empty string still gives true.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter ObjectToBool =
      global::LambdaConverters.ValueConverter.Create<string, bool>(
        converterArgs => (converterArgs.Value != null));

    public static readonly System.Windows.Data.IValueConverter BoolToVisibility =
      global::LambdaConverters.ValueConverter.Create<bool, System.Windows.Visibility>(
        converterArgs => (converterArgs.Value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed));

    public static readonly System.Windows.Data.IValueConverter NotBoolToVisibility =
      global::LambdaConverters.ValueConverter.Create<bool, System.Windows.Visibility>(
      converterArgs => (!converterArgs.Value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed));

    /// <summary>
    /// Shows the element only when the item count is strictly greater than the parsed parameter.
    /// With "2", three items show and two collapse. Count() enumerates the whole sequence on each
    /// evaluation.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter HasMoreThanToVisibility =
     global::LambdaConverters.ValueConverter.Create<IEnumerable<object>, System.Windows.Visibility, string>(
     converterArgs =>
     {
       var values = converterArgs.Value;

       if (values == null) return System.Windows.Visibility.Collapsed;
       if (values.Count() <= Convert.ToInt32(converterArgs.Parameter)) return System.Windows.Visibility.Collapsed;
       return System.Windows.Visibility.Visible;
     });

    /// <summary>
    /// Reuses MoreThan, so the threshold rules for null and non-numeric parameters apply here too.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter IsMoreThan =
     global::LambdaConverters.ValueConverter.Create<int, bool, string>(
      converterArgs => MoreThan(converterArgs.Value, converterArgs.Parameter));

    public static readonly System.Windows.Data.IValueConverter IsMoreThanToVisibility =
     global::LambdaConverters.ValueConverter.Create<int, System.Windows.Visibility, string>(
      converterArgs => (MoreThan(converterArgs.Value, converterArgs.Parameter) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed));
    public static readonly System.Windows.Data.IValueConverter HasAnyToVisibility =
     global::LambdaConverters.ValueConverter.Create<IEnumerable<object>, System.Windows.Visibility>(
     converterArgs =>
     {
       var values = converterArgs.Value;

       if (values == null) return System.Windows.Visibility.Collapsed;
       if (!values.Any()) return System.Windows.Visibility.Collapsed;
       return System.Windows.Visibility.Visible;
     });

    /// <summary>
    /// Looks up the selection list by the Id of the value's parent option, and the Dictionary
    /// indexer throws KeyNotFoundException when that option has no entry. Membership uses
    /// List.Contains, which relies on OptionValueModel's Equals.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter IsCurrentOptionSelected =
      global::LambdaConverters.ValueConverter.Create<Dictionary<int, List<OptionValueModel>>, bool, OptionValueModel>(
        converterArgs =>
        {
          Dictionary<int, List<OptionValueModel>> optionsSelection = converterArgs.Value;
          OptionValueModel optionValue = converterArgs.Parameter;
          return optionsSelection[optionValue.Option.Id].Contains(optionValue);
        });

    /// <summary>
    /// Keeps the selected values, flattens their localized names, and keeps only the names whose
    /// Culture equals the current culture name. The names are joined with a comma and no space, so
    /// two matches "A" and "B" become "A,B". When nothing matches, the fixed placeholder text is
    /// returned instead.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter OptionValuesToSelectedNames =
      global::LambdaConverters.ValueConverter.Create<Collection<OptionValueModel>, string>(
        converterArgs =>
        {
          var names = converterArgs.Value
            .Where(value => value.IsSelected)
            .SelectMany(value => value.Names, (value, name) => new { value, name })
            .Where(pair => pair.name.Culture == LocalizeDictionary.CurrentCulture.Name)
            .Select(pair => pair.name.Text)
            .ToList();
          if (!names.Any()) return "à définir";
          return string.Join(",", names);
        });

    /// <summary>
    /// Collects the selected values of each option, then folds the per-option sequences together
    /// with Union, which drops duplicates by Equals. An empty option list returns null before
    /// Aggregate, which would throw on an empty sequence.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter OptionsSelectedFilter =
      global::LambdaConverters.ValueConverter.Create<List<OptionModel>, List<OptionValueModel>>(
        converterArgs =>
        {
          List<OptionModel> optionModels = converterArgs.Value;
          if (!optionModels.Any()) return null;
          return optionModels
              .Select(o => o.Values.Where(v => v.IsSelected))
              .Aggregate((curr, next) => curr.Union(next))
              .ToList();
        });

    /// <summary>
    /// Delegates the lookup to CategoryService and copies the returned names into a new List for
    /// the binding.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter IdToCategoryName =
      global::LambdaConverters.ValueConverter.Create<int, List<LocalizedTextModel>>(
        converterArgs => CategoryService.GetCategoryNameById(converterArgs.Value).ToList());

    public static readonly System.Windows.Data.IValueConverter IsIsInList =
      global::LambdaConverters.ValueConverter.Create<List<int>, bool, int>(
        converterArgs =>
        {
          List<int> value = converterArgs.Value;
          return value.Contains(converterArgs.Parameter);
        });

    /// <summary>
    /// A product group counts as selected as soon as any one of its products is selected.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter HasProductSelected =
            global::LambdaConverters.ValueConverter.Create<System.Linq.IGrouping<int, ProductModel>, bool>(
              converterArgs => converterArgs.Value.Any(p => p.IsSelected));

    /// <summary>
    /// Matches the product against the collection by Id rather than by reference. If the second
    /// value is not an ObservableCollection&lt;ProductModel&gt;, for example an unresolved binding,
    /// the result is false.
    /// </summary>
    public static readonly System.Windows.Data.IMultiValueConverter IsProductSelected =
            global::LambdaConverters.MultiValueConverter.Create<object, bool>(
              converterArgs =>
              {
                var values = converterArgs.Values;
                ProductModel product = (ProductModel)values[0];

                if (values[1] is ObservableCollection<ProductModel>)
                  return ((ObservableCollection<ProductModel>)values[1])
                    .Select(l => l.Id)
                    .Contains(product.Id);

                return false;
              });

    /// <summary>
    /// Maps a Visibility, not a bool, to a blur radius: Visible gives 5, while Hidden and Collapsed
    /// give 0.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter BoolToBlurRadius =
         global::LambdaConverters.ValueConverter.Create<System.Windows.Visibility, double>(
      converterArgs => (converterArgs.Value == System.Windows.Visibility.Visible ? 5 : 0));

    /// <summary>
    /// A null collection returns an empty string. A collection with no text for the current culture
    /// returns null, and one with several entries for that culture makes SingleOrDefault throw
    /// InvalidOperationException.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter ToText =
          global::LambdaConverters.ValueConverter.Create<ICollection<LocalizedTextModel>, string>(
            converterArgs =>
            {
              ICollection<LocalizedTextModel> values = converterArgs.Value;
              if (values == null) return "";
              return values.SingleOrDefault(t => t.Culture == LocalizeDictionary.CurrentCulture.Name)?.Text;
            });

    /// <summary>
    /// The values are the product, the cart keyed by position, and the position. The UnsetValue
    /// check runs before the casts, because a binding that has not resolved yet supplies
    /// UnsetValue, which would fail the casts.
    /// </summary>
    public static readonly System.Windows.Data.IMultiValueConverter IsProductInCart = global::LambdaConverters.MultiValueConverter.Create<object, System.Windows.Visibility>(
      converterArgs =>
      {
        var values = converterArgs.Values;
        if (values.Any(v => v == System.Windows.DependencyProperty.UnsetValue)) return System.Windows.Visibility.Collapsed;

        var product = (ProductModel)values[0];
        var productsCart = (List<KeyValuePair<int, List<IOrderable>>>)values[1];
        int position = (int)values[2];

        // When no entry has this key, SingleOrDefault returns a default KeyValuePair whose Value
        // is null, which the next check turns into Collapsed.
        var cartItem = productsCart.SingleOrDefault(c => c.Key == position);

        if (cartItem.Value == null
          || product == null)
          return System.Windows.Visibility.Collapsed;
        // OfType skips cart entries that are IOrderable but not ProductModel, and products match
        // by Id.
        if (!cartItem.Value.OfType<ProductModel>().Any(p => p.Id == product.Id))
          return System.Windows.Visibility.Collapsed;

        return System.Windows.Visibility.Visible;
      });

    /// <summary>
    /// Uses the same position lookup and guards as IsProductInCart but counts the matches. If
    /// position 2 holds products with Ids 5, 5 and 7, product 5 yields "2". Every early exit
    /// returns "0".
    /// </summary>
    public static readonly System.Windows.Data.IMultiValueConverter NumberInCart = global::LambdaConverters.MultiValueConverter.Create<object, string>(
      converterArgs =>
      {
        var values = converterArgs.Values;
        if (values.Any(v => v == System.Windows.DependencyProperty.UnsetValue)) return "0";

        var product = (ProductModel)values[0];
        var productsCart = (List<KeyValuePair<int, List<IOrderable>>>)values[1];
        int position = (int)values[2];

        var cartItem = productsCart.SingleOrDefault(c => c.Key == position);

        if (cartItem.Value == null
          || product == null)
          return "0";

        return cartItem.Value.OfType<ProductModel>().Count(p => p.Id == product.Id).ToString();
      });

    /// <summary>
    /// True only when exactly Quantity products are chosen, so having fewer or more both give
    /// false.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter IsCategoryOk =
            global::LambdaConverters.ValueConverter.Create<CombinationDetailsModel, bool>(
              converterArgs =>
              {
                CombinationDetailsModel details = converterArgs.Value;
                return details.SelectedProducts.Count == details.Quantity;
              });

    /// <summary>
    /// Orders 1, 2 and 3 take fixed left offsets, which pair with OrderToCanvasTop as (20,30),
    /// (80,10) and (140,30). Any other order falls back to 0.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter OrderToCanvasLeft =
      global::LambdaConverters.ValueConverter.Create<int, double>(
        converterArgs =>
        {
          switch (converterArgs.Value)
          {
            case 1:
              return 20;
            case 2:
              return 80;
            case 3:
              return 140;
            default:
              return 0;
          }
        });
    /// <summary>
    /// Order 2 sits 20 units higher than orders 1 and 3. Any other order falls back to 0.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter OrderToCanvasTop =
      global::LambdaConverters.ValueConverter.Create<int, double>(
        converterArgs =>
        {
          switch (converterArgs.Value)
          {
            case 1:
              return 30;
            case 2:
              return 10;
            case 3:
              return 30;
            default:
              return 0;
          }
        });

    /// <summary>
    /// Checks the value count and the axis parameter before casting anything, so a misconfigured
    /// binding fails with a descriptive exception. Each value must be a boxed double, because
    /// unboxing a boxed int to double throws InvalidCastException.
    /// </summary>
    public static readonly System.Windows.Data.IMultiValueConverter RadialMenuItemToContentPosition = global::LambdaConverters.MultiValueConverter.Create<object, double, string>(
          converterArgs =>
          {
            IReadOnlyList<object> values = converterArgs.Values;
            if (values.Count != 6)
              throw new ArgumentException(
                $"{nameof(RadialMenuItemToContentPosition)} converter needs 6 values (double angle, double centerX, double centerY, double contentWidth, double contentHeight, double contentRadius) !",
                "values");

            if (converterArgs.Parameter == null)
              throw new ArgumentNullException("parameter", $"{nameof(RadialMenuItemToContentPosition)} converter needs the parameter (string axis) !");

            string axis = converterArgs.Parameter;
            if (axis != "X" && axis != "Y")
              throw new ArgumentException(
                $"{nameof(RadialMenuItemToContentPosition)} parameter needs to be 'X' or 'Y' !",
                "parameter");

            var angle = (double)values[0];
            var centerX = (double)values[1];
            var centerY = (double)values[2];
            var itemWidth = (double)values[3];
            var itemHeight = (double)values[4];
            var itemRadius = (double)values[5];

            // Finds the point on the circle of radius itemRadius around the center.
            Point cartesianCoord = ComputeCartesianCoordinate(new Point(centerX, centerY), angle, itemRadius);

            // Subtracts half the content size so the content is centered on that point. For
            // example, with center (200,200), angle 90, radius 100 and width 40, X is 300 - 20 =
            // 280. With height 30, Y is 200 - 15 = 185.
            if (axis == "X") return cartesianCoord.X - (itemWidth / 2);
            return cartesianCoord.Y - (itemHeight / 2);
          });

    public static readonly System.Windows.Data.IValueConverter CultureNameToFlagImageSource = global::LambdaConverters.ValueConverter.Create<string, ImageSource>(
        converterArgs =>
        {
          var culture = converterArgs.Value;
          // The flag image is looked up by culture name as a resource in the Selrolio.Core assembly.
          // A culture with no matching png fails when the image source is created or loaded.
          var path = $"pack://application:,,,/Selrolio.Core;component/Resources/Flags/{culture}.png";
          // Uses the `as` cast, so a converted object that is not an ImageSource becomes null.
          return new System.Windows.Media.ImageSourceConverter().ConvertFromString(path) as ImageSource;
        });

    public static readonly System.Windows.Data.IValueConverter HeightToVisibility =
      global::LambdaConverters.ValueConverter.Create<double, System.Windows.Visibility, string>(
        converterArgs =>
        {
          double height = converterArgs.Value;
          double param = Convert.ToDouble(converterArgs.Parameter);

          if (height > param)
            return System.Windows.Visibility.Visible;
          return System.Windows.Visibility.Collapsed;
        });

    /// <summary>
    /// A null sequence counts as 0. Otherwise Count() enumerates the sequence.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter IEnumerableLength =
      global::LambdaConverters.ValueConverter.Create<IEnumerable<object>, int>(converterArgs => converterArgs.Value?.Count() ?? 0);

    public static readonly System.Windows.Data.IMultiValueConverter ListToZIndex =
          global::LambdaConverters.MultiValueConverter.Create<object, int>(converterArgs =>
          {
            var values = converterArgs.Values;
            var list = values[0] as List<CombinationDetailsModel>;
            var combinationDetailsModel = values[1] as CombinationDetailsModel;

            // Reverses list order into a z-index, so the first item ends up on top. In a list of
            // 3, index 0 gives 2 and index 2 gives 0. An item that is not in the list gets IndexOf
            // -1, which gives Count, above every item in the list.
            return list.Count - (list.IndexOf(combinationDetailsModel) + 1);
          });

    public static readonly System.Windows.Data.IMultiValueConverter GetIndexInList =
          global::LambdaConverters.MultiValueConverter.Create<object, int>(converterArgs =>
          {
            var values = converterArgs.Values;
            var list = values[0] as List<CombinationDetailsModel>;
            var combinationDetailsModel = values[1] as CombinationDetailsModel;

            // A null list gives 0, and an item that is not in the list gives -1 from IndexOf.
            return list?.IndexOf(combinationDetailsModel) ?? 0;
          });

    public static readonly System.Windows.Data.IMultiValueConverter QuantitiesToText =
          global::LambdaConverters.MultiValueConverter.Create<int, string>(converterArgs =>
          {
            var values = converterArgs.Values;
            // Shows two quantities as a fraction, for example 2 and 3 become "2/3".
            return $"{values[0]}/{values[1]}";
          });


    /// <summary>
    /// Formats a double through the same ToPriceFormatted helper that the cart totals use.
    /// </summary>
    public static readonly System.Windows.Data.IValueConverter ToPrice = global::LambdaConverters.ValueConverter.Create<double, string>(converterArgs => converterArgs.Value.ToPriceFormatted());

    public static readonly System.Windows.Data.IMultiValueConverter NumberOfProductInList = global::LambdaConverters.MultiValueConverter.Create<object, string>(
          converterArgs =>
          {
            var values = converterArgs.Values;
            var item = values[0] as ProductModel;
            var list = values[1] as ObservableCollection<ProductModel>;
            // Counts the list entries that share the item's Id. A null list returns "0".
            return list?.Count(l => l.Id == item.Id).ToString() ?? "0";
          });
  }
}
