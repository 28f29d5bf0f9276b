// Stand-in for Mathfx (interpolation helpers): unclamped Lerp and eased variants.
using System;

public static class Mathfx
{
	public static float Lerp(float start, float end, float value) { return (1f - value) * start + value * end; }
	public static float Hermite(float start, float end, float value) { return Lerp(start, end, value * value * (3f - 2f * value)); }
	public static float Sinerp(float start, float end, float value) { return Lerp(start, end, (float)Math.Sin(value * Math.PI * 0.5)); }
	public static float Coserp(float start, float end, float value) { return Lerp(start, end, 1f - (float)Math.Cos(value * Math.PI * 0.5)); }
}
