/*
 * Data contract for one measure carried as JSON with single-letter keys: i for the id, t for the
 * time, v for a float value and s for a string value.
 */
using System.Runtime.Serialization;

namespace IT.Evvorix.GarbeVik.Business.Dto
{
    [DataContract]
    public class MeasureJsonDto
    {
        [DataMember(Name = "i")]
        public int Id
        {
            get;
            set;
        }
        [DataMember(Name = "t")]
        public long Time
        {
            get;
            set;
        }
        [DataMember(Name = "v")]
        public float FloatValue
        {
            get;
            set;
        }
        [DataMember(Name = "s")]
        public string StrValue
        {
            get;
            set;
        }
    }
}
