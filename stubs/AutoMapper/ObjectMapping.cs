// Stands in for the ABP packages Volo.Abp.ObjectMapping and Volo.Abp.AutoMapper: AutoMapper behind
// IObjectMapper; the profiles a module adds with validate: true are asserted at start-up.
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.Modularity;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.ObjectMapping
{
    public interface IObjectMapper
    {
        TDestination Map<TSource, TDestination>(TSource source);
        TDestination Map<TSource, TDestination>(TSource source, TDestination destination);
    }

    public interface IObjectMapper<TContext> : IObjectMapper
    {
    }
}

namespace Volo.Abp.AutoMapper
{
    public class AbpAutoMapperOptions
    {
        internal List<(Type Profile, bool Validate)> Profiles { get; } = new();

        public void AddMaps<TModule>(bool validate = false)
        {
            foreach (var type in typeof(TModule).Assembly.GetTypes()
                         .Where(t => typeof(Profile).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
            {
                // A profile that is already listed keeps the validate flag of the first call, so a
                // later call with validate: true does not get it checked; ABP adds that call's
                // profiles to the validated set regardless.
                if (Profiles.All(p => p.Profile != type))
                {
                    Profiles.Add((type, validate));
                }
            }
        }
    }

    public class AutoMapperObjectMapper(IMapper mapper) : IObjectMapper
    {
        /// <summary>
        /// Calls AutoMapper directly; ABP's object mapper returns default for a null source and
        /// first uses an IObjectMapper&lt;TSource, TDestination&gt; registered in the container, if
        /// there is one.
        /// </summary>
        public TDestination Map<TSource, TDestination>(TSource source) => mapper.Map<TSource, TDestination>(source);

        public TDestination Map<TSource, TDestination>(TSource source, TDestination destination) => mapper.Map(source, destination);
    }

    public class AutoMapperObjectMapper<TContext>(IMapper mapper) : AutoMapperObjectMapper(mapper), IObjectMapper<TContext>
    {
    }

    public static class AbpAutoMapperServiceCollectionExtensions
    {
        public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services)
        {
            return services.AddTransient<IObjectMapper<TContext>, AutoMapperObjectMapper<TContext>>();
        }
    }

    public class AbpAutoMapperModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddSingleton<IMapper>(sp =>
            {
                var options = sp.GetRequiredService<IOptions<AbpAutoMapperOptions>>().Value;
                var profiles = options.Profiles.Select(p => (Profile: (Profile)Activator.CreateInstance(p.Profile)!, p.Validate)).ToList();
                var configuration = new MapperConfiguration(cfg =>
                {
                    foreach (var (profile, _) in profiles)
                    {
                        cfg.AddProfile(profile);
                    }
                });
                foreach (var (profile, _) in profiles.Where(p => p.Validate))
                {
                    ((global::AutoMapper.Internal.IGlobalConfiguration)configuration).AssertConfigurationIsValid(profile.ProfileName);
                }
                return configuration.CreateMapper(sp.GetService);
            });
            context.Services.AddTransient<IObjectMapper, AutoMapperObjectMapper>();
        }

        public override void OnApplicationInitialization(ApplicationInitializationContext context)
        {
            context.ServiceProvider.GetRequiredService<IMapper>();
        }
    }
}
