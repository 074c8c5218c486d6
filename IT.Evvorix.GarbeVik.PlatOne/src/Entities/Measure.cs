using System;

namespace IT.Evvorix.GarbeVik.PlatOne.Entities
{
    /// <summary>
    /// One reading of a sensor or register: its id, when it was taken and its value, a float or a
    /// string.
    /// </summary>
    public class Measure
    {
        public int Id { get; }
        public DateTime Time { get; }
        public object Value { get; }

        public Measure(int id, DateTime time, string value)
        {
            Id = id;
            Time = time;
            Value = value;
        }

        public Measure(int id, DateTime time, float value)
        {
            Id = id;
            Time = time;
            Value = value;
        }
    }
}
