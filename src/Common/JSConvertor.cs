using Microsoft.ClearScript.V8;
using System;
using System.Globalization;
using System.Text.Json;
using System.Windows.Data;

namespace MManager.Common
{
    public class JSConvertor : IValueConverter
    {
        /// <summary>
        /// The binding's ConverterParameter is a JavaScript expression that sees $V (the value),
        /// $VT and $TT (the value and target type names); with no parameter the result is an empty
        /// string.
        /// </summary>
        public object? Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            string expr = parameter?.ToString() ?? @"''";
            return Convert(expr, value, value?.GetType(), targetType);
        }

        public object? ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
        private object? Convert(string expr, object? value, Type? valueType, Type targetType) {
            // Turns the value into a JavaScript literal: strings are JSON-quoted, bools become
            // true/false, numbers are written with '.' decimals whatever the culture, dates become a
            // Date built from a formatted text, and any other type, chars among them, is
            // JSON-serialized.
            var jsValue = value?.ToString() switch {
                null => "''",
                string _ when valueType == typeof(string) => JsonSerializer.Serialize(value?.ToString()),
                string _ when valueType == typeof(bool) => bool.Parse(value?.ToString()) ? "true" : "false",
                string _ when valueType == typeof(int) || valueType == typeof(long) || valueType == typeof(float) || valueType == typeof(double) || valueType == typeof(short) || valueType == typeof(byte) => System.Convert.ToString(value, CultureInfo.InvariantCulture) ?? "",
                string _ when valueType == typeof(DateTime) => $"new Date('{((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)}')",
                _ => JsonSerializer.Serialize(value)     //各种复杂结构类型
            };
            // A new V8 engine is created and disposed on every conversion, so no state leaks
            // between bindings but each call pays the start-up cost.
            using var engine = new V8ScriptEngine();
            // The expression is pasted in as the function body's return value, so it must be a
            // single expression; the type names are written inside single quotes.
            var main = $"function $MAIN$() {{ const $VT='{valueType?.Name}', $TT='{targetType.Name}', $V={jsValue}; \n\t return {expr}; }}";
            engine.Execute(main);
            return engine.Invoke("$MAIN$");
        }
    }
}
