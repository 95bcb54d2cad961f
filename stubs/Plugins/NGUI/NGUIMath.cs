// Stand-in for the NGUI 2.x math helpers: the springs, stepped a millisecond at a time as NGUI does
// (in closed form).
using System;
using UnityEngine;

public static class NGUIMath
{
	/// <summary>From moved towards to by a spring of this strength over deltaTime (at most 1 s).</summary>
	public static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		int ms = Mathf.RoundToInt(Mathf.Min(deltaTime, 1f) * 1000f);
		return to + (from - to) * (float)Math.Pow(1f - Mathf.Clamp01(0.001f * strength), ms);
	}

	/// <summary>The distance a velocity covers over deltaTime (at most 1 s) while it is damped; the velocity is left damped.</summary>
	public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
	{
		int ms = Mathf.RoundToInt(Mathf.Min(deltaTime, 1f) * 1000f);
		float factor = 1f - strength * 0.001f, left = (float)Math.Pow(factor, ms);
		Vector3 offset = velocity * (0.06f * (1f - left) / (1f - factor));
		velocity = velocity * left;
		return offset;
	}
}
