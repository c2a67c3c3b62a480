/*
 * Event arguments that carry one object payload. Static helpers read that payload from any
 * EventArgs as a given type and fall back to a default when it cannot be read.
 */
using System;

namespace UEventPools
{
    public class UEPElementEventArgs : EventArgs
    {
        private object _param;

        public UEPElementEventArgs(object d)
        {
            _param = d;
        }

        public object Param
        {
            get { return _param; }
            private set { _param = value; }
        }

        public static String GetStringValueFromEventArg(EventArgs e)
        {
            String ret = "";
            // A non-matching argument type or a null payload both give an empty string.
            UEPElementEventArgs newE = e as UEPElementEventArgs; 
            if(newE != null)
                if(newE.Param != null)
                    ret = newE.Param.ToString();

            return ret;
        }
        public static int GetIntValueFromEventArg(EventArgs e)
        {
            // int.MinValue marks failure, but a null payload converts to 0. Only a
            // non-UEPElementEventArgs argument, unparsable text or an out-of-range value such as
            // "3000000000" gives int.MinValue.
            int ret = int.MinValue;
            UEPElementEventArgs newE = e as UEPElementEventArgs; 
            try
            {
                ret = Convert.ToInt32(newE.Param);
                return ret;
            }
            catch
            {
                return ret;
            }
        }
        public static uint GetUIntValueFromEventArg(EventArgs e)
        {
            // Failure returns 0, so it cannot be told apart from a real zero, and a negative value
            // fails.
            uint ret = 0;
            UEPElementEventArgs newE = e as UEPElementEventArgs; 
            try
            {
                ret = Convert.ToUInt32(newE.Param);
                return ret;
            }
            catch
            {
                return ret;
            }
        }
        public static float GetFloatValueFromEventArg(EventArgs e)
        {
            float ret = 0;
            UEPElementEventArgs newE = e as UEPElementEventArgs; 
            try
            {
                // Strings are parsed with the current culture, so "1,5" and "1.5" may read
                // differently. The double is then narrowed to float.
                ret = (float)Convert.ToDouble(newE.Param);
                return ret;
            }
            catch
            {
                return ret;
            }
        }
        public static double GetDoubleValueFromEventArg(EventArgs e)
        {
            double ret = 0;
            UEPElementEventArgs newE = e as UEPElementEventArgs; 
            try
            {
                ret = Convert.ToDouble(newE.Param);
                return ret;
            }
            catch
            {
                return ret;
            }
        }
        public static bool GetBoolValueFromEventArg(EventArgs e)
        {
            bool ret = false;
            UEPElementEventArgs newE = e as UEPElementEventArgs; 
            try
            {
                // Text must be "true" or "false" in any letter case. "1" as text fails and gives
                // false, while a numeric 1 gives true.
                ret = Convert.ToBoolean(newE.Param);
                return ret;
            }
            catch
            {
                return ret;
            }
        }        
    }
}
