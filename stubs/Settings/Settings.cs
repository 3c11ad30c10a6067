// Stands in for the ABP packages Volo.Abp.Settings and Volo.Abp.Features: values from configuration
// ("Settings:{name}", "Features:{name}"), else the setting definition's default.
using System.Globalization;
using Microsoft.Extensions.Configuration;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Settings
{
    public class SettingDefinition(string name, string? defaultValue = null)
    {
        public string Name { get; } = name;
        public string? DefaultValue { get; } = defaultValue;
    }

    public interface ISettingDefinitionContext
    {
        void Add(params SettingDefinition[] definitions);
    }

    public interface ISettingDefinitionProvider
    {
        void Define(ISettingDefinitionContext context);
    }

    public abstract class SettingDefinitionProvider : ISettingDefinitionProvider, ITransientDependency
    {
        public abstract void Define(ISettingDefinitionContext context);
    }

    public interface ISettingProvider
    {
        Task<string?> GetOrNullAsync(string name);
    }

    public class SettingProvider(IConfiguration configuration, IEnumerable<ISettingDefinitionProvider> providers)
        : ISettingProvider, ISettingDefinitionContext, ITransientDependency
    {
        private readonly Dictionary<string, SettingDefinition> _definitions = new();

        public void Add(params SettingDefinition[] definitions)
        {
            foreach (var definition in definitions)
            {
                _definitions[definition.Name] = definition;
            }
        }

        public Task<string?> GetOrNullAsync(string name)
        {
            if (_definitions.Count == 0)
            {
                foreach (var provider in providers)
                {
                    provider.Define(this);
                }
            }
            // Only configuration and the definition's default are consulted; ABP also asks user,
            // tenant and global value providers, and it throws for an undefined setting.
            var value = configuration[$"Settings:{name}"];
            return Task.FromResult(value ?? (_definitions.TryGetValue(name, out var definition) ? definition.DefaultValue : null));
        }
    }

    public static class SettingProviderExtensions
    {
        public static async Task<T> GetAsync<T>(this ISettingProvider settingProvider, string name, T defaultValue = default!)
            where T : struct
        {
            var value = await settingProvider.GetOrNullAsync(name);
            return value.IsNullOrWhiteSpace() ? defaultValue : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture)!;
        }
    }

    public class AbpSettingsModule : AbpModule
    {
    }
}

namespace Volo.Abp.Features
{
    public interface IFeatureChecker
    {
        Task<bool> IsEnabledAsync(string name);
    }

    public class FeatureChecker(IConfiguration configuration) : IFeatureChecker, ITransientDependency
    {
        public Task<bool> IsEnabledAsync(string name)
            => Task.FromResult(bool.TryParse(configuration[$"Features:{name}"], out var enabled) && enabled);
    }
}
