/*
 * Splits a string of back-to-back JSON objects into one substring per top-level object, found
 * lazily by counting braces. JsonCollection only holds the string and hands a fresh enumerator to
 * each foreach. The enumerator keeps the start and length of the current object and resumes its
 * scan right after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tuple = System.Tuple<int, int>;

namespace IT.Evvorix.GarbeVik.Business.Helpers
{
    public class JsonCollection : IEnumerable<string>
    {
        private string _data;
        public JsonCollection(string s)
        {
            _data = s;
        }

        public IEnumerator<string> GetEnumerator()
        {
            return new JsonCollectionEnumerator(_data);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new JsonCollectionEnumerator(_data);
        }
    }

    public class JsonCollectionEnumerator : IEnumerator<string>
    {
        private string _data;
        /// <summary>
        /// Start index and length of the current object. It is null before the first MoveNext,
        /// after Reset, and once the end is reached.
        /// </summary>
        Tuple _currentJsonIdx;
        public JsonCollectionEnumerator(string s)
        {
            _data = s;
            _currentJsonIdx = null;
        }

        public string Current
        {
            get
            {
                if (this._currentJsonIdx == null)
                {
                    return null;
                }
                return _data.Substring(_currentJsonIdx.Item1, _currentJsonIdx.Item2);
            }
        }

        object IEnumerator.Current { get { return Current; } }

        public void Dispose()
        {
            _data = null;
            _currentJsonIdx = null;
        }

        /// <summary>
        /// Returns false on an empty string, or when the text after the last object holds no
        /// complete object. A null string throws when it is first scanned.
        /// </summary>
        public bool MoveNext()
        {
            if (_currentJsonIdx == null)
            {
                _currentJsonIdx = FindJsonStartAndLen(_data);
            }
            else
            {
                int newIdx = _currentJsonIdx.Item1 + _currentJsonIdx.Item2;
                _currentJsonIdx = FindJsonStartAndLen(_data, newIdx);
            }
            if (_currentJsonIdx == null)
            {
                return false;
            }
            return true;
        }

        public void Reset()
        {
            _currentJsonIdx = null;
        }

        /// <summary>
        /// For {"a":{"b":1}}{"c":2} the brace count goes 1, 2, 1, 0 and the method returns (0, 13).
        /// The next call starts at 13 and returns (13, 7). The call after that starts at 20, the
        /// string length, and returns null.
        /// </summary>
        private Tuple FindJsonStartAndLen(String data, int bytesToSkip = 0)
        {
            //find idx json start
            if (bytesToSkip > data.Length)
            {
                throw new ArgumentException();
            }
            int totBrackets = 0;
            int jsonStart = -1;
            for (int pos = bytesToSkip; pos < data.Length; pos++)
            {
                char currChar = data[pos];
                // Only the scan from index 0, the first one, demands an opening brace first; later
                // text between objects is skipped.
                if ((pos == 0) && (currChar != '{'))
                {
                    throw new FormatException("Not a json collection");
                }
                switch (currChar)
                {
                    case '{':
                        if (totBrackets == 0)
                        {
                            jsonStart = pos;
                        }
                        totBrackets++;
                        break;
                    case '}':
                        // A closing brace seen while no object is open is ignored.
                        if (totBrackets != 0)
                        {
                            totBrackets--;
                            if (totBrackets == 0)
                            {
                                int jsonLen = pos - jsonStart + 1;
                                return new Tuple(jsonStart, jsonLen);
                            }
                        }
                        break;
                }
            }
            //not found
            return null;
        }
    }
}
