using UnityEngine;

namespace Pooling
{
    /// <summary>
    /// Wraps the pooled item inside a container.
    /// </summary>
    /// <typeparam name="T">The type of object being pooled.</typeparam>
    public class ObjectPoolContainer<T>
    {
        /// <summary>
        /// Whether the pooled item is in use or not.
        /// </summary>
        public bool Used { get; private set; }

        /// <summary>
        /// Sets the pooled item as used.
        /// </summary>
        public void Consume()
        {
            // Consume and Release only flip the flag and never touch Item. Calling either twice
            // equals calling it once.
            Used = true;
        }

        /// <summary>
        /// The pooled item.
        /// </summary>
        public T Item { get; set; }

        /// <summary>
        /// Marks the pooled item as unused.
        /// </summary>
        public void Release()
        {
            Used = false;
        }
    }
}
