/*
 * Picks a Xamarin.Forms background colour for a log level string. FATAL, ERROR and WARN get reds
 * that grow lighter in that order, DEBUG gets light grey, and INFO, TRACE and any other text get
 * white.
 */
using System;
using Xamarin.Forms;

namespace LorvaVik.Common.Converters
{
    class LogColorBackGround : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter
                              , System.Globalization.CultureInfo culture)
        {

            // Matching is exact and case-sensitive, so "error" in lower case falls to the default
            // and gives white.
            if (value is string s)
                switch (s)
                {
                    case "FATAL":
                        return Color.Red;

                    case "ERROR":
                        return Color.LightCoral;

                    case "WARN":
                        return Color.LightPink;
                    case "INFO":
                        return Color.White;
                    case "DEBUG":
                        return Color.LightGray;
                    case "TRACE":
                        return Color.White;
                    default:
                        return Color.White;
                }
            // A null or non-string value gives null instead of a colour.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter
                                ,System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }


    }
}
