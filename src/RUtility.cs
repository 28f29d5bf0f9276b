using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Shared helpers: frame times set once a frame by StateManager, text field parsing and small random picks.
/// </summary>
public static class RUtility
{
	// Start at one 60 Hz frame so nothing divides by zero before the first update sets them.
	public static float FRAMETIME_GAME = 1f / 60f;
	public static float FRAMETIME_UI = 1f / 60f;

	public const string DIR_SEP = "/";

	/// <summary>
	/// Sets the public field named field of obj from its text form (float in invariant culture, int, bool or enum name).
	/// </summary>
	public static void ReadField(object obj, string field, string value)
	{
		FieldInfo info = obj.GetType().GetField(field);
		if (info == null)
		{
			Debug.Log("UNKNOWN FIELD: " + field);
			return;
		}
		Type t = info.FieldType;
		value = value.Trim();
		object v;
		if (t == typeof(float)) v = float.Parse(value, CultureInfo.InvariantCulture);
		else if (t == typeof(int)) v = int.Parse(value, CultureInfo.InvariantCulture);
		else if (t == typeof(bool)) v = (value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase));
		else if (t.IsEnum) v = Enum.Parse(t, value, true);
		else v = value;
		info.SetValue(obj, v);
	}

	/// <summary>
	/// a at w = 0, b at w = 1.
	/// </summary>
	public static float WeightedAverage(float a, float b, float w)
	{
		return a + (b - a) * w;
	}

	public static bool RandomBool()
	{
		return UnityEngine.Random.value < 0.5f;
	}

	/// <summary>
	/// True with probability p.
	/// </summary>
	public static bool RandomBool(float p)
	{
		return UnityEngine.Random.value < p;
	}

	public static float RandomSign()
	{
		return UnityEngine.Random.value < 0.5f ? -1f : 1f;
	}

	public static Vector2 RandomUnitVector()
	{
		return AngleToVector(UnityEngine.Random.Range(0f, Mathf.PI * 2f));
	}

	public static Vector2 AngleToVector(float rad)
	{
		return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
	}

	/// <summary>
	/// Turns q by up to max_deg in pitch and in yaw, e.g. to spread shots around the aim.
	/// </summary>
	public static Quaternion AngleRandomize(Quaternion q, float max_deg)
	{
		return q * Quaternion.Euler(UnityEngine.Random.Range(-max_deg, max_deg), UnityEngine.Random.Range(-max_deg, max_deg), 0f);
	}

	/// <summary>
	/// The player ship (or one of its parts) and projectiles the player fired open doors; anything else, or null, does not.
	/// </summary>
	public static bool CanObjectOpenDoor(GameObject obj)
	{
		if (obj == null)
		{
			return false;
		}
		if (obj.GetComponentInParent<PlayerShip>() != null)
		{
			return true;
		}
		Projectile proj = obj.GetComponent<Projectile>();
		return proj != null && proj.m_owner != null && proj.m_owner.GetComponent<PlayerShip>() != null;
	}
}
