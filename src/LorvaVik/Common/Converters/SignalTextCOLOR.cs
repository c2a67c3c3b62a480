/*
 * Picks a text colour for an integer signal value by comparing it with thresholds measured in
 * steps of 100/31: red below 8 steps, yellow between 8 and 15 steps, and green above 15.
 */
using System;
using Xamarin.Forms;
using INT = System.Int32;

namespace LorvaVik.Common.Converters
{
    class SignalTextCOLOR : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter
                              , System.Globalization.CultureInfo culture)
        {

            // 100/31 is about 3.226, so the cut-offs are about 25.8 and 48.4. For example, 25
            // gives red, 30 gives yellow and 50 gives green.
            float TsignalScale = (float)100.0 / 31;
            // This unboxes, so value must be a boxed Int32. Any other boxed type throws.
            INT IntValue = (INT)value;
            if (IntValue < 8 * TsignalScale)
            {
                return Color.Red;
            }
            else if (IntValue > 8 * TsignalScale && IntValue < 15 * TsignalScale)
            {
                return Color.Yellow;
            }
            else if (IntValue > 15 * TsignalScale)
            {
                return Color.FromHex("02EB02");
            }
            else
                return Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter
                                , System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }


    }
}
