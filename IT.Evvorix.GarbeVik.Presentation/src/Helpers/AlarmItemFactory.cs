/*
 * Turns an integer bit mask into a list of alarm items, with one item for each alarm enum value
 * whose bits overlap the mask, each stamped with the current local time.
 */
using System;
using IT.Evvorix.GarbeVik.Presentation.ViewModels;
using IT.Evvorix.GarbeVik.Presentation.Enums;
using System.Collections.Generic;
using IT.Evvorix.GarbeVik.Presentation.Models;

namespace IT.Evvorix.GarbeVik.Presentation.Helpers {
    public static class AlarmItemFactory
    {
        public static List<AlarmItem> CreateAlarms(int bitMask)
        {
            List<AlarmItem> rval = new List<AlarmItem>();
            foreach (AlarmsTypeEnum alarmType in Enum.GetValues(typeof(AlarmsTypeEnum)))
            {
                int v = (int)alarmType;
                // A value matches if it shares any bit with the mask, so a zero-valued member
                // never matches; e.g. mask 5 matches members valued 1 and 4 but not 2.
                if ((bitMask & v) != 0)
                {
                    AlarmItem item = new AlarmItem();
                    item.Id = alarmType;
                    item.Date = DateTime.Now;
                    rval.Add(item);
                }
            }
            return rval;
        }
    }
}
