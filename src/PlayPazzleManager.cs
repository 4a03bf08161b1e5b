/*
 * Runs one play session of the beam-linking puzzle. OnEnable resets counters, reads the player's
 * stats from GameManager and starts normal or endless mode. An intro coroutine then calls
 * GameStart, which sets Time.timeScale to the wave speed and starts the one-second countdown and
 * BeamPool. Each frame Update collects tapped beams into a chain while the mouse is held, and on
 * release either bursts the chain or undoes it. The countdown reaching zero clears a wave, and HP
 * reaching zero ends the game. Both paths reach GameEnd, which hands time, best combo and score to
 * GameManager.OnResult.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class PlayPazzleManager : MonoBehaviour
{
		[SerializeField]
		private bool animeFlag;
		[SerializeField]
		private bool gameMode;		//ゲームモード
		[SerializeField]
		private bool firstFlag;
		[SerializeField]
		private bool itemFlag;
		[SerializeField]
		private Camera mainCamera;		//メインカメラ
		[SerializeField]
		private UISprite howto;
		[SerializeField]
		private UISprite gameResult;
		[SerializeField]
		private GameObject characterBalloon;
		[SerializeField]
		private GameObject pauseLabel;
		[SerializeField]
		private UILabel balloonLabel;
		[SerializeField]
		private UILabel infoLabel;
		[SerializeField]
		private UILabel battlePointLabel;
		[SerializeField]
		[Multiline]
		private string[] infoText;
		[SerializeField]
		private Animation cutIn;
		[SerializeField]
		private Animation timeAnime;
		[SerializeField]
		private Animation allBurst;
		[SerializeField]
		private Animation recoveryAnime;
	
		[SerializeField]
		private bool pauseFlag;
		[SerializeField]
		public int waveNum;		//Waveカウント
		[SerializeField]
		private float tScale;	//タイムスケール
		[SerializeField]
		private float[] speeds;	//速度リスト
		[SerializeField]
		private int[] defenseTimes;	//防衛時間
		[SerializeField]
		private BeamPool enemyBeams;
		[SerializeField]
		private List<int> targetBeams;	//ターゲットビーム
		[SerializeField]
		private List<Collider> targetColliders;
		[SerializeField]
		private string targetTag;	//判定タグ
		[SerializeField]
		private int targetCount;	//該当ビーム数
		/// <summary>
		/// The item type of the last item beam added to the current chain.
		/// </summary>
		[SerializeField]
		private int itemNum;	//アイテムカウント
		[SerializeField]
		private float playerHP;	//プレイヤーHP
		[SerializeField]
		private float playerMaxHP;	//プレイヤー
		[SerializeField]
		private float stopTime;
		[SerializeField]
		private float recoveryHP;
		[SerializeField]
		private UISprite playerHPGauge;	//プレイヤーHPバー
		[SerializeField]
		private float enemyPower;	//エネミー攻撃力
		[SerializeField]
		private int time;	//防衛時間
		[SerializeField]
		private int elapsedTime;	//経過時間
		[SerializeField]
		private int combo;	//コンボカウント
		[SerializeField]
		private int score;	//スコアカウント
		[SerializeField]
		private int maxCombo;	//リザルト用
		[SerializeField]
		private UILabel timeLabel;
		[SerializeField]
		private UILabel comboLabel;
		[SerializeField]
		private UILabel scoreLabel;	//リザルト用
		/// <summary>
		/// Reused by every raycast in OnTapObject.
		/// </summary>
		private RaycastHit hit;

		private void Start ()
		{
				characterBalloon.transform.position = GameManager.Instance.playerPosi;
				cutIn.transform.positionXY (GameManager.Instance.left + 0.65f, 0.3f);
		}

		private void OnEnable ()
		{
				// Runs each time the session object is enabled. Wave 0 makes the first wave read
				// index 0 of defenseTimes, speeds and infoText.
				waveNum = 0;
				elapsedTime = 0;
				combo = 0;
				score = 0;
				maxCombo = 0;

				stopTime = GameManager.Instance.getMyStopTime ();
				recoveryHP = GameManager.Instance.getMyRecovery ();
				playerMaxHP = GameManager.Instance.getMyMaxHP ();
				playerHP = GameManager.Instance.getMyMaxHP ();
				playerHPGauge.fillAmount = 1f;
				scoreLabel.text = "0";
				comboLabel.text = "0";
				battlePointLabel.text = GameManager.Instance.getMyPower ().ToString ();
				firstFlag = true;
				itemFlag = false;

				if (GameManager.Instance.gameMode) {
								NormalModeStart ();
				} else {
								EndlessModeStart ();
				}
		}

		public void NormalModeStart ()
		{
				gameMode = true;
				time = defenseTimes [waveNum];
				// Example: 95 seconds shows as "01：35".
				timeLabel.text = string.Format ("{0:d2}：{1:d2}", time / 60, time % 60);
				balloonLabel.text = string.Format ("俺に構わず先に行け！\n{0}秒稼ぐ", time);
				infoLabel.text = infoText [waveNum];
				// GameStart later also applies the same speed entry to Time.timeScale.
				GameManager.Instance.beamSpeed = speeds [waveNum];	//ビームの速度切り替え
				GoogleAnalytics.Client.SendEventHit("NormalMode", "Play Start" ,"Stage" + waveNum, -1);
				PlayAnimation ();
		}

		public void EndlessModeStart ()
		{
				gameMode = false;
				timeLabel.text = "∞";
				balloonLabel.text = "俺に構わず先に行け！";
				GameManager.Instance.beamSpeed = 0.85f;
				PlayAnimation ();
		}

		private void PlayAnimation ()
		{
				// While this flag is set, PauseResume does nothing, so the intro cannot be paused.
				animeFlag = true;
				StartCoroutine ("AnimationEnd");
		}

		private IEnumerator AnimationEnd ()
		{
				characterBalloon.SetActive (true);
				yield return new WaitForSeconds (1.5f);
				characterBalloon.SetActive (false);
				yield return new WaitForSeconds (1.0f);

				// The how-to sprite appears only before the first wave.
				if (waveNum == 0) {
						howto.gameObject.SetActive (true);
						yield return new WaitForSeconds (2.0f);
						howto.gameObject.SetActive (false);
				}

				// Makes the info label blink: it is shown, made clear, shown again and then
				// hidden, in 0.5 s steps.
				infoLabel.gameObject.SetActive (true);

				yield return new WaitForSeconds (0.5f);
				infoLabel.alpha = 0.0f;

				yield return new WaitForSeconds (0.5f);
				infoLabel.alpha = 1.0f;

				yield return new WaitForSeconds (0.5f);
				infoLabel.gameObject.SetActive (false);

				//スタート
				GameStart ();
		}

		private void GameStart ()
		{
				animeFlag = false;
				// InvokeRepeating and WaitForSeconds use scaled time. Example: at speed 1.25 a
				// countdown second lasts 0.8 real seconds.
				Time.timeScale = speeds [waveNum];
				StartTimer ();
				// Re-enabling the pool undoes the disable from NextWave, whose OnDisable reset the
				// pool.
				enemyBeams.enabled = true;
				enemyBeams.MoveStart ();
				GameManager.Instance.ResumeBGM ();
		}
	
		private void StartTimer ()
		{
				InvokeRepeating ("CountDown", 1f, 1f);
		}
	
		private void StopTimer ()
		{
				CancelInvoke ("CountDown");
		}
	
		/// <summary>
		/// elapsedTime counts in both modes, but the time limit only runs in normal mode. The sound
		/// plays two ticks before WaveClear.
		/// </summary>
		private void CountDown ()
		{
				++elapsedTime;
				if (gameMode) {
						time--;
						timeLabel.text = string.Format ("{0:d2}：{1:d2}", time / 60, time % 60);
						if (time == 2)
								GameManager.Instance.CountSE ();
						if (time <= 0) {
								WaveClear ();
						}
				}
		}
	
		//コンボ計算
		private void setCombo (int count)
		{
				combo += count;
				comboLabel.text = combo.ToString ();
		}
	
		public void ComboReset ()
		{
				Debug.Log ("ComboReset");
				// Saves the best combo before clearing it.
				if (maxCombo < combo) {
						maxCombo = combo;
				}
				combo = 0;
				comboLabel.text = "0";
		}

		//時間停止技
		private void timeStop ()
		{
				GameManager.Instance.TimeStopSE ();
				timeAnime.gameObject.SetActive (true);
				GameManager.Instance.ScrollStop ();
				enemyBeams.MoveStop ();
				// stopTime comes from the player's stats and runs in scaled time.
				Invoke ("timeStart", stopTime);
		}

		private void timeStart ()
		{
				timeAnime.gameObject.SetActive (false);
				GameManager.Instance.ScrollStart ();
				enemyBeams.MoveResume ();
		}

		//アイテム使用処理
		IEnumerator CutInEnd (int num)
		{
				cutIn.gameObject.SetActive (true);

				// Waits one frame so the animation has started before isPlaying is polled.
				yield return new WaitForEndOfFrame ();

				GameManager.Instance.CutInSE ();

				while (cutIn.isPlaying) {
						yield return new WaitForSeconds (0.1f);
				}

				yield return new WaitForEndOfFrame ();

				cutIn.gameObject.SetActive (false);

				// num is the item type from BeamPool: 0 bursts every beam, 1 heals and 2 freezes
				// beams and scrolling. Any other value does nothing.
				switch (num) {
				case 0:
						//全回転撃放つ
						StartCoroutine ("AllBurst");
						enemyBeams.OnPlayerAllPazzleBursts ();
						break;
				case 1:
						//回復する
						StartCoroutine ("RecoveryHP");
						PlayerRecovery ();
						break;
				case 2:
						//時間止まるよー
						timeStop ();
						break;
				}
		}

		IEnumerator AllBurst ()
		{
				allBurst.gameObject.SetActive (true);

				yield return new WaitForEndOfFrame ();

				while (allBurst.isPlaying) {
						yield return new WaitForSeconds (0.1f);
				}
		
				allBurst.gameObject.SetActive (false);
		}

		IEnumerator RecoveryHP ()
		{
				yield return new WaitForEndOfFrame ();

				GameManager.Instance.RecoverySE ();
				recoveryAnime.gameObject.SetActive (true);

				yield return new WaitForEndOfFrame ();

				while (recoveryAnime.isPlaying) {
						yield return new WaitForSeconds (0.1f);
				}

				recoveryAnime.gameObject.SetActive (false);
		}

		//スコア計算、基礎点は１０点
		private void setScore (int chain)
		{
				setCombo (chain);	//コンボ処理
				// Example: a chain of 4 adds 4 to the combo and 40 to the score.
				score += (chain * 10);
				scoreLabel.text = score.ToString ();
		}

		private void Update ()
		{
				//pauseフラグが立ってたらタップ処理しない
				if (pauseFlag)
						return;
		
				//撃ち出したビームのタップ処理
				OnTapObject ();
		}

		//タップしたBeamオブジェクトを認識する
		private void OnTapObject ()
		{
				// Runs every frame the button is held. Each collected collider is disabled, so
				// dragging over it again does not add it twice.
				if (Input.GetMouseButton (0)) {
						if (Physics.Raycast (mainCamera.ScreenPointToRay (Input.mousePosition), out hit)) {
								Collider col = hit.collider;
								//衝突したオブジェクトのタグがアイテムなら
								if (col.tag.Equals ("Items")) {
										itemFlag = true;
										// Collider names must be the beam's pool index written in
										// digits; int.Parse throws otherwise.
										int number = int.Parse (col.name);	//衝突したオブジェクトのナンバー処理
										itemNum = enemyBeams.GetItemNum (number);	//何のアイテム？
										targetCount++;
										targetBeams.Add (number);
										targetColliders.Add (col);
										enemyBeams.OnShake (number);
										col.enabled = false;
										GameManager.Instance.BeamlineSE ();
										if (targetCount > 1)
												enemyBeams.OnDrawLine (targetBeams [targetCount - 2], targetBeams [targetCount - 1]);
								} else {
										//衝突したオブジェクトのタグに何か入ってるなら
										if (!col.tag.Equals ("Untagged")) {
												int number = int.Parse (col.name);	//衝突したオブジェクトのナンバー処理
												//最初の一つはタグを判定しない
												if (firstFlag) {
														firstFlag = false;
														targetCount++;
														targetTag = col.tag;
														targetBeams.Add (number);
														targetColliders.Add (col);
														enemyBeams.OnShake (number);
														col.enabled = false;
														if (targetCount > 1)
																enemyBeams.OnDrawLine (targetBeams [targetCount - 2], targetBeams [targetCount - 1]);
														GameManager.Instance.BeamlineSE ();
												} else {
														//判定用タグと衝突したタグが一緒ならtargetに送る
														if (targetTag.Equals (col.tag)) {
																targetCount++;
																targetBeams.Add (number);
																targetColliders.Add (col);
																col.enabled = false;
																enemyBeams.OnDrawLine (targetBeams [targetCount - 2], targetBeams [targetCount - 1]);
																GameManager.Instance.BeamlineSE ();
														}
												}
										}
								}
						}
				}

				if (Input.GetMouseButtonUp (0)) {
						// Needs at least three beams. Example: 3 beams score 30 points, burst, and
						// trigger the item cut-in if an item was linked.
						if (targetBeams.Count > 2) {
								setScore (targetCount);
								GameManager.Instance.player.Attack ();
								enemyBeams.OnPazzleBursts (targetBeams.ToArray ());
								if (itemFlag) {
										StartCoroutine ("CutInEnd", itemNum);
								}
						} else {
								// A chain that is too short is undone: its lines are removed and
								// its colliders can be tapped again.
								foreach (int beam in targetBeams) {
										enemyBeams.OnBlowLine (beam);
								}
								foreach (Collider col in targetColliders) {
										col.enabled = true;
								}
						}
			
						//ターゲットリセット
						CleanTarget ();
				}
		}

		//リストとフラグをクリア
		private void CleanTarget ()
		{
				firstFlag = true;
				itemFlag = false;
				targetCount = 0;
				targetTag = null;
				targetBeams.Clear ();
				targetColliders.Clear ();
		}

		//プレイヤーの体力回復
		private void PlayerRecovery ()
		{
				playerHP = Mathf.Min (playerMaxHP, playerHP + recoveryHP);
				// This equals playerHP / playerMaxHP. Example: 3 of 4 gives 0.75.
				playerHPGauge.fillAmount = (playerHP / (playerMaxHP * 0.1f)) * 0.1f;
		}

		//プレイヤーのダメージ
		public bool PlayerDamage (int num)
		{
				ComboReset ();

				// Each hit costs the same enemyPower, whichever beam hit. num is the pool index of
				// that beam, which then bursts.
				playerHP -= enemyPower;
				playerHPGauge.fillAmount = (playerHP / (playerMaxHP * 0.1f)) * 0.1f;

				if (playerHP <= 0) {

						// On death the timer stops, every beam bursts and any chain in progress is
						// dropped before the game-over sprite appears.
						StopTimer ();
						enemyBeams.OnPazzleBurst (num);
						enemyBeams.OnAllPazzleBursts ();
						CleanTarget ();
						GameOver ();
						return true;
				}
				enemyBeams.OnPazzleBurst (num);

				return false;
		}

		//ウェーブクリア
		private void WaveClear ()
		{
				if (playerHP > 0) {
						StopTimer ();
						enemyBeams.OnAllPazzleBursts ();
						CleanTarget ();
			
						waveNum++;
			
						// Ten waves finish the game, so the per-wave arrays need entries 0 to 9.
						if (waveNum == 10) {
								GameClear ();
								return;
						}

						// A one-second gap in scaled time before the next wave's intro.
						Invoke ("NextWave", 1f);
			
						return;
				} else {
						GameEnd ();
				}
		}

		private void NextWave ()
		{ 
				// Disabling the pool fires its OnDisable, which hides all beams and resets its
				// counters.
				enemyBeams.enabled = false;
				NormalModeStart ();
		}

		//ゲームクリア
		private void GameClear ()
		{
				enemyBeams.enabled = false;
				gameResult.spriteName = "game_clear";
				gameResult.gameObject.SetActive (true);
		
				Invoke ("GameEnd", 2f);
		}

		//ゲームオーバー
		private void GameOver ()
		{
				enemyBeams.enabled = false;
				gameResult.spriteName = "game_gameover";
				gameResult.gameObject.SetActive (true);

				Invoke ("GameEnd", 2f);
		}

		//ゲーム終了	
		private void GameEnd ()
		{
				// Puts time back to normal speed for the result screen.
				Time.timeScale = 1.0f;

				if (maxCombo < combo) {
						maxCombo = combo;
				}
			
				gameResult.gameObject.SetActive (false);
				// The score reported adds ten points for each step of the combo at game end.
				GameManager.Instance.OnResult (elapsedTime, maxCombo, score + (combo * 10));
		}

		//ポーズ処理
		public void PauseResume ()
		{
				if (animeFlag) {
						return;
				}

				pauseFlag = !pauseFlag;
		
				if (pauseFlag) {
						//ポーズ
						GameManager.Instance.PauseBGM();
						pauseLabel.SetActive (true);
						// Saves the wave speed so that resuming gets it back, not 1.
						tScale = Time.timeScale;
						Time.timeScale = 0f;
			
				} else {
						//再開
						Time.timeScale = tScale;
						pauseLabel.SetActive (false);
						GameManager.Instance.ResumeBGM();
				}
		}
}
