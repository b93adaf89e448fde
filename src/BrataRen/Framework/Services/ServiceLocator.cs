using System;
using System.Collections.Generic;
using System.Reflection;

namespace BrataRen.Framework.Services
{
    /// <summary>
    /// Holds the game's services, each registered under the interfaces it is asked for.
    /// </summary>
    public class ServiceLocator
    {
        private static ServiceLocator instance;

        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        private readonly List<object> ordered = new List<object>();

        public static ServiceLocator Instance
        {
            get { return instance ?? (instance = new ServiceLocator()); }
        }

        /// <summary>
        /// Registers the service under each given type (its own type when none is given) and
        /// calls its Awake.
        /// </summary>
        public T Register<T>(T i_service, params Type[] i_types)
        {
            foreach (Type type in i_types.Length > 0 ? i_types : new[] { typeof(T) })
            {
                services[type] = i_service;
            }
            ordered.Add(i_service);
            (i_service as IService)?.Awake();
            return i_service;
        }

        public T GetService<T>()
        {
            object service;
            return services.TryGetValue(typeof(T), out service) ? (T)service : default(T);
        }

        public bool HasService<T>()
        {
            return services.ContainsKey(typeof(T));
        }

        /// <summary>
        /// Fills the [ServiceDependency] fields of every registered service, then starts each in
        /// the order they were registered.
        /// </summary>
        public void StartServices()
        {
            foreach (object service in ordered)
            {
                for (Type type = service.GetType(); type != null; type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var dependency = field.GetCustomAttribute<ServiceDependencyAttribute>();
                        object value;
                        if (dependency != null && services.TryGetValue(dependency.ServiceType, out value))
                        {
                            field.SetValue(service, value);
                        }
                    }
                }
            }
            foreach (object service in ordered.ToArray())
            {
                (service as IService)?.Start();
            }
        }

        /// <summary>
        /// Destroys every service, last registered first, and empties the locator.
        /// </summary>
        public static void Shutdown()
        {
            if (instance == null)
            {
                return;
            }
            for (int i = instance.ordered.Count - 1; i >= 0; --i)
            {
                (instance.ordered[i] as IService)?.Destroy();
            }
            instance = null;
        }
    }
}
