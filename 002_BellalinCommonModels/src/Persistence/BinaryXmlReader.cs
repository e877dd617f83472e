using System.IO;
using System.Runtime.Serialization;

namespace Bellalin.Common.Models.Persistence
{
    /// <summary>
    /// Reads data written by <see cref="BinaryXmlWriter{T}"/> back from xml bytes using a
    /// <see cref="DataContractSerializer"/>.
    /// </summary>
    public sealed class BinaryXmlReader<T>
    {
        /// <summary>
        /// Reads the given xml bytes.
        /// </summary>
        /// <param name="data">The encoded xml bytes.</param>
        /// <returns>The decoded data.</returns>
        public T Read(byte[] data)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var memoryStream = new MemoryStream(data))
            {
                return (T)serializer.ReadObject(memoryStream);
            }
        }
    }
}
