// Stands in for the ABP package Volo.Abp.EntityFrameworkCore: repositories over the unit of work's DbContext.
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Linq;
using Volo.Abp.Modularity;
using Volo.Abp.Uow;

namespace Volo.Abp.EntityFrameworkCore
{
    public interface IDbContextProvider<TDbContext> where TDbContext : DbContext
    {
        Task<TDbContext> GetDbContextAsync();
    }

    /// <summary>Gives the DbContext of the current unit of work; there is none outside one.</summary>
    public class UnitOfWorkDbContextProvider<TDbContext>(IUnitOfWorkManager unitOfWorkManager) : IDbContextProvider<TDbContext>
        where TDbContext : DbContext
    {
        public Task<TDbContext> GetDbContextAsync()
        {
            if (unitOfWorkManager.Current is not UnitOfWork uow)
            {
                throw new AbpException($"A DbContext ({typeof(TDbContext).Name}) can only be used inside a unit of work: begin one with IUnitOfWorkManager.");
            }
            return Task.FromResult(uow.GetOrAddDbContext<TDbContext>());
        }
    }

    public class EfCoreAsyncQueryableExecuter : IAsyncQueryableExecuter
    {
        public static EfCoreAsyncQueryableExecuter Instance { get; } = new();

        public Task<int> CountAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default) => queryable.CountAsync(cancellationToken);
        public Task<bool> AnyAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default) => queryable.AnyAsync(cancellationToken);
        public Task<List<T>> ToListAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default) => queryable.ToListAsync(cancellationToken);
        public Task<T?> FirstOrDefaultAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default) => queryable.FirstOrDefaultAsync(cancellationToken);
        public Task<int> SumAsync(IQueryable<int> queryable, CancellationToken cancellationToken = default) => queryable.SumAsync(cancellationToken);
        public Task<float> AverageAsync(IQueryable<float> queryable, CancellationToken cancellationToken = default) => queryable.AverageAsync(cancellationToken);
    }

    public class EfCoreRepository<TDbContext, TEntity, TKey> : IRepository<TEntity, TKey>
        where TDbContext : DbContext
        where TEntity : class, IEntity<TKey>
    {
        private readonly IDbContextProvider<TDbContext> _dbContextProvider;

        public EfCoreRepository(IDbContextProvider<TDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        public IAsyncQueryableExecuter AsyncExecuter => EfCoreAsyncQueryableExecuter.Instance;

        protected Task<TDbContext> GetDbContextAsync() => _dbContextProvider.GetDbContextAsync();

        protected async Task<DbSet<TEntity>> GetDbSetAsync() => (await GetDbContextAsync()).Set<TEntity>();

        public virtual async Task<IQueryable<TEntity>> GetQueryableAsync() => (await GetDbSetAsync()).AsQueryable();

        /// <summary>The query with every navigation of the entity included.</summary>
        public virtual async Task<IQueryable<TEntity>> WithDetailsAsync()
        {
            var dbContext = await GetDbContextAsync();
            IQueryable<TEntity> query = dbContext.Set<TEntity>();
            // ABP's repository adds no includes here unless a default details function is
            // configured for the entity; this stub includes every navigation found in the model.
            foreach (var navigation in dbContext.Model.FindEntityType(typeof(TEntity))!.GetNavigations())
            {
                query = query.Include(navigation.Name);
            }
            return query;
        }

        private Task<IQueryable<TEntity>> QueryAsync(bool includeDetails) => includeDetails ? WithDetailsAsync() : GetQueryableAsync();

        public virtual async Task<List<TEntity>> GetListAsync(bool includeDetails = false, CancellationToken cancellationToken = default)
            => await (await QueryAsync(includeDetails)).ToListAsync(cancellationToken);

        public virtual async Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = false, CancellationToken cancellationToken = default)
            => await (await QueryAsync(includeDetails)).Where(predicate).ToListAsync(cancellationToken);

        public virtual async Task<TEntity?> FindAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = true, CancellationToken cancellationToken = default)
            => await (await QueryAsync(includeDetails)).Where(predicate).SingleOrDefaultAsync(cancellationToken);

        public virtual async Task<TEntity?> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default)
            => await (await GetQueryableAsync()).FirstOrDefaultAsync(predicate, cancellationToken);

        /// <summary>
        /// With includeDetails false, ABP calls DbSet.FindAsync, which also returns tracked
        /// entities not yet saved; this stub always runs a query, so an entity that was added but
        /// not saved is not found.
        /// </summary>
        public virtual async Task<TEntity?> FindAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default)
            => await (await QueryAsync(includeDetails)).FirstOrDefaultAsync(e => e.Id!.Equals(id), cancellationToken);

        public virtual async Task<TEntity> GetAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default)
            => await FindAsync(id, includeDetails, cancellationToken) ?? throw new EntityNotFoundException(typeof(TEntity), id);

        public virtual async Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var dbContext = await GetDbContextAsync();
            // Ids come from Guid.NewGuid here, whereas ABP's repository takes them from its
            // IGuidGenerator.
            EntityHelper.TrySetGuidId(entity, Guid.NewGuid);
            var saved = (await dbContext.Set<TEntity>().AddAsync(entity, cancellationToken)).Entity;
            await SaveIfAsync(dbContext, autoSave, cancellationToken);
            return saved;
        }

        public virtual async Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            foreach (var entity in entities)
            {
                await InsertAsync(entity, false, cancellationToken);
            }
            await SaveIfAsync(await GetDbContextAsync(), autoSave, cancellationToken);
        }

        /// <summary>A tracked entity needs nothing: its changes are found when saving.</summary>
        public virtual async Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var dbContext = await GetDbContextAsync();
            if (dbContext.Entry(entity).State == EntityState.Detached)
            {
                dbContext.Update(entity);
            }
            await SaveIfAsync(dbContext, autoSave, cancellationToken);
            return entity;
        }

        public virtual async Task UpdateManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            foreach (var entity in entities)
            {
                await UpdateAsync(entity, false, cancellationToken);
            }
            await SaveIfAsync(await GetDbContextAsync(), autoSave, cancellationToken);
        }

        public virtual async Task DeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var dbContext = await GetDbContextAsync();
            dbContext.Set<TEntity>().Remove(entity);
            await SaveIfAsync(dbContext, autoSave, cancellationToken);
        }

        public virtual async Task DeleteAsync(TKey id, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            var entity = await FindAsync(id, false, cancellationToken);
            if (entity != null)
            {
                await DeleteAsync(entity, autoSave, cancellationToken);
            }
        }

        public virtual async Task DeleteManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
        {
            foreach (var entity in entities.ToList())
            {
                await DeleteAsync(entity, false, cancellationToken);
            }
            await SaveIfAsync(await GetDbContextAsync(), autoSave, cancellationToken);
        }

        private static async Task SaveIfAsync(DbContext dbContext, bool autoSave, CancellationToken cancellationToken)
        {
            if (autoSave)
            {
                await dbContext.SaveChangesAsync(cancellationToken);
            }
        }
    }

    public class AbpDbContextRegistrationOptions
    {
        internal bool AddDefaultRepositoriesForAllEntities { get; private set; }

        public AbpDbContextRegistrationOptions AddDefaultRepositories(bool includeAllEntities = false)
        {
            // includeAllEntities is ignored: this stub registers a repository for every DbSet
            // entity with an IEntity<> key, whereas ABP without that flag registers them only for
            // aggregate roots.
            AddDefaultRepositoriesForAllEntities = true;
            return this;
        }
    }

    public static class AbpEfCoreServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the DbContext over SQLite (connection string "Default") and a default repository
        /// for each of its DbSet entities.
        /// </summary>
        public static IServiceCollection AddAbpDbContext<TDbContext>(this IServiceCollection services, Action<AbpDbContextRegistrationOptions>? optionsBuilder = null)
            where TDbContext : DbContext
        {
            var options = new AbpDbContextRegistrationOptions();
            optionsBuilder?.Invoke(options);
            // The database is always SQLite here, with the connection string named Default; ABP
            // resolves the connection string and the provider through its own options.
            services.AddTransient(sp => new DbContextOptionsBuilder<TDbContext>()
                .UseSqlite(sp.GetRequiredService<IConfiguration>().GetConnectionString("Default"))
                .Options);
            services.TryAddTransient<TDbContext>();
            services.TryAddTransient<IDbContextProvider<TDbContext>, UnitOfWorkDbContextProvider<TDbContext>>();
            if (options.AddDefaultRepositoriesForAllEntities)
            {
                foreach (var property in typeof(TDbContext).GetProperties())
                {
                    if (!property.PropertyType.IsGenericType || property.PropertyType.GetGenericTypeDefinition() != typeof(DbSet<>))
                    {
                        continue;
                    }
                    var entityType = property.PropertyType.GetGenericArguments()[0];
                    var keyType = entityType.GetInterfaces()
                        .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEntity<>))?.GetGenericArguments()[0];
                    if (keyType == null)
                    {
                        continue;
                    }
                    var implementation = typeof(EfCoreRepository<,,>).MakeGenericType(typeof(TDbContext), entityType, keyType);
                    // Only IRepository<TEntity, TKey> is registered; ABP also registers the
                    // read-only, basic and key-less repository interfaces.
                    services.TryAddTransient(typeof(IRepository<,>).MakeGenericType(entityType, keyType), implementation);
                }
            }
            return services;
        }
    }

    [DependsOn(typeof(AbpDddDomainModule))]
    public class AbpEntityFrameworkCoreModule : AbpModule
    {
    }
}
