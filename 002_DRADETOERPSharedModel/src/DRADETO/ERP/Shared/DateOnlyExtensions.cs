/*
 * Converts between DateOnly and DateTime, nullable or not. A DateOnly becomes midnight with an
 * unspecified Kind, a DateTime loses its time of day, and null stays null.
 */
namespace DRADETO.ERP.Shared;

public static class DateOnlyExtensions
{
	public static DateTime? ToDateTime(this DateOnly? src)
	{
		return src == null ? null : src.Value.ToDateTime(TimeOnly.MinValue);
	}

	public static DateTime ToDateTime(this DateOnly src)
	{
		return src.ToDateTime(TimeOnly.MinValue);
	}

	public static DateOnly? ToDateOnly(this DateTime? src)
	{
		return src == null ? null : DateOnly.FromDateTime(src.Value);
	}

	public static DateOnly ToDateOnly(this DateTime src)
	{
		return DateOnly.FromDateTime(src);
	}
}
