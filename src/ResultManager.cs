/*
 * Shows the results and animates the session score being added, frame by frame, to the player's
 * battle points. setLabelText reads level and points from GameManager, records the high score and
 * picks a step size from the score. It then starts one of two coroutines. The normal one also
 * moves the level bar. Each time the bar fills it stops, raises the level and shows the power-up
 * panel, and comfirm starts it again. The level-5 one only counts. ResultEnd stores the new level
 * and power in GameManager and shows the buttons.
 */
using UnityEngine;
using System.Collections;

public class ResultManager : MonoBehaviour
{
		[SerializeField]
		[Multiline]
		private string[] balloonText;
		[SerializeField]
		private GameObject buttons;
		[SerializeField]
		private UISprite balloon;
		[SerializeField]
		private UISprite bar;
		[SerializeField]
		private TweenAlpha balloonAnime;
	
		[SerializeField]
		private GameObject result;
		[SerializeField]
		private GameObject powerUP;
		[SerializeField]
		private UILabel highScoreLabel;
		[SerializeField]
		private UILabel comboLabel;
		[SerializeField]
		private UILabel totalTimeLabel;
		[SerializeField]
		private UILabel scoreLabel;
		[SerializeField]
		private UILabel addscoreLabel;
		[SerializeField]
		private UILabel BPLabel;
		[SerializeField]
		private UILabel remainBPLabel;
		[SerializeField]
		private UILabel balloonLabel;
		[SerializeField]
		private UILabel hpLabel;
		[SerializeField]
		private UILabel timeLabel;
		[SerializeField]
		private UILabel recoveryLabel;
	
		/// <summary>
		/// The fields below are working values for the animation and are not written back until
		/// ResultEnd.
		/// </summary>
		private int nowLevel;
		private int upBP;
		private int nowBP;
		private int remainBP;
		private int enoughExp;
		private int scores;
		private int step;

		private void OnEnable ()
		{
				buttons.SetActive (false);
		}
	
		public void setLabelText (int tTime, int maxcombo, int score)
		{
				//ここでレベルアップの判定行う
				nowLevel = GameManager.Instance.getMyLevel ();
				upBP = score;
				scores = score;
				nowBP = GameManager.Instance.getMyPower ();
				remainBP = GameManager.Instance.getNextLevelPoint ();
				enoughExp = GameManager.Instance.getLevelEnoughEXP (nowLevel);
		
				GameManager.Instance.setHighScore (score);
		
				highScoreLabel.text = string.Format ("{0}pt", GameManager.Instance.getHighScore ());
				comboLabel.text = string.Format ("{0}", maxcombo);
				totalTimeLabel.text = string.Format ("{0}秒", tTime);
				scoreLabel.text = string.Format ("{0}pt", score);
				addscoreLabel.text = string.Format ("+{0}pt", score);
				BPLabel.text = string.Format ("{0}", nowBP);

				// Example: 60000 points move 2000 per frame, 30 steps; 1000 points move 10 per
				// frame, 100 steps.
				if (score >= 50000) {
						step = 2000;
				} else if (score >= 3000) {
						step = 200;
				} else {
						step = 10;
				}


				if (nowLevel != 5) {
						remainBPLabel.text = string.Format ("残り{0}", remainBP);
						// This equals nowBP / enoughExp.
						bar.fillAmount = (nowBP / (enoughExp * 0.1f)) * 0.1f;
						StartCoroutine ("OnScoreAnimation");
				} else {
						remainBPLabel.text = "残り ∞";
						bar.fillAmount = 1f;
						StartCoroutine ("OnScoreAnimationLevelMAX");
				}
		}

		IEnumerator OnScoreAnimation ()
		{
				// After comfirm restarts the coroutine, it waits this second again and carries on
				// from the points still left.
				yield return new WaitForSeconds (1.0f);

				while (upBP >= step) {
						ResultCalc (step);
						yield return new WaitForEndOfFrame ();
				}

				// Moves the remainder smaller than step. e.g. 450 with step 200 moves 200 twice
				// and then 50.
				ResultCalc (upBP % step);
				yield return new WaitForEndOfFrame ();

				ResultEnd ();
		}

		private void ResultCalc (int num)
		{
				//ここでレベルアップの判定行う
		
				addscoreLabel.text = string.Format ("+{0}pt", upBP -= num);	//スコアラベル
				BPLabel.text = (nowBP += num).ToString ();	//トータルBP
		
				remainBPLabel.text = string.Format ("残り{0}", remainBP -= num);	//必要BP
				bar.fillAmount = (nowBP / (enoughExp * 0.1f)) * 0.1f;	//ゲージ
		
				//次のレベルでパワーアップ画面予約する
				if (bar.fillAmount >= 1.0f) {
						StopCoroutine ("OnScoreAnimation");
						++nowLevel;

						if (nowLevel != 5) {
								enoughExp = GameManager.Instance.getLevelEnoughEXP (nowLevel);
								// The points still needed are measured from the running total
								// against the new level's target.
								remainBP = enoughExp - nowBP;
								//演出入れる
								ShowPowerUP ();
						} else {
								ShowPowerUP ();
								remainBPLabel.text = "残り ∞";
								bar.fillAmount = 1f;
						}
				}
		}

		IEnumerator OnScoreAnimationLevelMAX ()
		{
				yield return new WaitForSeconds (1.0f);
		
				while (upBP >= step) {
						ResultCalcLevelMAX (step);
						yield return new WaitForEndOfFrame ();
				}
		
				ResultCalcLevelMAX (upBP % step);
				
				ResultEnd ();
		}

		private void ResultCalcLevelMAX (int num)
		{
				addscoreLabel.text = string.Format ("+{0}pt", upBP -= num);	//スコアラベル
				BPLabel.text = (nowBP += num).ToString ();	//トータルBP
		}

		//パワーアップ画面
		private void ShowPowerUP ()
		{
				powerUP.SetActive (true);

				// Shows each stat before and after the new level, scaled by 25 to show as
				// percentages.
				hpLabel.text = string.Format ("{0}％ → {1}％", GameManager.Instance.getMyMaxHP (nowLevel - 1) * 25f, (GameManager.Instance.getMyMaxHP (nowLevel) * 25f));
				timeLabel.text = string.Format ("{0}秒 → {1}秒", GameManager.Instance.getMyStopTime (nowLevel - 1), GameManager.Instance.getMyStopTime (nowLevel));
				recoveryLabel.text = string.Format ("{0}％ → {1}％", GameManager.Instance.getMyRecovery (nowLevel - 1) * 25f, GameManager.Instance.getMyRecovery (nowLevel) * 25f);
		}

		//パワーアップ画面確認ボタン
		public void comfirm ()
		{
				powerUP.SetActive (false);
			
				if (nowLevel != 5) {
						StartCoroutine ("OnScoreAnimation");
				} else {
						StartCoroutine ("OnScoreAnimationLevelMAX");
				}
		}

		private void ResultEnd ()
		{
				Debug.Log ("ResultEnd");
				buttons.SetActive (true);
		
				balloon.alpha = 1f;
				// The integer Random.Range excludes its upper bound, so any balloon text can be
				// picked.
				balloonLabel.text = balloonText [Random.Range (0, balloonText.Length)];
				balloonAnime.enabled = true;
		
				GameManager.Instance.setMyLevel (nowLevel);	//レベル設定
				// Adds the full score once. The per-frame totals above only changed the labels.
				GameManager.Instance.addMyPower (scores);	//戦闘力計算
	
				GameManager.Instance.showIntersAd (); //リザルト終わったらインタースティシャル出す
		}
}
