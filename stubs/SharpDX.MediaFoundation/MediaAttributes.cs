// Stand-in for SharpDX.MediaFoundation (no registry serves it): the video capture devices' symbolic links, from Windows' own device list.
using System;
using System.Collections.Generic;

namespace SharpDX.MediaFoundation
{
    public class MediaAttributes : IDisposable
    {
        private readonly Dictionary<Guid, object> _values;

        public MediaAttributes(int initialSize)
        {
            _values = new Dictionary<Guid, object>(initialSize);
        }

        public void Set<T>(Guid key, T value)
        {
            _values[key] = value;
        }

        public T Get<T>(MediaAttributeKey<T> key)
        {
            object value;
            return _values.TryGetValue(key.Guid, out value) ? (T)value : default(T);
        }

        /// <summary>
        /// Lets go of the values; nothing native is held here.
        /// </summary>
        public void Dispose()
        {
            _values.Clear();
        }
    }
}
