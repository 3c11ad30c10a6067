// Stands in for the ABP packages Volo.Abp.EventBus (local) and Volo.Abp.EventBus.Distributed
// (delivered in process: the message broker is a host that is not rebuilt here).
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.EventBus
{
    public interface IEventHandler
    {
    }

    public interface ILocalEventHandler<in TEvent> : IEventHandler
    {
        Task HandleEventAsync(TEvent eventData);
    }

    public interface IDistributedEventHandler<in TEvent> : IEventHandler
    {
        Task HandleEventAsync(TEvent eventData);
    }

    /// <summary>The handler classes found while the services were registered.</summary>
    public class EventHandlerTypeList
    {
        public HashSet<Type> Types { get; } = new();
    }

    /// <summary>Calls every handler of the event's type or of a base type of it, resolved from the given services.</summary>
    public static class EventHandlerInvoker
    {
        public static async Task InvokeAsync(IServiceProvider serviceProvider, Type handlerInterface, Type eventType, object eventData)
        {
            foreach (var handlerType in serviceProvider.GetRequiredService<EventHandlerTypeList>().Types.ToList())
            {
                foreach (var handled in handlerType.GetInterfaces()
                             .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == handlerInterface
                                         && i.GetGenericArguments()[0].IsAssignableFrom(eventType)))
                {
                    var handler = serviceProvider.GetRequiredService(handlerType);
                    var method = handled.GetMethod("HandleEventAsync")!;
                    // The first handler that throws stops the rest here; ABP runs every handler
                    // and throws the collected exceptions afterwards.
                    try
                    {
                        await (Task)method.Invoke(handler, new[] { eventData })!;
                    }
                    catch (TargetInvocationException e) when (e.InnerException != null)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
        }
    }

    public class AbpEventBusModule : AbpModule
    {
        /// <summary>Collects the handler classes that the modules registered by convention.</summary>
        public override void PostConfigureServices(ServiceConfigurationContext context)
        {
            var handlers = new EventHandlerTypeList();
            foreach (var descriptor in context.Services.Where(d => !d.IsKeyedService && d.ImplementationType != null))
            {
                if (typeof(IEventHandler).IsAssignableFrom(descriptor.ImplementationType))
                {
                    handlers.Types.Add(descriptor.ImplementationType!);
                }
            }
            context.Services.AddSingleton(handlers);
        }
    }
}

namespace Volo.Abp.EventBus.Local
{
    public interface ILocalEventBus
    {
        Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class;
        Task PublishAsync(Type eventType, object eventData);
    }

    public class LocalEventBus(IServiceProvider serviceProvider) : ILocalEventBus, ITransientDependency
    {
        public Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class => PublishAsync(typeof(TEvent), eventData);

        /// <summary>
        /// Handlers run at once, while ABP's local bus by default waits for the current unit of
        /// work to complete before it delivers.
        /// </summary>
        public Task PublishAsync(Type eventType, object eventData)
            => EventHandlerInvoker.InvokeAsync(serviceProvider, typeof(ILocalEventHandler<>), eventType, eventData);
    }
}

namespace Volo.Abp.EventBus.Distributed
{
    public interface IDistributedEventBus
    {
        Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class;
    }

    public class DistributedEventBus(IServiceProvider serviceProvider) : IDistributedEventBus, ITransientDependency
    {
        public Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class
            => EventHandlerInvoker.InvokeAsync(serviceProvider, typeof(IDistributedEventHandler<>), typeof(TEvent), eventData);
    }
}
