using System;

public static class TimeUtil {
	// Server timestamps are seconds since 1970 (UTC); shown in local time
	public static DateTime FromTimeStampToDateTime(double timestamp) {
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timestamp).ToLocalTime();
	}
}
