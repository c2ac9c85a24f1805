using System;

namespace Alvono.Forms.Interfaces
{
    /// <summary>
    /// Dependency resolver - Builder pattern
    /// </summary>
    public interface IDependencyBuilder : IDisposable
    {
        /// <summary>
        /// Resolve a targeted class
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T Resolve<T>() where T : class;
        /// <summary>
        /// Register a class as it is
        /// </summary>
        /// <typeparam name="T"></typeparam>
        void Register<T>() where T : class;
        /// <summary>
        /// Resolve safe object
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        object Resolve(Type type);
        /// <summary>
        /// Resolve safe object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T ResolveSafe<T>() where T : class;
    }
}
