// Stand-in for HSBColor: hue/saturation/brightness (hue 0..1, wrapping) to RGB colour, alpha 1.
using System;
using UnityEngine;

public static class HSBColor
{
	public static Color ConvertToColor(float h, float s, float b)
	{
		s = Math.Clamp(s, 0f, 1f);
		b = Math.Clamp(b, 0f, 1f);
		float hh = (h - (float)Math.Floor(h)) * 6f;
		int sector = (int)hh % 6;
		float f = hh - (float)Math.Floor(hh);
		float p = b * (1f - s), q = b * (1f - s * f), t = b * (1f - s * (1f - f));
		switch(sector) {
		case 0: return new Color(b, t, p, 1f);
		case 1: return new Color(q, b, p, 1f);
		case 2: return new Color(p, b, t, 1f);
		case 3: return new Color(p, q, b, 1f);
		case 4: return new Color(t, p, b, 1f);
		default: return new Color(b, p, q, 1f);
		}
	}
}
