/*
 * Treats two measures as equal when their Ids match, ignoring time and value, and hashes the Id to
 * match.
 */
using System.Collections.Generic;
using IT.Evvorix.GarbeVik.PlatOne.Entities;

namespace IT.Evvorix.GarbeVik.Business.Services
{
    public class MeasuresComparer : IEqualityComparer<Measure>
    {
        public bool Equals(Measure x, Measure y)
        {
            return x.Id == y.Id;
        }

        public int GetHashCode(Measure obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
