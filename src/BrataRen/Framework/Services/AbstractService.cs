using System;
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Services
{
    /// <summary>
    /// Base of the services that the ServiceLocator runs: Awake when registered, Start once every
    /// service is registered and its [ServiceDependency] fields are filled, Destroy at shutdown.
    /// </summary>
    public abstract class AbstractService : IService
    {
        protected LogWriter logWriter;

        protected AbstractService(string i_serviceName)
        {
            logWriter = GGLogger.GetLogWriter(i_serviceName ?? GetType().Name);
        }

        public virtual void Awake() { }

        public virtual void Start() { }

        public virtual void Destroy() { }
    }

    /// <summary>
    /// Marks a field that the ServiceLocator fills with the registered service of the given type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ServiceDependencyAttribute : Attribute
    {
        public Type ServiceType { get; private set; }

        public ServiceDependencyAttribute(Type i_serviceType)
        {
            ServiceType = i_serviceType;
        }
    }
}
