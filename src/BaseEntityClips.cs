/*
 * Null-safe helpers that read an AnimationClip's name or length for subclass assets.
 */
using UnityEngine;


namespace Melretec.EKP
{
	public abstract class BaseEntityClips : ScriptableObject
	{
		protected static string GetName(AnimationClip clip)
		{
			if (!clip)
			{
				return string.Empty;
			}
			return clip.name;
		}

		protected static float GetLength(AnimationClip clip, float @default = 0)
		{
			if (!clip)
			{
				// A missing clip yields the caller's fallback, which is zero unless given.
				return @default;
			}
			return clip.length;
		}
	}




}
