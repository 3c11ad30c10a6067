// Stands in for the ABP packages Volo.Abp.Data and Volo.Abp.ObjectExtending (extra properties).
using System.Globalization;
using System.Text.Json;

namespace Volo.Abp.Data
{
    /// <summary>Free-form properties of an object, stored as JSON text.</summary>
    public class ExtraPropertyDictionary : Dictionary<string, object?>
    {
    }

    public interface IHasExtraProperties
    {
        ExtraPropertyDictionary ExtraProperties { get; }
    }

    /// <summary>Turns what is stored (also a JSON element read back from the database) into the type asked for.</summary>
    public static class ExtraPropertyConverter
    {
        public static object? ToPlain(object? value)
        {
            if (value is not JsonElement json)
            {
                return value;
            }
            return json.ValueKind switch
            {
                JsonValueKind.String => json.GetString(),
                JsonValueKind.Number => json.TryGetInt64(out var l) ? l : json.GetDouble(),
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                JsonValueKind.Null or JsonValueKind.Undefined => null,
                _ => json.GetRawText()
            };
        }

        public static object? ConvertTo(object? value, Type type)
        {
            value = ToPlain(value);
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target == typeof(Guid))
            {
                return Guid.Parse(value.ToString()!);
            }
            if (target == typeof(DateTime))
            {
                return value is string s ? DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            }
            if (target.IsEnum)
            {
                return value is string name ? Enum.Parse(target, name) : Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (target == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (value is double d && (target == typeof(int) || target == typeof(long) || target == typeof(short)))
            {
                value = Math.Round(d);
            }
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Switches data filters (such as soft delete) off and on for the current flow.</summary>
    public interface IDataFilter
    {
        IDisposable Disable<TFilter>() where TFilter : class;
        bool IsEnabled<TFilter>() where TFilter : class;
    }

    public class DataFilter : IDataFilter, Volo.Abp.DependencyInjection.ISingletonDependency
    {
        private static readonly AsyncLocal<Dictionary<Type, bool>?> States = new();

        public IDisposable Disable<TFilter>() where TFilter : class => Set(typeof(TFilter), false);

        public bool IsEnabled<TFilter>() where TFilter : class
        {
            // A filter that was never switched counts as on; ABP reads the starting state from
            // AbpDataFilterOptions.DefaultStates and also offers Enable, which this stub lacks.
            return States.Value == null || !States.Value.TryGetValue(typeof(TFilter), out var enabled) || enabled;
        }

        private static IDisposable Set(Type filter, bool enabled)
        {
            var previous = States.Value;
            var next = previous == null ? new Dictionary<Type, bool>() : new Dictionary<Type, bool>(previous);
            next[filter] = enabled;
            States.Value = next;
            return new DisposeAction(() => States.Value = previous);
        }
    }
}

namespace Volo.Abp
{
    using Volo.Abp.Data;

    public static class HasExtraPropertiesExtensions
    {
        public static bool HasProperty(this IHasExtraProperties source, string name)
        {
            return source.ExtraProperties != null && source.ExtraProperties.ContainsKey(name);
        }

        public static object? GetProperty(this IHasExtraProperties source, string name, object? defaultValue = null)
        {
            return source.ExtraProperties != null && source.ExtraProperties.TryGetValue(name, out var value) ? value : defaultValue;
        }

        public static TProperty GetProperty<TProperty>(this IHasExtraProperties source, string name, TProperty defaultValue = default!)
        {
            if (source.ExtraProperties == null || !source.ExtraProperties.TryGetValue(name, out var value) || value == null)
            {
                return defaultValue;
            }
            // Any target type is attempted here, and an unconvertible value throws from the
            // conversion; ABP's generic GetProperty accepts only primitive-like types and enums
            // and throws an AbpException for others.
            return (TProperty)ExtraPropertyConverter.ConvertTo(value, typeof(TProperty))!;
        }

        public static TSource SetProperty<TSource>(this TSource source, string name, object? value)
            where TSource : IHasExtraProperties
        {
            // The value is stored unchecked; ABP's SetProperty validates it by default against the
            // extension property defined for that name.
            source.ExtraProperties[name] = value;
            return source;
        }
    }
}

namespace Volo.Abp.ObjectExtending
{
    using Volo.Abp.Data;

    public class ExtensibleObject : IHasExtraProperties
    {
        /// <summary>
        /// Starts empty; ABP's ExtensibleObject also fills in the defaults of the extension
        /// properties defined for its type.
        /// </summary>
        public ExtraPropertyDictionary ExtraProperties { get; set; } = new();
    }
}
