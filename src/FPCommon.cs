using System;
using UnityEngine;

public static class FPCommon
{
    // Three spellings of the degree/radian factors are in use.
    public const float toRad = Mathf.Deg2Rad;
    public const float deg2Rad = Mathf.Deg2Rad;
    public const float rad2Deg = Mathf.Rad2Deg;

    /// <summary>
    /// Given an angle (in radians) compute the Sin of it. If it's close to 0 or 1, round it.
    /// Helps computations to seem more "clean."
    /// </summary>
    public static float GetCleanSin(float angleRad)
    {
        float sin = Mathf.Sin(angleRad);
        // This also snaps values near -1, since Round(-0.9996) is -1.
        if (Mathf.Abs(sin - Mathf.Round(sin)) < 0.001f)
        {
            sin = Mathf.Round(sin);
        }
        return sin;
    }

    /// <summary>
    /// Given an angle (in radians) compute the Cos of it. If it's close to 0 or 1, round it.
    /// Helps computations to seem more "clean."
    /// </summary>
    public static float GetCleanCos(float angleRad)
    {
        float cos = Mathf.Cos(angleRad);
        if (Mathf.Abs(cos - Mathf.Round(cos)) < 0.001f)
        {
            cos = Mathf.Round(cos);
        }
        return cos;
    }

    /// <summary>
    /// Given an angle (in radians) compute the Sin and Cos of it. If it's close to 0 or 1, round it.
    /// Helps computations to seem more "clean."
    /// </summary>
    public static void GetCleanSinCos(float angleRad, out float sin, out float cos)
    {
        sin = Mathf.Sin(angleRad);
        cos = Mathf.Cos(angleRad);
        // Both values are rounded together only when one of them is near 0. This keeps the pair
        // consistent on an axis, for example (0, -1) at π, while leaving off-axis angles
        // untouched.
        if (Mathf.Abs(sin) < 0.001f || Mathf.Abs(cos) < 0.001f)
        {
            sin = Mathf.Round(sin);
            cos = Mathf.Round(cos);
        }
    }

    /// <summary>
    /// Round a value to the nearest quantum that is within 0.001 of 
    /// the initialValue. Otherwise, initialValue is returned.
    /// </summary>
    public static float RoundToQuantumWithinErrorThreshold(float initialValue, float quantum)
    {
        return RoundToQuantumWithinErrorThreshold(initialValue, quantum, 0.001f);
    }

    /// <summary>
    /// Round a value to the nearest quantum that is within <paramref name="errorThreshold"/> of 
    /// the initialValue. Otherwise, initialValue is returned.
    /// </summary>
    public static float RoundToQuantumWithinErrorThreshold(float initialValue, float quantum, float errorThreshold)
    {
        float roundResult = Mathf.Round(initialValue / quantum) * quantum;
        // A value already exactly on a quantum falls through and is returned unchanged. Example:
        // 0.4999 with quantum 0.5 is off by 0.0001, which is under 0.001, so it returns 0.5.
        if (0 < Mathf.Abs(roundResult - initialValue) &&
            Mathf.Abs(roundResult - initialValue) < errorThreshold)
        {
            return roundResult;
        }
        else
        {
            return initialValue;
        }
    }

    /// <summary>
    /// Returns the <see cref="DateTime"/> for `right now`, including the Local TimeZone information, if it can be obtained, with fallbacks
    /// </summary>
    public static DateTime GetCurrentDateTime(out bool gotDateTime, out bool gotLocalTimeZone)
    {
        DateTime currentDateTime = new DateTime();

        gotDateTime = false;
        gotLocalTimeZone = false;

        // First fallback (can throw exception)
        if (!gotDateTime)
        {
            try
            {
                currentDateTime = DateTime.Now; // will include Kind = Local and its corresponding TimeZone info
                gotDateTime = true;
                gotLocalTimeZone = true;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("{1}.GetCurrentDateTime() failed to get current DateTime via DateTime.Now " +
                    "due to thrown exception of type {2}{0}Message: {3}{0}{0}StackTrace:{0}{4}",
                    Environment.NewLine, typeof(FPCommon).FullName, ex.GetType().FullName, ex.Message, ex.StackTrace));

                gotDateTime = false;
                gotLocalTimeZone = false;
            }
        }

        // Second fallback (can throw exception)
        if (!gotDateTime)
        {
            try
            {
                // Building the local time by hand avoids DateTime.Now, which just threw. This path
                // depends only on UTC ticks and the older TimeZone API.
                currentDateTime = new DateTime(DateTime.UtcNow.Ticks, DateTimeKind.Utc);
                TimeZone localTimeZone = TimeZone.CurrentTimeZone;
                currentDateTime = localTimeZone.ToLocalTime(currentDateTime); // will return Kind = Local
                gotDateTime = true;
                gotLocalTimeZone = true;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("{1}.GetCurrentDateTime() failed to get current DateTime " +
                    "via DateTime.UtcNow.Ticks, DateTimeKind.Utc and TimeZone.CurrentTimeZone " +
                    "due to thrown exception of type {2}{0}Message: {3}{0}{0}StackTrace:{0}{4}",
                    Environment.NewLine, typeof(FPCommon).FullName, ex.GetType().FullName, ex.Message, ex.StackTrace));

                gotDateTime = false;
                gotLocalTimeZone = false;
            }
        }

        // Third fallback (can throw exception)
        if (!gotDateTime)
        {
            try
            {
                currentDateTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.Local); // will return Kind = Unspecified
                gotDateTime = true;
                gotLocalTimeZone = true;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("{1}.GetCurrentDateTime() failed to get current DateTime " +
                    "via TimeZoneInfo.ConvertTimeFromUtc using DateTime.UtcNow and TimeZoneInfo.Local " +
                    "due to thrown exception of type {2}{0}Message: {3}{0}{0}StackTrace:{0}{4}",
                    Environment.NewLine, typeof(FPCommon).FullName, ex.GetType().FullName, ex.Message, ex.StackTrace));

                gotDateTime = false;
                gotLocalTimeZone = false;
            }
        }

        // Fourth fallback; can't get local time zone. Set DateTime to current UTC, which has Kind = Utc
        if (!gotDateTime)
        {
            try
            {
                // Last resort: the value stays in UTC, so callers must check gotLocalTimeZone
                // before showing it as local time.
                currentDateTime = DateTime.UtcNow;
                gotDateTime = true;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("{1}.GetCurrentDateTime() failed to get current DateTime via DateTime.UtcNow " +
                    "due to thrown exception of type {2}{0}Message: {3}{0}{0}StackTrace:{0}{4}",
                    Environment.NewLine, typeof(FPCommon).FullName, ex.GetType().FullName, ex.Message, ex.StackTrace));

                gotDateTime = false;
                gotLocalTimeZone = false;
            }
        }

        return currentDateTime;
    }
}
