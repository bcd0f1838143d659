/*
 * Wraps a string-keyed dictionary so rows can be indexed by column name. Reading a missing key
 * throws, while writing adds or replaces.
 */
using System.Collections.Generic;

namespace VelleNix.Common
{
    public class RowDictionary
    {
        Dictionary<string, object> _data = new Dictionary<string, object>();

        public RowDictionary()
        {
        }


        public object this[string index]
        {
            get { return _data[index]; }
            set { _data[index] = value; }
        }


    }
}
