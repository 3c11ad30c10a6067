// Stands in for the ABP package Volo.Abp.EntityFrameworkCore: a DbContext base over SQLite with
// auditing, soft delete, extra properties as JSON text and entity events.
using System.Linq.Expressions;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Auditing;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.Guids;
using Volo.Abp.Users;

namespace Volo.Abp.EntityFrameworkCore
{
    public interface IAbpEfCoreDbContext
    {
        IServiceProvider? ServiceProvider { get; set; }

        /// <summary>Returns the entity events of the saves so far and forgets them.</summary>
        List<object> TakeEntityEvents();
    }

    public abstract class AbpDbContext<TDbContext> : DbContext, IAbpEfCoreDbContext
        where TDbContext : DbContext
    {
        private List<object> _entityEvents = new();

        public IServiceProvider? ServiceProvider { get; set; }

        protected bool IsSoftDeleteFilterEnabled => ServiceProvider?.GetService<IDataFilter>()?.IsEnabled<ISoftDelete>() ?? true;

        protected AbpDbContext(DbContextOptions<TDbContext> options) : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            foreach (var entityType in modelBuilder.Model.GetEntityTypes().ToList())
            {
                var clrType = entityType.ClrType;
                if (typeof(IHasExtraProperties).IsAssignableFrom(clrType))
                {
                    modelBuilder.Entity(clrType).Property(nameof(IHasExtraProperties.ExtraProperties))
                        .HasConversion(ExtraPropertiesConverter, ExtraPropertiesComparer);
                }
                if (typeof(ISoftDelete).IsAssignableFrom(clrType) && entityType.BaseType == null)
                {
                    typeof(AbpDbContext<TDbContext>).GetMethod(nameof(ConfigureSoftDeleteFilter), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!
                        .MakeGenericMethod(clrType).Invoke(this, new object[] { modelBuilder });
                }
            }
        }

        private void ConfigureSoftDeleteFilter<TEntity>(ModelBuilder modelBuilder) where TEntity : class, ISoftDelete
        {
            Expression<Func<TEntity, bool>> filter = e => !IsSoftDeleteFilterEnabled || !e.IsDeleted;
            modelBuilder.Entity<TEntity>().HasQueryFilter(filter);
        }

        private static readonly Microsoft.EntityFrameworkCore.Storage.ValueConversion.ValueConverter<ExtraPropertyDictionary, string> ExtraPropertiesConverter =
            new(v => SerializeExtraProperties(v), v => DeserializeExtraProperties(v));

        private static readonly ValueComparer<ExtraPropertyDictionary> ExtraPropertiesComparer =
            new((a, b) => SerializeExtraProperties(a) == SerializeExtraProperties(b),
                v => SerializeExtraProperties(v).GetHashCode(),
                v => DeserializeExtraProperties(SerializeExtraProperties(v)));

        private static string SerializeExtraProperties(ExtraPropertyDictionary? value)
        {
            return JsonSerializer.Serialize(value ?? new ExtraPropertyDictionary());
        }

        private static ExtraPropertyDictionary DeserializeExtraProperties(string? json)
        {
            var result = new ExtraPropertyDictionary();
            if (string.IsNullOrWhiteSpace(json))
            {
                return result;
            }
            var values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(json);
            foreach (var item in values ?? new Dictionary<string, JsonElement>())
            {
                result[item.Key] = ExtraPropertyConverter.ToPlain(item.Value);
            }
            return result;
        }

        public List<object> TakeEntityEvents()
        {
            var events = _entityEvents;
            _entityEvents = new List<object>();
            return events;
        }

        public override async Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
        {
            // ABP itself hands entity change events to its event buses; here the events are only
            // kept for TakeEntityEvents, and this class publishes nothing.
            var events = ApplyAbpConcepts();
            var result = await base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
            _entityEvents.AddRange(events);
            return result;
        }

        public override int SaveChanges(bool acceptAllChangesOnSuccess)
        {
            var events = ApplyAbpConcepts();
            var result = base.SaveChanges(acceptAllChangesOnSuccess);
            _entityEvents.AddRange(events);
            return result;
        }

        /// <summary>Sets ids, audit fields and soft delete, and makes the entity event of each change.</summary>
        private List<object> ApplyAbpConcepts()
        {
            ChangeTracker.DetectChanges();
            var userId = ServiceProvider?.GetService<ICurrentUser>()?.Id;
            // Audit times come from DateTime.Now in this stub, whereas ABP reads them from its
            // IClock service.
            var now = DateTime.Now;
            var events = new List<object>();
            foreach (var entry in ChangeTracker.Entries().ToList())
            {
                var entity = entry.Entity;
                Type? eventType = null;
                switch (entry.State)
                {
                    case EntityState.Added:
                        EntityHelper.TrySetGuidId(entity, () => ServiceProvider?.GetService<IGuidGenerator>()?.Create() ?? Guid.NewGuid());
                        if (entity is IHasCreationTime && entry.Property(nameof(IHasCreationTime.CreationTime)).CurrentValue is DateTime time && time == default)
                        {
                            entry.Property(nameof(IHasCreationTime.CreationTime)).CurrentValue = now;
                        }
                        if (entity is IMayHaveCreator { CreatorId: null })
                        {
                            entry.Property(nameof(IMayHaveCreator.CreatorId)).CurrentValue = userId;
                        }
                        eventType = typeof(EntityCreatedEventData<>);
                        break;
                    case EntityState.Deleted when entity is ISoftDelete:
                        entry.Reload();
                        entry.State = EntityState.Modified;
                        entry.Property(nameof(ISoftDelete.IsDeleted)).CurrentValue = true;
                        SetDeletion(entity, userId, now);
                        eventType = typeof(EntityDeletedEventData<>);
                        break;
                    case EntityState.Deleted:
                        eventType = typeof(EntityDeletedEventData<>);
                        break;
                    case EntityState.Modified:
                        if (entity is ISoftDelete { IsDeleted: true }
                            && entry.Property(nameof(ISoftDelete.IsDeleted)).OriginalValue is false)
                        {
                            SetDeletion(entity, userId, now);
                            eventType = typeof(EntityDeletedEventData<>);
                        }
                        else
                        {
                            if (entity is IModificationAuditedObject modified)
                            {
                                modified.LastModificationTime = now;
                                modified.LastModifierId = userId;
                            }
                            eventType = typeof(EntityUpdatedEventData<>);
                        }
                        break;
                }
                if (eventType != null && entity is IEntity)
                {
                    events.Add(Activator.CreateInstance(eventType.MakeGenericType(entity.GetType()), entity)!);
                }
            }
            return events;
        }

        private static void SetDeletion(object entity, Guid? userId, DateTime now)
        {
            if (entity is IDeletionAuditedObject deleted)
            {
                deleted.DeletionTime ??= now;
                deleted.DeleterId ??= userId;
            }
        }
    }
}
