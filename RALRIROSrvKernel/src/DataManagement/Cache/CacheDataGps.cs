using System.Collections.Generic;

namespace RALRIRO.SrvKernel.DataManagement.Cache
{
    /// <summary>
    /// In-memory buffer of GPS rows waiting to be written to the buffer table; the data manager's
    /// lock guards it.
    /// </summary>
    public class CacheDataGps
    {
        private readonly List<string> rows = new List<string>();

        public void Add(string row)
        {
            rows.Add(row);
        }

        public int GetCount()
        {
            return rows.Count;
        }

        public string[] GetArray()
        {
            return rows.ToArray();
        }

        public void Clear()
        {
            rows.Clear();
        }
    }
}
