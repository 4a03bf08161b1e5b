/*
 * Keeps pooled beams, the groups that move them, and smoke effects, and lays out the beam field
 * row by row. ResetPazzle fills one row, taking three EnemyBeam slots. It picks two or three
 * distinct random lanes, makes each beam a colored beam or an item beam, hides the row's unused
 * slots and launches the matching mover. The numbers counter then moves on, wrapping through 12
 * rows. Because of that indexing, pooledObjectList needs 36 entries and pooledObjectsList needs
 * 12. The other methods act on single beams by pool index for the tap handling in
 * PlayPazzleManager, or on every beam when a wave or game ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class BeamPool : MonoBehaviour
{
	[SerializeField]
	private PlayPazzleManager pazzleManager;

	[SerializeField]
	private Transform myTrans;
	[SerializeField]
	private int number;	//出力数
	[SerializeField]
	private GameObject prefab;	
	[SerializeField]
	private List<EnemyBeam> pooledObjectList = new List<EnemyBeam>();
	[SerializeField]
	private float[] posiY;	//場のタテ

	[SerializeField]
	private List<Beams> pooledObjectsList = new List<Beams>();
	[SerializeField]
	private int numbers;
	[SerializeField]
	private GameObject prefabs;

	[SerializeField]
	private Sprite[] colors;
	[SerializeField]
	private int[] colorTypes;
	[SerializeField]
	private int maxColor;
	[SerializeField]
	private Sprite[] items;
	[SerializeField]
	private List<Smoke> pooledSmokeList = new List<Smoke>();

	private void Start ()
	{
	}

	public void ResetPazzle (bool delay)
	{
		int count = UnityEngine.Random.Range (2, 4);	//2 ~ 3
		List<int> lists = new List<int> (count);
		int pos;
		// Row `numbers` uses slots numbers*3 to numbers*3+2. Example: row 4 uses slots 12, 13 and
		// 14.
		int num = numbers * 3;

		for (int i = 0; i < 3; i++) {
			if (count > i) {
				// Picks random lanes until it finds one not yet used in this row, so posiY needs
				// at least three entries or this loop never ends.
				while (true) {
					pos = UnityEngine.Random.Range (0, posiY.Length);

					if (lists.Contains (pos)) {
						continue;
					} else {
						lists.Add (pos);
						// number counts placed beams. Once OnDisable has reset it to 1, the 64th
						// beam placed after that is the first item beam.
						if (number % 64 == 0) {
							//64本ごとにアイテム設置
							int itemType = UnityEngine.Random.Range (0, 3);
							pooledObjectList [num + i].OnItemBeam (itemType, posiY [pos], items [itemType]);
						} else {
							// maxColor comes from colorTypes for the current wave in MoveStart, so
							// colors needs at least that many sprites.
							int colorType = UnityEngine.Random.Range (0, maxColor);	//ビームの色判定
							pooledObjectList [num + i].OnPazzleBeam (colorType, posiY [pos], colors [colorType]);
						}
						number++;
						break;
					}
				}
			} else {
				if (pooledObjectList [num + i].gameObject.activeSelf)
					//nullエラー回避
					pooledObjectList [num + i].gameObject.SetActive (false);
			}
		}
	
		if (delay)
			//ビームの移動
			pooledObjectsList [numbers].OnDelayMove ();
		else
			pooledObjectsList [numbers].OnMove ();

		// Example: after row 11 the counter returns to 0, and the next call reuses slots 0 to 2.
		++numbers;
		if (numbers == 12)
			numbers = 0;
	}

	//スタート
	public void MoveStart ()
	{
		// Sets the color count for the wave and moves the pool to the enemy's x position. It then
		// queues eight rows, each with a delayed move.
		maxColor = colorTypes [pazzleManager.waveNum];
		myTrans.positionX (GameManager.Instance.enemyPosiX);
		for (int i = 0; i < 8; i++)
			ResetPazzle (true);
	}

	//時を止める
	public void MoveStop ()
	{
		foreach (Beams obj in pooledObjectsList)
			obj.OnMovePause ();
	}

	//時動き出す
	public void MoveResume ()
	{
		foreach (Beams obj in pooledObjectsList)
			obj.OnMoveResume ();
	}
	
	//タップ時にビームさんを揺らす
	public void OnShake (int num)
	{
		pooledObjectList [num].OnShake ();
	}

	public int GetItemNum (int num)
	{
		return pooledObjectList [num].itemNum;
	}
	
	//指定線を引く
	public void OnDrawLine (int previous, int next)
	{
		EnemyBeam previous_obj = pooledObjectList [previous];
		EnemyBeam next_obj = pooledObjectList [next];
		// A line is drawn only when the earlier beam in the chain is still showing.
		if (previous_obj.gameObject.activeSelf) {
			previous_obj.OnDraw (next_obj.transform.position);
			next_obj.OnShake ();
		}
	}

	//指定線を消す
	public void OnBlowLine (int num)
	{
		if (pooledObjectList [num].gameObject.activeSelf) {
			pooledObjectList [num].OnBlow ();
		}
	}

	//指定ビームを消す
	public void OnPazzleBurst (int num)
	{
		if (pooledObjectList [num].gameObject.activeSelf) {
			pooledObjectList [num].OnBurst ();
			OnSmoke (pooledObjectList [num].myTrans.position);
		}
	}
	
	//指定ビームを飛ばす
	public void OnPazzleSnap (int num)
	{
		if (pooledObjectList [num].gameObject.activeSelf) {
			pooledObjectList [num].OnSnap ();
		}
	}
	
	//指定ビーム消す
	public void OnPazzleBursts (int[] nums)
	{
		// Started by name so that bursts can be spaced out over frames.
		StartCoroutine ("OnBurstBeams", nums);
	}
	
	//指定ビーム消す
	private IEnumerator OnBurstBeams (int[] nums)
	{
		foreach (int num in nums) {
			if (pooledObjectList [num].gameObject.activeSelf) {
				GameManager.Instance.BurstSE ();
				pooledObjectList [num].OnBurst ();
				OnSmoke (pooledObjectList [num].myTrans.position);
				// The 0.05 s gap is waited only after an active beam, so inactive indexes are
				// skipped with no delay.
				yield return new WaitForSeconds (0.05f);
			}
		}
	}

	//全てのビーム消す
	public void OnPlayerAllPazzleBursts ()
	{
		foreach (EnemyBeam obj in pooledObjectList) {
			if (obj.gameObject.activeSelf) {
				GameManager.Instance.BurstSE ();
				obj.OnBurst ();
				OnSmoke (obj.myTrans.position);
			}
		}
	}
	
	//全てのビーム消す
	public void OnAllPazzleBursts ()
	{
		// Unlike OnPlayerAllPazzleBursts, this stops all movement first and plays no sound.
		MoveStop ();
		foreach (EnemyBeam obj in pooledObjectList) {
			if (obj.gameObject.activeSelf) {
				obj.OnBurst ();
				OnSmoke (obj.myTrans.position);
			}
		}
	}
	
	//非アクティブな煙さんを指定座標でアクティブ化するヨ
	private void OnSmoke (Vector3 vec)
	{
		//煙さん達の中の非アクティブな煙さんの座標を指定するよ
		foreach (Smoke smoke in pooledSmokeList) {
			// Uses the first inactive smoke. If every smoke is active, no smoke is shown.
			if (!smoke.gameObject.activeSelf) {
				smoke.SetActivePosition (vec);
				break;
			}
		}
	}

	//リスタートする時に、別プールのビームも消して画面リセット
	private void OnDisable ()
	{
		// PlayPazzleManager disables this component between waves and when a game ends. That
		// resets the counters, so the next MoveStart starts again at row 0.
		number = 1;
		numbers = 0;
		
		foreach (Beams obj in pooledObjectsList)
			obj.OnEndReset ();
		foreach (EnemyBeam obj in pooledObjectList)
			obj.gameObject.SetActive (false);
	}
}
