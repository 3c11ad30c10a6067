// Stands in for the ABP package Volo.Abp.Ddd.Application.Contracts (DTOs and app-service interfaces).
using Volo.Abp.ObjectExtending;

namespace Volo.Abp.Application.Dtos
{
    [Serializable]
    public abstract class EntityDto<TKey>
    {
        public TKey Id { get; set; } = default!;
    }

    [Serializable]
    public abstract class ExtensibleEntityDto<TKey> : ExtensibleObject
    {
        public TKey Id { get; set; } = default!;
    }

    public interface IPagedResultRequest
    {
        int SkipCount { get; set; }
        int MaxResultCount { get; set; }
    }

    public interface ISortedResultRequest
    {
        string? Sorting { get; set; }
    }

    [Serializable]
    public class PagedAndSortedResultRequestDto : IPagedResultRequest, ISortedResultRequest
    {
        /// <summary>
        /// Neither value is range-checked here; ABP rejects a negative SkipCount, and a
        /// MaxResultCount below 1 or above LimitedResultRequestDto.MaxMaxResultCount, 1000 by
        /// default.
        /// </summary>
        public virtual int MaxResultCount { get; set; } = 10;
        public virtual int SkipCount { get; set; }
        public virtual string? Sorting { get; set; }
    }

    [Serializable]
    public class ListResultDto<T>
    {
        public IReadOnlyList<T> Items
        {
            get => _items ??= new List<T>();
            set => _items = value;
        }
        private IReadOnlyList<T>? _items;

        public ListResultDto()
        {
        }

        public ListResultDto(IReadOnlyList<T> items)
        {
            Items = items;
        }
    }

    [Serializable]
    public class PagedResultDto<T> : ListResultDto<T>
    {
        public long TotalCount { get; set; }

        public PagedResultDto()
        {
        }

        public PagedResultDto(long totalCount, IReadOnlyList<T> items) : base(items)
        {
            TotalCount = totalCount;
        }
    }
}

namespace Volo.Abp.Application.Services
{
    using Volo.Abp.Application.Dtos;

    public interface IApplicationService : IRemoteService
    {
    }

    public interface IReadOnlyAppService<TEntityDto, in TKey, in TGetListInput> : IApplicationService
    {
        Task<TEntityDto> GetAsync(TKey id);
        Task<PagedResultDto<TEntityDto>> GetListAsync(TGetListInput input);
    }

    public interface ICrudAppService<TEntityDto, in TKey, in TGetListInput, in TCreateInput, in TUpdateInput>
        : IReadOnlyAppService<TEntityDto, TKey, TGetListInput>
    {
        Task<TEntityDto> CreateAsync(TCreateInput input);
        Task<TEntityDto> UpdateAsync(TKey id, TUpdateInput input);
        Task DeleteAsync(TKey id);
    }
}

namespace Volo.Abp.Application
{
    using Volo.Abp.Modularity;

    public class AbpDddApplicationContractsModule : AbpModule
    {
    }
}
