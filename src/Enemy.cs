/*
 * Animates the enemy sprite: it bobs up and down forever, and Attack(count) plays a timed sequence
 * of frames with a sound effect. The bob tween pauses while the object is disabled and resumes
 * when it is enabled again. Disabling the object also stops a running attack.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Enemy : MonoBehaviour
{

	[SerializeField] private SpriteRenderer mySp;
	[SerializeField] private Transform myTrans;
	[SerializeField] private Sprite normalSp;
	[SerializeField] private Sprite stanceSp;
	[SerializeField] private Sprite attackSp1;
	[SerializeField] private Sprite attackSp2;


	void Start ()
	{
		mySp.sprite = normalSp;
		// Moves 0.16 up from the current Y over 1.6 s, then back, looping forever (-1).
		myTrans.DOMoveY (0.16f, 1.6f).SetRelative ().SetLoops (-1, LoopType.Yoyo);
	}

	void OnEnable ()
	{
		myTrans.DOPlay ();
	}

	/// <summary>
	/// Stopping by name only works because Attack starts the coroutine with its string name.
	/// </summary>
	void OnDisable ()
	{
		myTrans.DOPause ();
		StopCoroutine ("AttackMove");
	}


	/// <summary>
	/// Only counts 2 and 3 animate; any other value starts a coroutine that ends at once.
	/// </summary>
	public void Attack (int count)
	{	
		StartCoroutine ("AttackMove", count);
	}

	/// <summary>
	/// Count 2 takes 0.6 s (stance, attack1, attack2). Count 3 takes 0.8 s, adding one more attack1
	/// frame before returning to the normal sprite.
	/// </summary>
	IEnumerator AttackMove (int count)
	{	
		switch (count) {		
		case 2:
			mySp.sprite = stanceSp;
			yield return new WaitForSeconds (0.2f);
			mySp.sprite = attackSp1;
			yield return new WaitForSeconds (0.2f);
			GameManager.Instance.EnemySE ();
			mySp.sprite = attackSp2;
			yield return new WaitForSeconds (0.2f);
			mySp.sprite = normalSp;
			break;
		case 3:
			mySp.sprite = stanceSp;
			yield return new WaitForSeconds (0.2f);
			mySp.sprite = attackSp1;
			yield return new WaitForSeconds (0.2f);
			mySp.sprite = attackSp2;
			GameManager.Instance.EnemySE ();
			yield return new WaitForSeconds (0.2f);
			mySp.sprite = attackSp1;
			yield return new WaitForSeconds (0.2f);
			mySp.sprite = normalSp;
			break;
				
		}
		
		
	}


}
