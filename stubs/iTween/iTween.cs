// Stand-in for the iTween animation library: every tween jumps straight to its end value when called,
// so no tween is ever running. Hash keys are read without regard to case, as the game mixes "isLocal" and "islocal".
using System;
using System.Collections;
using UnityEngine;

public static class iTween
{
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	// Moves to "position", or to the last point of "path".
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Vector3[] path = Get(args, "path") as Vector3[];
		Vector3 position = path != null ? path[path.Length - 1] : (Vector3)Get(args, "position");
		if (IsLocal(args))
		{
			target.transform.localPosition = position;
		}
		else
		{
			target.transform.position = position;
		}
	}

	// Turns to the Euler angles in "rotation".
	public static void RotateTo(GameObject target, Hashtable args)
	{
		Quaternion rotation = Quaternion.Euler((Vector3)Get(args, "rotation"));
		if (IsLocal(args))
		{
			target.transform.localRotation = rotation;
		}
		else
		{
			target.transform.rotation = rotation;
		}
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		target.transform.localScale = (Vector3)Get(args, "scale");
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		target.transform.localScale = scale;
	}

	public static void Stop(GameObject target)
	{
	}

	static object Get(Hashtable args, string key)
	{
		foreach (DictionaryEntry entry in args)
		{
			if (string.Equals(entry.Key as string, key, StringComparison.OrdinalIgnoreCase))
			{
				return entry.Value;
			}
		}
		return null;
	}

	static bool IsLocal(Hashtable args)
	{
		object value = Get(args, "islocal");
		return value != null && (bool)value;
	}
}
