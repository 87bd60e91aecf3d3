using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Random picks drawn from the engine's random source (UnityEngine.Random).
/// </summary>
public static class RandomExt {

	public static T Choice<T>(T[] array) {
		return array[Random.Range(0, array.Length)];
	}

	public static T Choice<T>(List<T> list) {
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Both ends are included: RandInt(0, 2) gives 0, 1 or 2.
	/// </summary>
	public static int RandInt(int min, int max) {
		return Random.Range(min, max + 1);
	}

	/// <summary>
	/// Picks a pair with odds proportional to its weight (Second) and returns its First.
	/// </summary>
	public static T WeightedChoice<T>(this List<Pair<T, int>> choices) {
		int total = 0;
		foreach (Pair<T, int> choice in choices) {
			total += choice.Second;
		}
		int r = Random.Range(0, total);
		foreach (Pair<T, int> choice in choices) {
			if (r < choice.Second)
				return choice.First;
			r -= choice.Second;
		}
		return choices[choices.Count - 1].First;
	}
}
