// Stands in for the ABP package Volo.Abp.Uow: one unit of work is one database transaction.
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.EventBus.Local;

namespace Volo.Abp.Uow
{
    /// <summary>Marks a method that runs in a unit of work; here the caller opens the unit of work.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.Interface)]
    public class UnitOfWorkAttribute : Attribute
    {
    }

    public interface IUnitOfWork : IDisposable
    {
        IServiceProvider ServiceProvider { get; }
        Task CompleteAsync(CancellationToken cancellationToken = default);
    }

    public interface IUnitOfWorkManager
    {
        IUnitOfWork? Current { get; }
        IUnitOfWork Begin();
    }

    public class UnitOfWorkManager : IUnitOfWorkManager, ISingletonDependency
    {
        private static readonly AsyncLocal<UnitOfWork?> Ambient = new();
        private readonly IServiceScopeFactory _scopeFactory;

        public UnitOfWorkManager(IServiceScopeFactory scopeFactory)
        {
            _scopeFactory = scopeFactory;
        }

        public IUnitOfWork? Current => Ambient.Value;

        /// <summary>Begins a unit of work of its own; the one around it, if any, is current again after it.</summary>
        public IUnitOfWork Begin()
        {
            var outer = Ambient.Value;
            // Begin here always opens a new scope, transaction set and unit of work, even when one
            // is current. ABP's Begin() with default options returns a child unit of work that
            // joins the current one instead.
            var uow = new UnitOfWork(_scopeFactory.CreateScope(), outer, u => Ambient.Value = u);
            Ambient.Value = uow;
            return uow;
        }
    }

    public class UnitOfWork : IUnitOfWork
    {
        private const int MaxEventRounds = 50;
        private readonly IServiceScope _scope;
        private readonly UnitOfWork? _outer;
        private readonly Action<UnitOfWork?> _setCurrent;
        private readonly Dictionary<Type, (DbContext Context, IDbContextTransaction Transaction)> _contexts = new();
        private bool _completed;
        private bool _disposed;

        public IServiceProvider ServiceProvider => _scope.ServiceProvider;

        internal UnitOfWork(IServiceScope scope, UnitOfWork? outer, Action<UnitOfWork?> setCurrent)
        {
            _scope = scope;
            _outer = outer;
            _setCurrent = setCurrent;
        }

        public TDbContext GetOrAddDbContext<TDbContext>() where TDbContext : DbContext
        {
            if (!_contexts.TryGetValue(typeof(TDbContext), out var entry))
            {
                var context = ServiceProvider.GetRequiredService<TDbContext>();
                if (context is IAbpEfCoreDbContext abpContext)
                {
                    abpContext.ServiceProvider = ServiceProvider;
                }
                entry = (context, context.Database.BeginTransaction());
                _contexts[typeof(TDbContext)] = entry;
            }
            return (TDbContext)entry.Context;
        }

        private async Task SaveChangesAsync(CancellationToken cancellationToken)
        {
            foreach (var (context, _) in _contexts.Values.ToList())
            {
                await context.SaveChangesAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Saves, publishes the entity events of what was saved, and saves again until the handlers
        /// change nothing more; then commits.
        /// </summary>
        public async Task CompleteAsync(CancellationToken cancellationToken = default)
        {
            // Nothing here stops a second call, unlike ABP's unit of work, which throws when
            // completion has already been requested.
            var eventBus = ServiceProvider.GetRequiredService<ILocalEventBus>();
            for (var round = 0; ; round++)
            {
                await SaveChangesAsync(cancellationToken);
                var pending = _contexts.Values
                    .Select(c => c.Context).OfType<IAbpEfCoreDbContext>()
                    .SelectMany(c => c.TakeEntityEvents()).ToList();
                if (pending.Count == 0)
                {
                    break;
                }
                if (round == MaxEventRounds)
                {
                    throw new AbpException("Entity event handlers kept changing entities; the unit of work was not completed.");
                }
                foreach (var eventData in pending)
                {
                    await eventBus.PublishAsync(eventData.GetType(), eventData);
                }
            }
            foreach (var (_, transaction) in _contexts.Values)
            {
                await transaction.CommitAsync(cancellationToken);
            }
            _completed = true;
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            foreach (var (context, transaction) in _contexts.Values)
            {
                if (!_completed)
                {
                    transaction.Rollback();
                }
                transaction.Dispose();
                context.Dispose();
            }
            _scope.Dispose();
            _setCurrent(_outer);
        }
    }
}
