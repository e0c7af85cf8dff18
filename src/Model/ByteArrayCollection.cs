using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CCCT.Model
{
    /// <summary>
    /// An ordered list of byte arrays, the commands of a card file, that can be joined into one
    /// file. Null parts are left out, so a command that is not to be written can be added as null.
    /// </summary>
    public class ByteArrayCollection : IEnumerable<byte[]>
    {
        private readonly List<byte[]> _parts = new List<byte[]>();

        public int Count
        {
            get
            {
                return _parts.Count;
            }
        }

        public void Add(byte[] part)
        {
            if (part != null)
            {
                _parts.Add(part);
            }
        }

        /// <summary>
        /// All parts joined in the order they were added; an empty collection gives an empty array.
        /// </summary>
        public byte[] GetConcatenated()
        {
            return _parts.SelectMany(part => part).ToArray();
        }

        public IEnumerator<byte[]> GetEnumerator()
        {
            return _parts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
