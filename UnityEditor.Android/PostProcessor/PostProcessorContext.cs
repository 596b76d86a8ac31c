/*
 * A string-keyed store of boxed values shared between post-processing steps. Set adds or
 * overwrites, Get casts and wraps any failure, and TryGet reports a missing key through its return
 * value.
 */
using System;
using System.Collections.Generic;

namespace UnityEditor.Android.PostProcessor
{
    internal class PostProcessorContext
    {
        /// <summary>
        /// Gets a value in the context data.
        /// </summary>
        /// <typeparam name="T">Type of the value.</typeparam>
        /// <param name="key">The key of the Value.</param>
        /// <returns>Data from the context. Throws, if the key is missing or cannot cast it to type.</returns>
        public T Get<T>(string key)
        {
            try
            {
                // Unboxing must match the stored type exactly. After Set("X", 5), Get<int>("X")
                // works, but Get<long>("X") fails the cast and lands in the catch below.
                return (T)_data[key];
            }
            catch (Exception e)
            {
                // The new exception carries the key and the original exception's text in its
                // message, not as InnerException.
                throw new Exception(String.Format("Failure while accessing {0} value\n{1}", key, e));
            }
        }

        /// <summary>
        /// Tries to get a value in the context data. Does not throw, if the key is missing.
        /// </summary>
        /// <typeparam name="T">Type of the value.</typeparam>
        /// <param name="key">The key of the Value.</param>
        /// <param name="value">Data from the context. Default, if its missing.</param>
        public bool TryGet<T>(string key, out T value)
        {
            bool containsData = _data.TryGetValue(key, out object v);

            // Only a missing key avoids an exception here; a stored value of another type still
            // throws from the cast.
            if (containsData)
                value = (T)v;
            else
                value = default;

            return containsData;
        }

        /// <summary>
        /// Sets or overrides a value in the context.
        /// </summary>
        /// <typeparam name="T">Type of the value.</typeparam>
        /// <param name="key">The key of the Value.</param>
        /// <param name="value">The value to store.</param>
        public void Set<T>(string key, T value)
        {
            _data[key] = value;
        }

        private Dictionary<string, System.Object> _data = new Dictionary<string, System.Object>();
    }
}
