/*
 * Shows one beam sprite at a given Y, tagged either by a number or as "Items" with a stored count,
 * and shakes it on appearance. OnDraw and OnBlow show and hide a line stretched toward a point.
 * OnBurst swaps in a smoke sprite, disables collision and calls OnReset 0.2 s later, which hides
 * the object and restores its sorting order, collider and scale.
 */
using UnityEngine;

using DG.Tweening;

public class EnemyBeam : MonoBehaviour
{
	/*
	 * ビーム
	 */
	[SerializeField]
	private SpriteRenderer mySp;
	/*
	 * 中心
	 */
	[SerializeField]
	private SpriteRenderer center;
	/*
	 * ビーム画像
	 */
	[SerializeField]
	private Sprite sprite1;
	/*
	 * 煙画像
	 */
	[SerializeField]
	private Sprite smoke;
	/*
	 * コライダー
	 */
	[SerializeField]
	private SphereCollider myCollider;
	/*
	 * オブジェクトの親
	 */
	[SerializeField]
	public Transform myTrans;
	/*
	 * 初期値のY座標
	 */
	[SerializeField]
	private float posiY;
	/*
	 * アイテムする時の個数保持
	 */
	[SerializeField]
	public int itemNum;
	/*
	 * レインボービームのライン
	 */
	[SerializeField]
	private Transform myLine;

	
	/*
	 * ベース設置
	 */
	public void OnPazzleBeam(int number, float y, Sprite sp1)
	{
		mySp.sprite = sp1;
		posiY = y;
		myTrans.positionY(y);
		// A tag assigned at runtime must already exist in Unity's tag list, so each number used
		// here needs a defined tag.
		gameObject.tag = number.ToString();
		
		gameObject.SetActive(true);
		OnShake();
	}
	
	public void OnItemBeam(int number, float y, Sprite sp1)
	{
		mySp.sprite = sp1;
		posiY = y;
		myTrans.positionY(y);
		itemNum = number;
		gameObject.tag = "Items";
		
		gameObject.SetActive(true);
		OnShake();
	}
	
	public void OnDraw(Vector3 vec)
	{
		center.enabled = true;
		myLine.gameObject.SetActive(true);
		// Turns the line so its local up axis points at vec.
		myLine.rotation = Quaternion.FromToRotation(Vector3.up, (vec - myLine.position).normalized);
		// The Y scale is the distance times 12.4, e.g. 0.5 units gives 6.2.
		myLine.setScaleY(Vector3.Distance(myLine.position, vec) * 12.4f);
	}
	
	/*
	 * シャット
	 */
	public void OnBlow()
	{
		center.enabled = false;
		myLine.gameObject.SetActive(false);
	}
	
	/*
	 * 揺らす
	 */
	public void OnShake()
	{
		myTrans.DOShakeScale(0.2f, 0.5f, 3, 0);
	}
	
	/*
	 * 煙のアニメーション
	 */
	public void OnBurst()
	{
		myLine.gameObject.SetActive(false);
		mySp.sprite = smoke;
		// This raise is undone by the decrement in OnReset, so each OnBurst should be followed by
		// exactly one OnReset.
		mySp.sortingOrder = mySp.sortingOrder + 1;
		
		myCollider.enabled = false;
		center.enabled = false;
		
		Invoke("OnReset", 0.2f);
	}
	
	/*
	 * レインボービーム用
	 */
	public void OnSnap()
	{
		// The stored Y picks the side, and zero counts as positive, so it goes to 0.4.
		if (posiY >= 0)
			myTrans.positionY(0.4f);
		else
			myTrans.positionY(-0.4f);
		
		OnBurst();
	}
	
	/*
	 * リセット
	 */
	private void OnReset()
	{
		gameObject.SetActive(false);
		mySp.sortingOrder = mySp.sortingOrder - 1;
		myCollider.enabled = true;
		myTrans.setScaleXYZ(1);
	}
}
