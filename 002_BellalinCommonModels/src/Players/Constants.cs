using System;
using System.Globalization;

namespace Bellalin.Common.Models.Players
{
	/// <summary>
	/// Dates and languages shared by the saved player data. Save versions are seconds since
	/// BaseDate and dates (e.g. day stats) are days since BaseDate, both in UTC unless marked
	/// locale-specific.
	/// </summary>
	public static class Constants
	{
		public static readonly DateTime BaseDate = new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// The languages a player can pick; a save stores one as its index plus one in 5 bits, so
		/// the order is fixed and at most 31 fit.
		/// </summary>
		public static readonly CultureInfo[] SupportedCultures = new[]
		{
			CultureInfo.GetCultureInfo("en-US"),
			CultureInfo.GetCultureInfo("ar-AE"),
			CultureInfo.GetCultureInfo("cs-CZ"),
			CultureInfo.GetCultureInfo("da-DK"),
			CultureInfo.GetCultureInfo("de-DE"),
			CultureInfo.GetCultureInfo("es-ES"),
			CultureInfo.GetCultureInfo("fi-FI"),
			CultureInfo.GetCultureInfo("fr-FR"),
			CultureInfo.GetCultureInfo("hu-HU"),
			CultureInfo.GetCultureInfo("it-IT"),
			CultureInfo.GetCultureInfo("ja-JP"),
			CultureInfo.GetCultureInfo("ko-KR"),
			CultureInfo.GetCultureInfo("nl-NL"),
			CultureInfo.GetCultureInfo("nn-NO"),
			CultureInfo.GetCultureInfo("pl-PL"),
			CultureInfo.GetCultureInfo("pt-BR"),
			CultureInfo.GetCultureInfo("ro-RO"),
			CultureInfo.GetCultureInfo("ru-RU"),
			CultureInfo.GetCultureInfo("sv-SE"),
			CultureInfo.GetCultureInfo("th-TH"),
			CultureInfo.GetCultureInfo("tr-TR"),
			CultureInfo.GetCultureInfo("uk-UA"),
			CultureInfo.GetCultureInfo("zh-CN"),
			CultureInfo.GetCultureInfo("zh-HK")
		};

		/// <summary>
		/// The platform's or system's language when it is supported; null otherwise.
		/// </summary>
		public static CultureInfo DefaultCulture { get; private set; }

		public static void SetDefaultCulture(string cultureName)
		{
			DefaultCulture = null;
			for (int i = 0; i < SupportedCultures.Length; i++)
			{
				if (string.Equals(SupportedCultures[i].Name, cultureName, StringComparison.OrdinalIgnoreCase))
				{
					DefaultCulture = SupportedCultures[i];
					break;
				}
			}
		}

		/// <summary>
		/// The current time as a save version.
		/// </summary>
		public static uint Now()
		{
			return ConvertTimeToUint(DateTime.UtcNow);
		}

		public static uint ConvertTimeToUint(DateTime time)
		{
			double seconds = (time.ToUniversalTime() - BaseDate).TotalSeconds;
			return seconds <= 0 ? 0u : (uint)Math.Min(seconds, uint.MaxValue);
		}

		public static DateTime ConvertUintToDateTime(uint time)
		{
			return BaseDate.AddSeconds(time);
		}

		/// <summary>
		/// Days since BaseDate, in UTC.
		/// </summary>
		public static int Today()
		{
			return (int)(DateTime.UtcNow - BaseDate).TotalDays;
		}

		/// <summary>
		/// Days since BaseDate by the local calendar, so a new day starts at local midnight.
		/// </summary>
		public static int TodayLocaleSpecific()
		{
			return (int)(DateTime.Now.Date - BaseDate.Date).TotalDays;
		}
	}
}
