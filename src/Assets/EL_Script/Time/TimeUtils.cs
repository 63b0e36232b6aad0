/*
 * Static helpers that format whole seconds or float seconds as clock strings, turning negative
 * input into zero.
 */
using UnityEngine;
using System;

public class TimeUtils
{
	public static String secondsToMMSS( int totalSeconds )
	{
		if( totalSeconds < 0 )
		{
			return "00:00";
		}

		TimeSpan ts = new TimeSpan( 0, 0, totalSeconds );

		int ss = ts.Seconds;
		// Only the Minutes and Seconds parts are used, so hours drop out: 3725 seconds (1:02:05)
		// gives "02:05".
		int mm = ts.Minutes;
		
		return String.Format("{0,0:d2}", mm ) + ":" + String.Format("{0,0:d2}", ss);
	}

	public static String secondsToHMMSS( int totalSeconds )
	{
		if( totalSeconds < 0 )
		{
			return "0:00:00";
		}
		
		TimeSpan ts = new TimeSpan( 0, 0, totalSeconds );
		
		int ss = ts.Seconds;
		int mm = ts.Minutes;
		// Days are not shown, so 90000 seconds (25 hours) gives "1:00:00".
		int hh = ts.Hours;
		
		return String.Format("{0,0:d1}", hh ) + ":" + String.Format("{0,0:d2}", mm ) + ":" + String.Format("{0,0:d2}", ss);
	}

	public static String FloatTimeToMMSSxx(float time)
	{
		if (time < 0)
		{
			time = 0.0f;
		}
		if (time > 5999.99f)
		{
			time = 5999.99f;
		}

		// Truncates to hundredths before splitting: 75.678 becomes 75.67, giving min 1 and sec
		// 15.67, or "01:15.67". The 5999.99 cap keeps minutes at two digits.
		time = (float)Math.Floor(time * 100) / 100;

		int min = (int) (time/60.0f);
		float sec = time - min*60;

		return String.Format("{0:00}:{1:00.00}", min, sec);
	}

    public static string FloatTimeToSSxx(float time, bool isRoundUp = false)
    {
        time = Mathf.Max(time, 0.0f);

        if( isRoundUp )
        {
            // Rounding up gives 3.451 as "03.46", while the default floor gives "03.45".
            time = (float)Math.Ceiling(time * 100) / 100;
        }
        else
        {
            time = (float)Math.Floor(time * 100) / 100;
        }

        return String.Format("{0:00.00}", time);
    }
}
