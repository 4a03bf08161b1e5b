// Stand-in for NGUI: widgets keep their alpha, sprite name, fill and text; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public float alpha = 1f;
}

public class UISprite : UIWidget
{
	public string spriteName;
	float fill = 1f;

	public float fillAmount { get => fill; set => fill = value < 0f ? 0f : value > 1f ? 1f : value; }
}

public class UILabel : UIWidget
{
	public string text;
}

// When enabled, fades its widget's alpha from `from` to `to` over duration seconds, then stops.
public class TweenAlpha : MonoBehaviour
{
	public float from = 1f, to = 0f, duration = 1f;
	float start;

	void OnEnable ()
	{
		start = Time.time;
	}

	void Update ()
	{
		float k = Mathf.Min (1f, (Time.time - start) / duration);
		GetComponent<UIWidget> ().alpha = from + (to - from) * k;
		if (k >= 1f)
			enabled = false;
	}
}
