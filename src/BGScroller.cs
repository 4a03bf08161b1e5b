/*
 * Slides two background transforms right by one shared looping offset, with a repeating invoke of
 * about 60 calls per second. Start saves both starting positions, rescales the tile width and
 * starts the loop. scrollFlag makes repeated StartMove or StopMove calls do nothing.
 */
using UnityEngine;

public class BGScroller : MonoBehaviour
{
	[SerializeField]
	private bool scrollFlag;	//スクロールフラグ
	[SerializeField]
	private float scrollSpeed;
	[SerializeField]
	private float tileSizeX;	
	[SerializeField]
	private Transform myTrans1;
	[SerializeField]
	private Transform myTrans2;
	[SerializeField]
	private Vector3 startPosition1;
	[SerializeField]
	private Vector3 startPosition2;

	private void Start ()
	{
		startPosition1 = myTrans1.position;	//元の座標保存
		startPosition2 = myTrans2.position;	//元の座標保存

		// Example: 630 becomes 2, so the offset wraps every 2 world units.
		tileSizeX = tileSizeX / 315f;	//タイルの横幅割る画面横幅
		StartMove ();
	}

	public void StartMove ()
	{
		if(scrollFlag){
			return;
		}else{
			scrollFlag = true;	
		}

		// The offset comes from Time.time, so where the backgrounds sit does not depend on how
		// many calls ran.
		InvokeRepeating ("BGMove", 0.017f, 0.017f);
	}

	//スクロール止めるためのメソッド
	public void StopMove ()
	{
		if(!scrollFlag){
			return;
		}else{
			scrollFlag = false;	
		}

		CancelInvoke ("BGMove");
	}

	//BGを設定した速度でスクロールさせるメソッド
	private void BGMove ()
	{
		//背景の位置 = 左方向に作るベクトルの計算 ： TILE_SIZE_X
		//Repeatをつかって0 ～ 最大値まで繰り返す
		float offset = Mathf.Repeat (Time.time * scrollSpeed, tileSizeX);
		
		myTrans1.position = startPosition1 + Vector3.right * offset;	//サイズx分ずらす
		myTrans2.position = startPosition2 + Vector3.right * offset;	//苦し紛れの対処
	}
}
