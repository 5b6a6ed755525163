/// <summary>
/// Contract for values blended between start and end keys by a curve, the current time and the
/// keys' frame times.
/// </summary>
public interface SsInterpolatable
{
	SsInterpolatable GetInterpolated(SsCurveParams curve, float time, SsInterpolatable startValue, SsInterpolatable endValue, int startTime, int endTime);

	SsInterpolatable Interpolate(SsCurveParams curve, float time, SsInterpolatable startValue, SsInterpolatable endValue, int startTime, int endTime);
}
