/*
 * Lazily creates one shared instance per type T and hands it out; Handler uses it to reuse one
 * import service across calls.
 */
using System;

namespace Telvorix.Analir.OnPremises.Integra.Importacao.Utils
{
    /// <summary>
    /// cria single instance.
    /// </summary>
    public class Singleton<T> where T: class, new()
    {
        private static T instance;

        /// <summary>
        /// Cria instancia class generic.
        /// </summary>
        public static T Instance()
        {
            lock (typeof(T))
            {
                // The null check runs under the lock, so concurrent first calls still create one
                // instance.
                if (instance is null)
                {
                    instance = Activator.CreateInstance<T>();
                }
            }
            return instance;
        }
    }
}
