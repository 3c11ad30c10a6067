// Stands in for the ABP package Volo.Abp.Ddd.Domain (entities and aggregate roots).
using Volo.Abp.Auditing;
using Volo.Abp.Data;

namespace Volo.Abp.Domain.Entities
{
    public interface IEntity
    {
    }

    public interface IEntity<TKey> : IEntity
    {
        TKey Id { get; }
    }

    public abstract class Entity<TKey> : IEntity<TKey>
    {
        public virtual TKey Id { get; protected set; } = default!;

        protected Entity()
        {
        }

        protected Entity(TKey id)
        {
            Id = id;
        }
    }

    /// <summary>
    /// Unlike ABP's AggregateRoot, this has no ConcurrencyStamp and no way to queue local or
    /// distributed events.
    /// </summary>
    public abstract class AggregateRoot<TKey> : Entity<TKey>, IHasExtraProperties
    {
        public virtual ExtraPropertyDictionary ExtraProperties { get; set; } = new();

        protected AggregateRoot()
        {
        }

        protected AggregateRoot(TKey id) : base(id)
        {
        }
    }

    public static class EntityHelper
    {
        /// <summary>Gives a new Guid to an entity whose Guid key is still empty.</summary>
        public static void TrySetGuidId(object entity, Func<Guid> create)
        {
            if (entity is IEntity<Guid> e && e.Id == Guid.Empty)
            {
                entity.GetType().GetProperty(nameof(IEntity<Guid>.Id))!.SetValue(entity, create());
            }
        }
    }

    public class EntityNotFoundException(Type entityType, object? id)
        : AbpException($"There is no such an entity. Entity type: {entityType.FullName}, id: {id}")
    {
    }
}

namespace Volo.Abp.Auditing
{
    public interface IHasCreationTime { DateTime CreationTime { get; } }
    public interface IMayHaveCreator { Guid? CreatorId { get; } }
    public interface IModificationAuditedObject { DateTime? LastModificationTime { get; set; } Guid? LastModifierId { get; set; } }
    public interface IDeletionAuditedObject : ISoftDelete { DateTime? DeletionTime { get; set; } Guid? DeleterId { get; set; } }
}

namespace Volo.Abp.Domain.Entities.Auditing
{
    public abstract class CreationAuditedEntity<TKey> : Entity<TKey>, IHasCreationTime, IMayHaveCreator
    {
        public virtual DateTime CreationTime { get; set; }
        public virtual Guid? CreatorId { get; set; }
        protected CreationAuditedEntity() { }
        protected CreationAuditedEntity(TKey id) : base(id) { }
    }

    public abstract class FullAuditedAggregateRoot<TKey> : AggregateRoot<TKey>,
        IHasCreationTime, IMayHaveCreator, IModificationAuditedObject, IDeletionAuditedObject
    {
        /// <summary>
        /// CreationTime and CreatorId, here and in CreationAuditedEntity, can be set by any caller;
        /// in ABP their setters are protected.
        /// </summary>
        public virtual DateTime CreationTime { get; set; }
        public virtual Guid? CreatorId { get; set; }
        public virtual DateTime? LastModificationTime { get; set; }
        public virtual Guid? LastModifierId { get; set; }
        public virtual bool IsDeleted { get; set; }
        public virtual Guid? DeleterId { get; set; }
        public virtual DateTime? DeletionTime { get; set; }
        protected FullAuditedAggregateRoot() { }
        protected FullAuditedAggregateRoot(TKey id) : base(id) { }
    }
}

namespace Volo.Abp.Domain.Entities.Events
{
    /// <summary>Raised for every saved change of an entity; the created, updated and deleted kinds derive from it.</summary>
    public class EntityChangedEventData<TEntity>
    {
        public TEntity Entity { get; }
        public EntityChangedEventData(TEntity entity) => Entity = entity;
    }

    public class EntityCreatedEventData<TEntity> : EntityChangedEventData<TEntity>
    {
        public EntityCreatedEventData(TEntity entity) : base(entity) { }
    }

    public class EntityUpdatedEventData<TEntity> : EntityChangedEventData<TEntity>
    {
        public EntityUpdatedEventData(TEntity entity) : base(entity) { }
    }

    public class EntityDeletedEventData<TEntity> : EntityChangedEventData<TEntity>
    {
        public EntityDeletedEventData(TEntity entity) : base(entity) { }
    }
}

namespace Volo.Abp.MultiTenancy
{
    public interface IMultiTenant
    {
        Guid? TenantId { get; }
    }

    public interface ICurrentTenant
    {
        Guid? Id { get; }
    }

    /// <summary>No tenants here: the host side is always current.</summary>
    public class CurrentTenant : ICurrentTenant, Volo.Abp.DependencyInjection.ISingletonDependency
    {
        /// <summary>
        /// ABP's CurrentTenant reads the tenant resolved for the current flow and can be switched
        /// with Change; here it never holds a tenant, so the CRUD service never writes a TenantId.
        /// </summary>
        public Guid? Id => null;
    }
}
