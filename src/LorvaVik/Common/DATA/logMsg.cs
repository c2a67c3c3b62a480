/*
 * Holds one log entry: a level string, a timestamp and the message text. The constructor sets all
 * three, and each stays settable afterwards.
 */
using System;

namespace LorvaVik.Common.DATA
{
    public class logMsg
    {
        public logMsg(string _level, DateTime now, string _v)
        {
            level = _level;
            Dt = now;
            Text = _v;
        }
        public  string level { get; set; }
        public  DateTime Dt { get; set; }
        public  string Text { get; set; }
    }
}
