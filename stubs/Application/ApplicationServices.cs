// Stands in for the ABP package Volo.Abp.Ddd.Application: application-service bases with the CRUD
// and read-only flows, paging and sorting.
using System.Linq.Dynamic.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Auditing;
using Volo.Abp.Authorization;
using Volo.Abp.Caching;
using Volo.Abp.Domain;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EventBus;
using Volo.Abp.Features;
using Volo.Abp.Guids;
using Volo.Abp.Linq;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Settings;
using Volo.Abp.Uow;
using Volo.Abp.Users;
using Volo.Abp.AutoMapper;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Application.Dtos
{
    public static class PagedResultRequestExtensions
    {
        public static IQueryable<T> PageBy<T>(this IQueryable<T> query, IPagedResultRequest pagedResultRequest)
            => query.Skip(pagedResultRequest.SkipCount).Take(pagedResultRequest.MaxResultCount);
    }
}

namespace Volo.Abp.Application.Services
{
    public abstract class ApplicationService : IApplicationService, ITransientDependency
    {
        /// <summary>Set when the service is created (see AbpDddApplicationModule).</summary>
        public IAbpLazyServiceProvider LazyServiceProvider { get; set; } = default!;

        protected Type? ObjectMapperContext { get; set; }
        protected Type? LocalizationResource { get; set; }

        protected IObjectMapper ObjectMapper => ObjectMapperContext == null
            ? LazyServiceProvider.LazyGetRequiredService<IObjectMapper>()
            : (IObjectMapper)LazyServiceProvider.LazyGetRequiredService(typeof(IObjectMapper<>).MakeGenericType(ObjectMapperContext));

        protected ICurrentUser CurrentUser => LazyServiceProvider.LazyGetRequiredService<ICurrentUser>();
        protected ICurrentTenant CurrentTenant => LazyServiceProvider.LazyGetRequiredService<ICurrentTenant>();
        protected IGuidGenerator GuidGenerator => LazyServiceProvider.LazyGetRequiredService<IGuidGenerator>();
        protected IFeatureChecker FeatureChecker => LazyServiceProvider.LazyGetRequiredService<IFeatureChecker>();
        protected ISettingProvider SettingProvider => LazyServiceProvider.LazyGetRequiredService<ISettingProvider>();
        protected IAsyncQueryableExecuter AsyncExecuter => LazyServiceProvider.LazyGetRequiredService<IAsyncQueryableExecuter>();
        protected ILogger Logger => LazyServiceProvider.LazyGetService<ILoggerFactory>()?.CreateLogger(GetType().FullName!) ?? NullLogger.Instance;

        protected IStringLocalizer L => LazyServiceProvider.LazyGetRequiredService<IStringLocalizerFactory>()
            .Create(LocalizationResource ?? typeof(object));

        /// <summary>Sign-in stand-in: a signed-in user passes every policy, an anonymous caller none.</summary>
        protected virtual Task CheckPolicyAsync(string? policyName)
        {
            // ABP instead asks its authorization service to evaluate the named policy, so a
            // signed-in user who lacks the permission is refused there but let through here.
            if (!policyName.IsNullOrEmpty() && !CurrentUser.IsAuthenticated)
            {
                throw new AbpAuthorizationException($"Authorization failed: policy {policyName} needs a signed-in user.");
            }
            return Task.CompletedTask;
        }
    }

    public abstract class ReadOnlyAppService<TEntity, TEntityDto, TKey, TGetListInput>
        : ApplicationService, IReadOnlyAppService<TEntityDto, TKey, TGetListInput>
        where TEntity : class, IEntity<TKey>
    {
        protected IRepository<TEntity, TKey> Repository { get; }

        protected virtual string? GetPolicyName { get; set; }
        protected virtual string? GetListPolicyName { get; set; }

        protected ReadOnlyAppService(IRepository<TEntity, TKey> repository)
        {
            Repository = repository;
        }

        public virtual async Task<TEntityDto> GetAsync(TKey id)
        {
            await CheckPolicyAsync(GetPolicyName);
            return await MapToGetOutputDtoAsync(await GetEntityByIdAsync(id));
        }

        public virtual async Task<PagedResultDto<TEntityDto>> GetListAsync(TGetListInput input)
        {
            await CheckGetListPolicyAsync();
            var query = await CreateFilteredQueryAsync(input);
            var totalCount = await AsyncExecuter.CountAsync(query);
            // Sorting, paging and the list query run even when totalCount is 0; ABP skips them in
            // that case and returns an empty list.
            query = ApplySorting(query, input);
            // Only IPagedResultRequest input is paged; ABP also caps an ILimitedResultRequest
            // input at its MaxResultCount.
            if (input is IPagedResultRequest paged)
            {
                query = query.PageBy(paged);
            }
            var entities = await AsyncExecuter.ToListAsync(query);
            return new PagedResultDto<TEntityDto>(totalCount, await MapToGetListOutputDtosAsync(entities));
        }

        protected virtual Task<TEntity> GetEntityByIdAsync(TKey id) => Repository.GetAsync(id);

        protected virtual Task CheckGetListPolicyAsync() => CheckPolicyAsync(GetListPolicyName);

        protected virtual Task<IQueryable<TEntity>> CreateFilteredQueryAsync(TGetListInput input) => Repository.GetQueryableAsync();

        /// <summary>The requested sorting, else the newest first where entities have a creation time, else by id.</summary>
        protected virtual IQueryable<TEntity> ApplySorting(IQueryable<TEntity> query, TGetListInput input)
        {
            if (input is ISortedResultRequest sorted && !sorted.Sorting.IsNullOrWhiteSpace())
            {
                return query.OrderBy(sorted.Sorting!);
            }
            return typeof(IHasCreationTime).IsAssignableFrom(typeof(TEntity))
                ? query.OrderBy(nameof(IHasCreationTime.CreationTime) + " desc")
                : query.OrderBy(nameof(IEntity<TKey>.Id));
        }

        protected virtual Task<TEntityDto> MapToGetOutputDtoAsync(TEntity entity)
            => Task.FromResult(ObjectMapper.Map<TEntity, TEntityDto>(entity));

        protected virtual Task<List<TEntityDto>> MapToGetListOutputDtosAsync(List<TEntity> entities)
            => Task.FromResult(entities.Select(ObjectMapper.Map<TEntity, TEntityDto>).ToList());
    }

    public abstract class CrudAppService<TEntity, TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
        : ReadOnlyAppService<TEntity, TEntityDto, TKey, TGetListInput>,
          ICrudAppService<TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput>
        where TEntity : class, IEntity<TKey>
    {
        protected virtual string? CreatePolicyName { get; set; }
        protected virtual string? UpdatePolicyName { get; set; }
        protected virtual string? DeletePolicyName { get; set; }

        protected CrudAppService(IRepository<TEntity, TKey> repository) : base(repository)
        {
        }

        public virtual async Task<TEntityDto> CreateAsync(TCreateInput input)
        {
            await CheckCreatePolicyAsync();
            var entity = await MapToEntityAsync(input);
            TryToSetTenantId(entity);
            await Repository.InsertAsync(entity, autoSave: true);
            return await MapToGetOutputDtoAsync(entity);
        }

        public virtual async Task<TEntityDto> UpdateAsync(TKey id, TUpdateInput input)
        {
            await CheckUpdatePolicyAsync();
            var entity = await GetEntityByIdAsync(id);
            await MapToEntityAsync(input, entity);
            await Repository.UpdateAsync(entity, autoSave: true);
            return await MapToGetOutputDtoAsync(entity);
        }

        public virtual async Task DeleteAsync(TKey id)
        {
            // The check is made directly, with no overridable CheckDeletePolicyAsync as in ABP, so
            // a subclass can change it only by overriding DeleteAsync or CheckPolicyAsync.
            await CheckPolicyAsync(DeletePolicyName);
            await Repository.DeleteAsync(id);
        }

        protected virtual Task CheckCreatePolicyAsync() => CheckPolicyAsync(CreatePolicyName);
        protected virtual Task CheckUpdatePolicyAsync() => CheckPolicyAsync(UpdatePolicyName);

        protected virtual Task<TEntity> MapToEntityAsync(TCreateInput createInput)
        {
            var entity = ObjectMapper.Map<TCreateInput, TEntity>(createInput);
            EntityHelper.TrySetGuidId(entity, GuidGenerator.Create);
            return Task.FromResult(entity);
        }

        protected virtual void TryToSetTenantId(TEntity entity)
        {
            if (entity is IMultiTenant && CurrentTenant.Id != null)
            {
                typeof(TEntity).GetProperty(nameof(IMultiTenant.TenantId))?.SetValue(entity, CurrentTenant.Id);
            }
        }

        protected virtual Task MapToEntityAsync(TUpdateInput updateInput, TEntity entity)
        {
            ObjectMapper.Map(updateInput, entity);
            return Task.CompletedTask;
        }
    }
}

namespace Volo.Abp.Application
{
    using Volo.Abp.Application.Services;

    [DependsOn(typeof(AbpDddDomainModule), typeof(AbpDddApplicationContractsModule), typeof(AbpAutoMapperModule),
        typeof(AbpLocalizationModule), typeof(AbpSettingsModule), typeof(AbpCachingModule))]
    public class AbpDddApplicationModule : AbpModule
    {
        /// <summary>
        /// Gives every application service its LazyServiceProvider when it is created (ABP does this by
        /// property injection, which Microsoft's container lacks).
        /// </summary>
        public override void PostConfigureServices(ServiceConfigurationContext context)
        {
            var services = context.Services;
            for (var i = 0; i < services.Count; i++)
            {
                var descriptor = services[i];
                var implementation = descriptor.ImplementationType;
                if (descriptor.IsKeyedService || implementation == null || !typeof(ApplicationService).IsAssignableFrom(implementation))
                {
                    continue;
                }
                services[i] = new ServiceDescriptor(descriptor.ServiceType, sp =>
                {
                    var service = (ApplicationService)ActivatorUtilities.CreateInstance(sp, implementation);
                    service.LazyServiceProvider = sp.GetRequiredService<IAbpLazyServiceProvider>();
                    return service;
                }, descriptor.Lifetime);
            }
        }
    }
}
