/*
 * Static helpers that turn raw values into display values: a hex string into a colour, a date
 * string into a localized month-day label, a remaining duration into a localized countdown, and a
 * duration into a gem count. Unit words come from NGUILocalization, so the labels follow the
 * current language.
 */
using UnityEngine;

using System.Text;
using System.Globalization;

public static class CommonUtility
{
	/// <summary>
	/// Hex 값으로 색상을 만드는 메소드.<br></br>
	/// Hex 색상표에서 색상을 보고 넣을 때<br></br>
	/// Hex 값은 #RRGGBB 혹은 #RRGGBBAA 형식이 된다.<br></br>
	/// ex) C9F9FF, C9F9FFFF, 0xC9F9FF, 0xC9F9FFFF<br></br>
	/// </summary>
	public static Color HexToColor(string hex)
	{
		// Both prefixes are removed wherever they appear, so "#C9F9FF" and "0xC9F9FF" both reduce
		// to "C9F9FF" before the fixed-offset parsing.
		hex = hex.Replace("0x", "");
		hex = hex.Replace("#", "");
		byte a = 255;
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		// Alpha stays 255 unless exactly eight digits remain; fewer than six digits makes
		// Substring throw.
		if(hex.Length == 8)
			a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);

		// Color32 converts implicitly to Color, scaling each byte by 1/255, so C9 (201) becomes
		// about 0.79.
		return new Color32(r, g, b, a);
	}

	public static string ChangeDateSet(string dateString)
	{
		System.DateTime dateObject = System.DateTime.Parse(dateString);

		StringBuilder stringBuilder = new StringBuilder();
		// The " 00" format pads to two digits with a leading space, so March 5 gives "03", the
		// month word, " 05", then the day word.
		return stringBuilder.Append(dateObject.Month.ToString("00")).Append(NGUILocalization.GetValue("month")).Append(dateObject.Day.ToString(" 00")).Append(NGUILocalization.GetValue("day")).ToString();
	}

	/// <summary>
	/// remaining time
	/// </summary>
	/// <param name="timeSpan">datetime.timespan</param>
	/// <param name="addString">"" or "후"</param>
	/// <returns></returns>
	public static string RemainingTime(System.TimeSpan timeSpan, string addString = "")
	{
		StringBuilder stringBuilder = new StringBuilder();
		// Only the two largest units appear, so 1 day 3 hours 20 minutes gives "1", the day word,
		// " 03", then the hour word; a zero or negative span gives "00" seconds.
		if(timeSpan.TotalSeconds <= 0)
			stringBuilder.Append("00").Append(NGUILocalization.GetValue("second"));
		else if(timeSpan.Days > 0)
			stringBuilder.Append(timeSpan.Days).Append(NGUILocalization.GetValue("day")).Append(timeSpan.Hours.ToString(" 00")).Append(NGUILocalization.GetValue("hour"));
		else if(timeSpan.Hours > 0)
			stringBuilder.Append(timeSpan.Hours.ToString(" 00")).Append(NGUILocalization.GetValue("hour")).Append(timeSpan.Minutes.ToString(" 00")).Append(NGUILocalization.GetValue("minute"));
		else if(timeSpan.Minutes > 0)
			stringBuilder.Append(timeSpan.Minutes.ToString(" 00")).Append(NGUILocalization.GetValue("minute")).Append(timeSpan.Seconds.ToString(" 00")).Append(NGUILocalization.GetValue("second"));
		else
			stringBuilder.Append(timeSpan.Seconds.ToString(" 00")).Append(NGUILocalization.GetValue("second"));

		if("".Equals(addString))
			return stringBuilder.ToString();

		return stringBuilder.Append(" ").Append(addString).ToString();
	}

	/// <summary>
	/// remaining time
	/// </summary>
	/// <param name="totalTime">int 초계산</param>
	/// <param name="addString">"" or "후"</param>
	/// <returns></returns>
	public static string RemainingTime(int totalTime, string addString)
	{
		StringBuilder stringBuilder = new StringBuilder();
		// Units come from whole seconds, so 3725 gives 3725 / 3600 = 1 hour and 3725 % 3600 / 60 =
		// 2 minutes, shown as " 01" hours " 02" minutes.
		if(totalTime <= 0)
			stringBuilder.Append("00").Append(NGUILocalization.GetValue("second"));
		else if(totalTime / 86400 > 0)
			stringBuilder.Append(totalTime / 86400).Append(NGUILocalization.GetValue("day")).Append((totalTime % 86400 / 3600).ToString(" 00")).Append(NGUILocalization.GetValue("hour"));
		else if(totalTime / 3600 > 0)
			stringBuilder.Append((totalTime / 3600).ToString(" 00")).Append(NGUILocalization.GetValue("hour")).Append((totalTime % 3600 / 60).ToString(" 00")).Append(NGUILocalization.GetValue("minute"));
		else if(totalTime > 60)
			stringBuilder.Append((totalTime / 60).ToString(" 00")).Append(NGUILocalization.GetValue("minute")).Append((totalTime % 60).ToString(" 00")).Append(NGUILocalization.GetValue("second"));
		else
			stringBuilder.Append(totalTime.ToString(" 00")).Append(NGUILocalization.GetValue("second"));

		if("".Equals(addString))
			return stringBuilder.ToString();

		return stringBuilder.Append(" ").Append(addString).ToString();
	}

	/// <summary>
	/// 남은시간을 보석으로 나타내줌
	/// </summary>
	/// <param name="timeSpan">datetime.timespan</param>
	/// <returns>return to gem amount</returns>
	public static int GemForRemainderTime(System.TimeSpan timeSpan)
	{
		// One gem per minute, rounded by Convert.ToInt32 to the nearest integer with halves going
		// to even, so both 90 seconds and 150 seconds give 2.
		return System.Convert.ToInt32(timeSpan.TotalSeconds / 60d);
	}
}
