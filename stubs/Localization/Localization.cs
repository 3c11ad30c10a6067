// Stands in for the ABP package Volo.Abp.Localization: texts from the JSON files a module embeds,
// the key itself when a text is missing, format arguments applied.
using System.Reflection;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Volo.Abp.Modularity;

namespace Volo.Abp.Localization
{
    [AttributeUsage(AttributeTargets.Class)]
    public class LocalizationResourceNameAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
    }

    public class LocalizationResource(Type resourceType, string defaultCulture)
    {
        public Type ResourceType { get; } = resourceType;
        public string DefaultCulture { get; } = defaultCulture;
        public Dictionary<string, string> Texts { get; } = new();

        /// <summary>Reads the JSON files embedded in the resource type's assembly under the given folder.</summary>
        public LocalizationResource AddVirtualJson(string virtualPath)
        {
            var assembly = ResourceType.Assembly;
            var folder = virtualPath.Trim('/').Replace('/', '.') + ".";
            foreach (var name in assembly.GetManifestResourceNames().Where(n => n.Contains(folder) && n.EndsWith(".json")))
            {
                using var stream = assembly.GetManifestResourceStream(name)!;
                using var json = JsonDocument.Parse(stream);
                var culture = json.RootElement.TryGetProperty("culture", out var c) ? c.GetString() : DefaultCulture;
                // Only files of the default culture are read, so other cultures are never used;
                // ABP keeps every culture and picks the current UI culture, with fallback.
                if (culture != DefaultCulture || !json.RootElement.TryGetProperty("texts", out var texts))
                {
                    continue;
                }
                foreach (var text in texts.EnumerateObject())
                {
                    Texts[text.Name] = text.Value.GetString() ?? text.Name;
                }
            }
            return this;
        }
    }

    public class LocalizationResourceDictionary : Dictionary<Type, LocalizationResource>
    {
        public LocalizationResource Add<TResource>(string defaultCulture)
        {
            var resource = new LocalizationResource(typeof(TResource), defaultCulture);
            this[typeof(TResource)] = resource;
            return resource;
        }
    }

    public class AbpLocalizationOptions
    {
        public LocalizationResourceDictionary Resources { get; } = new();
    }

    public class JsonStringLocalizer(LocalizationResource? resource) : IStringLocalizer
    {
        public LocalizedString this[string name]
        {
            get
            {
                var found = resource != null && resource.Texts.TryGetValue(name, out var text);
                return new LocalizedString(name, found ? resource!.Texts[name] : name, !found);
            }
        }

        public LocalizedString this[string name, params object[] arguments]
        {
            get
            {
                var text = this[name];
                return new LocalizedString(name, string.Format(text.Value, arguments), text.ResourceNotFound);
            }
        }

        /// <summary>
        /// includeParentCultures is ignored, as the stub holds one culture.
        /// </summary>
        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
            => resource?.Texts.Select(t => new LocalizedString(t.Key, t.Value)) ?? Enumerable.Empty<LocalizedString>();
    }

    public class JsonStringLocalizer<TResource>(IStringLocalizerFactory factory) : IStringLocalizer<TResource>
    {
        private readonly IStringLocalizer _inner = factory.Create(typeof(TResource));

        public LocalizedString this[string name] => _inner[name];
        public LocalizedString this[string name, params object[] arguments] => _inner[name, arguments];
        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) => _inner.GetAllStrings(includeParentCultures);
    }

    public class JsonStringLocalizerFactory(IOptions<AbpLocalizationOptions> options) : IStringLocalizerFactory
    {
        public IStringLocalizer Create(Type resourceSource)
            => new JsonStringLocalizer(options.Value.Resources.GetValueOrDefault(resourceSource));

        public IStringLocalizer Create(string baseName, string location)
            => new JsonStringLocalizer(options.Value.Resources.Values.FirstOrDefault(r =>
                r.ResourceType.GetCustomAttribute<LocalizationResourceNameAttribute>()?.Name == baseName));
    }

    public class AbpLocalizationModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddSingleton<IStringLocalizerFactory, JsonStringLocalizerFactory>();
            context.Services.AddTransient(typeof(IStringLocalizer<>), typeof(JsonStringLocalizer<>));
        }
    }
}
