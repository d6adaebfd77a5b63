// Stand-in for the iTween plug-in, not served by any registry: the two MoveTo forms that Main calls,
// a straight line in game time that ends exactly at the target.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {

	private Hashtable args;
	private float elapsed;
	private Vector3? from;

	/// <summary>
	/// Reads "x", "y", "time" and "delay"; only the axes given move.
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args) {
		target.AddComponent<iTween>().args = args;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) {
		MoveTo(target, new Hashtable { { "x", position.x }, { "y", position.y }, { "z", position.z }, { "time", time } });
	}

	void Update() {
		if (from == null && elapsed < Get("delay", 0)) {
			elapsed += Time.deltaTime;
			return;
		}
		if (from == null) {
			from = transform.position;
			elapsed = 0;
		}
		elapsed += Time.deltaTime;
		float t = Math.Min(1, elapsed / Get("time", 1));
		transform.position = new Vector3(Lerp("x", from.Value.x, t), Lerp("y", from.Value.y, t), Lerp("z", from.Value.z, t));
		if (t >= 1)
			Destroy(this);
	}

	float Get(string key, float otherwise) {
		return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : otherwise;
	}

	float Lerp(string axis, float start, float t) {
		return t >= 1 ? Get(axis, start) : start + (Get(axis, start) - start) * t;
	}
}
