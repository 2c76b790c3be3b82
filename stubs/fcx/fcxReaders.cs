// Stand-in for the fcx COM component: the list of attached readers that fcxCore.GetReaders gives.
using System.Collections.Generic;

namespace fcx
{
    public class fcxReaders
    {
        private readonly List<fcxReader> _readers = new List<fcxReader>();

        public int Count
        {
            get { return _readers.Count; }
        }

        public fcxReader this[int index]
        {
            get { return _readers[index]; }
        }

        internal void Add(fcxReader reader)
        {
            _readers.Add(reader);
        }
    }

    public class fcxReader
    {
        public string Name { get; set; }
        public bool SmartCard { get; set; }
    }
}
