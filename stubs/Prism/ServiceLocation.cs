// Stand-in for CommonServiceLocator 1.x (Microsoft.Practices.ServiceLocation): the members the client calls.
using System;

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// Unlike the library's IServiceLocator, this stub interface neither extends IServiceProvider
    /// nor declares GetAllInstances.
    /// </summary>
    public interface IServiceLocator
    {
        object GetInstance(Type serviceType, string key);

        TService GetInstance<TService>();

        TService GetInstance<TService>(string key);
    }

    public delegate IServiceLocator ServiceLocatorProvider();

    public static class ServiceLocator
    {
        private static ServiceLocatorProvider _CurrentProvider;

        public static IServiceLocator Current
        {
            get { return _CurrentProvider(); }
        }

        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            _CurrentProvider = newProvider;
        }
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
