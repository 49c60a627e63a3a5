/*
 * Holds one seeded System.Random shared by every caller, so the same seed gives the same sequence
 * of draws. Before Initialize runs, NextFloat returns 0 and the helpers return their lowest
 * values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class NetworkedRandom {
	static System.Random masterRandom;
	static int _seed;
	static List<float> history = new List<float>();

	public static int seed {
		get {return _seed; }
	}
	public static void Initialize(int initialSeed) {
		_seed = initialSeed;
		masterRandom = new System.Random(seed);
	}

	public static float NextFloat() {
		if (masterRandom == null) {
			return 0;
		}
		return (float)masterRandom.NextDouble();
	}

	public static int Next(int max) {
		// Maps a float in [0,1) to 0..max-1. For example, max 4 and 0.6 give ceil(2.4)-1 = 2, and
		// 0 gives -1, which the clamp raises to 0.
		int r = Mathf.CeilToInt(NextFloat() * max) - 1;
		return Mathf.Clamp(r, 0, Mathf.Abs(r));
	}

	/// <summary>
	/// From min up to max-1, like Random.Range with ints; gives min before Initialize.
	/// </summary>
	public static int Range(int min, int max) {
		return Next(max - min) + min;
	}

	public static void AddFloatToRandomHistory(float f) {
		history.Add(f);
	}

	public static List<int> NumbersFromHat(int minRange, int maxRange, int qtyToPull) {
		// Returns null when more distinct numbers are requested than minRange..maxRange-1 holds.
		// Otherwise it keeps drawing until it has that many distinct values.
		if (qtyToPull > maxRange - minRange) {
			return null;
		}

		List<int> list = new List<int>();
		while (list.Count < qtyToPull) {
			int i = Next(maxRange - minRange) + minRange;
			if (list.Contains(i) == false) {
				list.Add(i);
			}
        }

		return list;
	}

	public static T RandomFrom<T>(this IList<T> list) {
        if (list.Count == 0) {
            return default(T);
        }

		int i = Next(list.Count);
		if (i < 0 || i >= list.Count) {
			Debug.LogError(string.Format("error in randomfrom {0}, i={1}, count={2}",list.ToString(),i,list.Count));
			return default(T);
		}
		return list[i];
	}
	public static T RandomFrom<T>(HashSet<T> hashSet) {
		if (hashSet.Count == 0) {
			return default(T);
		}

		// Copies the set into a list in enumeration order and picks from that list.
		List<T> list = new List<T>();
		foreach (T t in hashSet) {
			list.Add(t);
		}

		return RandomFrom<T>(list);
	}
}
