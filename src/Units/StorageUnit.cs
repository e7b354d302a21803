/*
 * Turns a byte count into text with one decimal place and a localized binary unit, stepping by
 * powers of 1024 up to the TiB unit.
 */
using CarTracking.Resources;
using System;

namespace CarTracking.Units
{
    public static class StorageUnit
    {
        public static string Format(long sizeByte)
        {
            double sizeFormat;
            string unit;

            // Zero and negative counts also land here. For 1536 bytes, this test fails and the
            // next passes, giving 1536 / 1024 = 1.5 KiB.
            if (sizeByte < Math.Pow(2, 10))
            {
                unit = AppResources.Byte;
                sizeFormat = sizeByte;
            }
            else if (sizeByte < Math.Pow(2, 20))
            {
                unit = AppResources.KiByte;
                sizeFormat = sizeByte / Math.Pow(2, 10);
            }
            else if (sizeByte < Math.Pow(2, 30))
            {
                unit = AppResources.MiByte;
                sizeFormat = sizeByte / Math.Pow(2, 20);
            }
            else if (sizeByte < Math.Pow(2, 40))
            {
                unit = AppResources.GiByte;
                sizeFormat = sizeByte / Math.Pow(2, 30);
            }
            else
            {
                unit = AppResources.TiByte;
                sizeFormat = sizeByte / Math.Pow(2, 40);
            }

            // N1 uses the current culture's digit grouping and decimal separator.
            return string.Format("{0:N1} {1}", sizeFormat, unit);
        }
    }
}
