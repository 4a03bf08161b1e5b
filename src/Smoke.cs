/*
 * One-shot smoke effect. It is placed and activated, plays its clip, then deactivates itself so it
 * can be reused.
 */
using UnityEngine;
using System.Collections;

public class Smoke : MonoBehaviour
{
	[SerializeField] private Animation myAnime;
	[SerializeField] private Transform myTrans;

	public void SetActivePosition (Vector3 vec)
	{
		myTrans.position = vec;
		this.gameObject.SetActive (true);
	}

	void OnEnable ()
	{
		StartCoroutine (AnimationEnd ());
	}

	IEnumerator AnimationEnd ()
	{
		// Waiting one frame end before and after Play lets isPlaying report the started clip
		// before polling begins.
		yield return new WaitForEndOfFrame ();
		myAnime.Play ("smoke");
		yield return new WaitForEndOfFrame ();
		while (myAnime.isPlaying) {
			yield return new WaitForEndOfFrame ();
		}
		this.gameObject.SetActive (false);
	}

}
