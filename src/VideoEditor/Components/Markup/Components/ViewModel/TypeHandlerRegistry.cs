/*
 * Keeps one instance per requested type for the life of the process, made with its parameterless
 * constructor on the first Resolve and handed back from then on.
 */
using System;
using System.Collections.Generic;

namespace VideoEditor.Components.Markup.Components.ViewModel
{
    /// <summary>
    /// One shared instance of each service type, made on first use.
    /// </summary>
    public static class TypeHandlerRegistry
    {
        private static readonly Dictionary<Type, object> Handlers = new Dictionary<Type, object>();

        public static T Resolve<T>() where T : class, new()
        {
            // The lock makes the lookup and the add one step, so two threads asking for a new type
            // at once still share one instance.
            lock (Handlers)
            {
                object handler;
                if (!Handlers.TryGetValue(typeof(T), out handler))
                {
                    handler = new T();
                    Handlers.Add(typeof(T), handler);
                }
                return (T)handler;
            }
        }
    }
}
