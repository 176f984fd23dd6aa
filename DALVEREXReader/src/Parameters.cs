/*
 * Holds one entity's parsed fields in file order as null, int, double or string, with typed
 * getters that throw on a value of the wrong kind.
 */
using System;
using System.Collections.Generic;

namespace DALVEREXReader
{
    public class Parameters
    {
        private List<object> data = new List<object>();

        public void Add(object what)
        {
            data.Add(what);
        }
        public int Count
        {
            get { return data.Count; }
        }

        public object this[int idx]
        {
            get
            {
                return data[idx];
            }
        }
        /// <summary>
        /// An empty field reads as 0; an index past the end throws.
        /// </summary>
        public int GetInt(int idx)
        {
            object o = data[idx];
            if (o == null)
                return 0;
            if (o is int)
                return (int)o;
            throw new System.Exception("GetInt(...) => value is not an integer");
        }
        /// <summary>
        /// A missing or empty field gives _default; only a present value of another type throws.
        /// </summary>
        public int GetInt(int idx, int _default)
        {
            if (idx >= data.Count)
                return _default;
            object o = data[idx];
            if (o == null)
                return _default;
            if (o is int)
                return (int)o;
            throw new System.Exception("GetInt(...) => value is not an integer");
        }
        /// <summary>
        /// A field written without a decimal point is stored as int and throws here.
        /// </summary>
        public double GetReal(int idx)
        {
            object o = data[idx];
            if (o == null)
                return 0.0;
            if (o is double)
                return (double)o;
            throw new System.Exception("GetReal(...) => value is not a real");
        }
        /// <summary>
        /// An empty field is null, not a string, so it throws.
        /// </summary>
        public string GetString(int idx)
        {
            object o = data[idx];
            if (o is string)
                return (string)o;
            throw new System.Exception("GetString(...) => value is not a string");
        }
    }
}
