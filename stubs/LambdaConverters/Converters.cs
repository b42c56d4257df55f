// Stand-in for LambdaConverters: value and multi-value converters built from lambdas.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace LambdaConverters
{
    /// <summary>
    /// Holds only the bound value here. The LambdaConverters argument classes also carry the
    /// binding's culture; this stub's converters take the culture they are given and never pass it
    /// on.
    /// </summary>
    public class ValueConverterArgs<TIn>
    {
        public TIn Value { get; set; }
    }

    public class ValueConverterArgs<TIn, TParam> : ValueConverterArgs<TIn>
    {
        public TParam Parameter { get; set; }
    }

    public class MultiValueConverterArgs<TIn>
    {
        public IReadOnlyList<TIn> Values { get; set; }
    }

    public class MultiValueConverterArgs<TIn, TParam> : MultiValueConverterArgs<TIn>
    {
        public TParam Parameter { get; set; }
    }

    internal static class Cast
    {
        // Bindings hand over objects; an unset or mistyped value becomes the type's default.
        public static T To<T>(object value) => value is T t ? t : default(T);
    }

    public static class ValueConverter
    {
        private class Converter : IValueConverter
        {
            public Func<object, object, object> Convert;
            object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) => Convert(value, parameter);
            object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => DependencyProperty.UnsetValue;
        }

        public static IValueConverter Create<TIn, TOut>(Func<ValueConverterArgs<TIn>, TOut> convert)
            => new Converter { Convert = (v, p) => convert(new ValueConverterArgs<TIn> { Value = Cast.To<TIn>(v) }) };

        public static IValueConverter Create<TIn, TOut, TParam>(Func<ValueConverterArgs<TIn, TParam>, TOut> convert)
            => new Converter { Convert = (v, p) => convert(new ValueConverterArgs<TIn, TParam> { Value = Cast.To<TIn>(v), Parameter = Cast.To<TParam>(p) }) };
    }

    public static class MultiValueConverter
    {
        private class Converter : IMultiValueConverter
        {
            public Func<object[], object, object> Convert;
            object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, CultureInfo culture) => Convert(values, parameter);
            object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => null;
        }

        public static IMultiValueConverter Create<TIn, TOut>(Func<MultiValueConverterArgs<TIn>, TOut> convert)
            => new Converter { Convert = (v, p) => convert(new MultiValueConverterArgs<TIn> { Values = v.Select(Cast.To<TIn>).ToList() }) };

        public static IMultiValueConverter Create<TIn, TOut, TParam>(Func<MultiValueConverterArgs<TIn, TParam>, TOut> convert)
            => new Converter { Convert = (v, p) => convert(new MultiValueConverterArgs<TIn, TParam> { Values = v.Select(Cast.To<TIn>).ToList(), Parameter = Cast.To<TParam>(p) }) };
    }
}
