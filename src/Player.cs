/*
 * Animates the player character: an endless bob, an attack frame sequence, and reactions to
 * trigger hits. Each hit is passed to the puzzle manager, which decides whether it is fatal. A
 * fatal hit makes the body fall under physics, and OnReset undoes that for the next round.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Player : MonoBehaviour
{

	[SerializeField] private PlayPazzleManager playManager;
	[SerializeField] private bool controlFlag;
	[SerializeField] private SpriteRenderer mySp;
	[SerializeField] private Transform myTrans;
	[SerializeField] private Rigidbody myRigid;
	[SerializeField] private SphereCollider myCollider;
	[SerializeField] private Sprite normalSp;
	[SerializeField] private Sprite stanceSp;
	[SerializeField] private Sprite attackSp1;
	[SerializeField] private Sprite attackSp2;
	[SerializeField] private Sprite snapSp1;
	[SerializeField] private Sprite snapSp2;
	[SerializeField] private Sprite damage1;
	[SerializeField] private Sprite damage2;


	void Start ()
	{
		myTrans.DOMoveY (0.16f, 1.8f).SetRelative ().SetLoops (-1, LoopType.Yoyo);
		mySp.sprite = normalSp;
		myCollider.enabled = true;
	}

	/// <summary>
	/// The other collider's name must be an integer string, since int.Parse throws otherwise. On a
	/// fatal hit the collider is disabled so later hits are ignored until OnReset.
	/// </summary>
	void OnTriggerEnter (Collider other)
	{		
		if (playManager.PlayerDamage (int.Parse (other.name))) {
			StartCoroutine ("Death");
			myCollider.enabled = false;
		} else {
			StartCoroutine ("Damage");
		}
	}
	
	public void Attack ()
	{		
		StartCoroutine ("AttackMove");
	}

	/// <summary>
	/// Runs 0.4 s in total: 0.1 on stance, 0.1 on attack1 and 0.2 on attack2.
	/// </summary>
	IEnumerator AttackMove ()
	{
		mySp.sprite = stanceSp;
		yield return new WaitForSeconds (0.1f);
		mySp.sprite = attackSp1;
		yield return new WaitForSeconds (0.1f);
		mySp.sprite = attackSp2;
		yield return new WaitForSeconds (0.2f);
		mySp.sprite = normalSp;		
	}

	IEnumerator Damage ()
	{
		mySp.sprite = damage1;
		yield return new WaitForSeconds (0.1f);
		mySp.sprite = normalSp;
	}

	/// <summary>
	/// Pauses the bob, then after 0.1 s makes the rigidbody dynamic with gravity so it drops. It
	/// switches to the second damage frame 0.2 s later.
	/// </summary>
	IEnumerator Death ()
	{
		myTrans.DOPause ();
		yield return new WaitForSeconds (0.1f);
		mySp.sprite = damage1;
		myRigid.useGravity = true;
		myRigid.isKinematic = false;
		yield return new WaitForSeconds (0.2f);
		mySp.sprite = damage2;
	}

	/// <summary>
	/// Reverses Death: the body becomes kinematic without gravity, the collider is re-enabled and
	/// the bob resumes.
	/// </summary>
	public void OnReset ()
	{
		mySp.sprite = normalSp;
		myRigid.useGravity = false;
		myRigid.isKinematic = true;
		myCollider.enabled = true;
		myTrans.DOPlay ();
	}

}
