namespace MShared.Common
{
    /// <summary>
    /// Fixed-capacity byte buffer. Both operators change the cache itself and return it, so a
    /// packet removed through any reference is gone for every holder.
    /// </summary>
    public class Cache
    {
        public Cache(int capacity) => Buffer = new byte[capacity];

        public byte[] Buffer { get; }
        public int Used { get; private set; }
        public int Available => Buffer.Length - Used;

        public void Clear() => Used = 0;

        /// <summary>Appends count bytes of bytes, starting at offset.</summary>
        public static Cache operator +(Cache cache, (byte[] bytes, int offset, int count) data)
        {
            Array.Copy(data.bytes, data.offset, cache.Buffer, cache.Used, data.count);
            cache.Used += data.count;
            return cache;
        }

        /// <summary>Removes length bytes at index and moves what follows down.</summary>
        public static Cache operator -(Cache cache, (int index, int length) range)
        {
            int end = range.index + range.length;
            Array.Copy(cache.Buffer, end, cache.Buffer, range.index, cache.Used - end);
            cache.Used -= range.length;
            return cache;
        }
    }
}
