/*
 * Moves a pooled beam object toward the player after a delay and then hides it. OnDelayMove
 * schedules OnMove, which shows the object, triggers an enemy attack and tweens the parent's X to
 * the player's X. When the tween finishes, OnResetPosition reports to the pool and hides the beam.
 * OnEndReset instead cancels any pending move and kills the tween, so the pool is not notified.
 */
using UnityEngine;

using DG.Tweening;

public class Beams : MonoBehaviour
{
	/*************
	 
	 [外部でセットするパブリック変数]
	 
	 *************/
	/*
	 * ID
	 */
	[SerializeField]
	public int id;
	/*
	 * 初期値
	 */
	[SerializeField]
	private bool init;
	/*
	 * スピード
	 */
	[SerializeField]
	private float speed;
	/*
	 * ディレイ
	 */
	[SerializeField]
	private float delay;
	/*
	 * プールクラス
	 */
	[SerializeField]
	private BeamPool beamPool;
	
	/*
	 * オブジェクトの親
	 */
	[SerializeField]
	private Transform myTrans;
	
	/*
	 * ディレイ移動
	 */
	public void OnDelayMove()
	{
		// The delay is scaled by id only on the first call, e.g. delay 0.5 and id 3 give 1.5 s;
		// later calls reuse 1.5.
		if (init) {
			init = false;
			delay *= id;
		}
		Invoke("OnMove", delay);
	}
	
	/*
	 * 移動
	 */
	public void OnMove()
	{
		gameObject.SetActive(true);
		SingletonMonoBehaviourFast<GameManager>.Instance.enemy.Attack(2);
		// speed is the tween duration in seconds, not a velocity.
		myTrans.DOMoveX(SingletonMonoBehaviourFast<GameManager>.Instance.playerPosiX, speed).SetEase(Ease.Linear).OnComplete(OnResetPosition);
	}
	
	/*
	 * 移動ポーズ
	 */
	public void OnMovePause()
	{
		myTrans.DOPause();
	}
	/*
	 * 移動リジューム
	 */
	public void OnMoveResume()
	{
		myTrans.DOPlay();
	}
	
	/*
	 * ポジション初期化してその場で消す
	 */
	public void OnEndReset()
	{
		CancelInvoke("OnMove");
		// DOKill stops the tween without completing it, so OnResetPosition does not run.
		myTrans.DOKill();
		myTrans.localPositionX(0);
		gameObject.SetActive(false);
	}
	/*
	 * ポジションを初期化・消す
	 */
	public void OnResetPosition()
	{
		beamPool.ResetPazzle(false);
		myTrans.localPositionX(0);
		gameObject.SetActive(false);
	}
}
