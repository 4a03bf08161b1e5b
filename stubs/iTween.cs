// Stand-in for iTween: MoveTo moves an object's x and y linearly over "time" seconds, then sends
// the "oncomplete" message to that object where it has that method.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear
	}

	Hashtable args;
	Vector3 from;
	float start;

	public static Hashtable Hash (params object[] args)
	{
		var h = new Hashtable ();
		for (int i = 0; i + 1 < args.Length; i += 2)
			h [args [i]] = args [i + 1];
		return h;
	}

	public static void MoveTo (GameObject target, Hashtable args)
	{
		var t = target.AddComponent<iTween> ();
		t.args = args;
		t.from = target.transform.position;
		t.start = Time.time;
	}

	void Update ()
	{
		float k = Mathf.Min (1f, (Time.time - start) / (float)args ["time"]);
		transform.position = new Vector3 (from.x + ((float)args ["x"] - from.x) * k, from.y + ((float)args ["y"] - from.y) * k, from.z);
		if (k < 1f)
			return;
		Destroy (this);
		if (args ["oncomplete"] is string method)
			gameObject.SendMessage (method);
	}
}
