/*
 * A plain record of a user, a message text and a date-time, kept in public fields.
 */
using System;

namespace PrireRia.Parm
{
    public class ActivityItem
    {
        public string User;
        public string Message;
        public DateTime Date;
    }
}
