/*
 * Central singleton that drives the screen flow from title to game to result by toggling three
 * widgets, the camera zoom and the characters. It loads level, power, best time and high score
 * from PlayerPrefs and saves each one as it changes. Per-level stats come from the exp, maxHp,
 * stopTime and recovery tables, which are indexed by level. It also plays music and effects, shows
 * banner and interstitial ads, submits power and high score to the ranking service, and posts a
 * share message to Twitter.
 */
using UnityEngine;
using System.Collections;
using Kayac;
using NendUnityPlugin.AD;
using DG.Tweening;
using Kayac.Lobi.SDK;

public class GameManager : SingletonMonoBehaviourFast<GameManager>
{
	
	[SerializeField] private bool debugFlag;
	[SerializeField] private bool resetFlag;
	[SerializeField] private bool notPushFlag;

	[SerializeField] private string ios_apiKey;
	[SerializeField] private string ios_spotId;    // "Input your SpotId".
	[SerializeField] private string android_apiKey;    // "Input your ApiKey".
	[SerializeField] private string android_spotId;    // "Input your SpotId".
	[SerializeField] private bool adFlag = true;

	/// <summary>
	/// Loaded in Awake. Level is capped at 5 by setMyLevel and comfirmLevelUP.
	/// </summary>
	[SerializeField] private int myLevel;
	[SerializeField] private int myPower;
	[SerializeField] private int bestTime;
	[SerializeField] private int highScore;

	public bool gameMode;
    public float beamSpeed;
	
	[SerializeField] private Camera objCamera;
	[SerializeField] private UIWidget tWidget;
	[SerializeField] private UIWidget pWidget;
	[SerializeField] private UIWidget rWidget;
	[SerializeField] private ResultManager resultManager;  //NGUI
	[SerializeField] private GameObject cPositions;  //点線
	[SerializeField] public Player player;
	[SerializeField] public Enemy enemy;
	[SerializeField] private Transform party;
	/// <summary>
	/// Filled in Start from the anchor objects under cPositions.
	/// </summary>
	[SerializeField] public Vector3 playerPosi;
	[SerializeField] public Vector3 enemyPosi;
	[SerializeField] public float left; // パズルの左位置
	[SerializeField] public float top; // 上
	[SerializeField] public float bottom; // 下
	[SerializeField] public float playerPosiX; // プレイヤーの位置
	[SerializeField] public float enemyPosiX; // 敵の位置
	
	[SerializeField] private BGScroller bg1;
	[SerializeField] private BGScroller bg2;
	[SerializeField] private Animation myAnime;
	[SerializeField] private AudioSource audioBGM;
	[SerializeField] private AudioSource audioSE;
	[SerializeField] private AudioClip[] aClipBGM;
	[SerializeField] private AudioClip beamlineSE;
	[SerializeField] private AudioClip burstSE;
	[SerializeField] private AudioClip enemySE;
	[SerializeField] private AudioClip countSE;
	[SerializeField] private AudioClip cutInSE;
	[SerializeField] private AudioClip recoverySE;
	[SerializeField] private AudioClip timeStopSE;
	[SerializeField] private PlayAudio playAudio;
	/// <summary>
	/// Each table is indexed by level, so it needs an entry for every level from 0 to 5.
	/// </summary>
	[SerializeField] public int[] exp;
	[SerializeField] private float[]maxHp;
	[SerializeField] private float[]stopTime;
	[SerializeField] private float[]recovery;

	[SerializeField] private AdfurikunUtility adfuri;


	public float getMyMaxHP(int lv){
		return maxHp[lv];
	}

	public float getMyStopTime (int lv)
	{
		return stopTime [lv];
	}

	public float getMyRecovery (int lv)
	{
		return recovery [lv];
	}
	
	public float getMyMaxHP(){
		return maxHp [myLevel];
	}
	
	public float getMyStopTime ()
	{
		return stopTime [myLevel];
	}
	
	public float getMyRecovery ()
	{
		return recovery [myLevel];
	}


	/// <summary>
	/// Points still missing for that level. If exp[lv] is 3000 and power is 1000, this returns
	/// 2000. It goes negative once power passes the threshold.
	/// </summary>
	public int getNextLevelPoint(int lv){
		return exp [lv] - myPower;
	}

	public int getNextLevelPoint ()
	{
		return exp [myLevel] - myPower;
	}

	public int getLevelEnoughEXP(int lv)
	{
		return exp [lv];
	}
		
	public int getMyLevel ()
	{
		return myLevel;
	}
	
	/// <summary>
	/// Values above 5 are stored as 5. The value is saved immediately.
	/// </summary>
	public void setMyLevel (int lv)
	{
		
		if (lv > 5) {
			myLevel = 5;			
		} else {
			myLevel = lv;
		}
		PlayerPrefs.SetInt ("PrefsMyLevel", myLevel);
	}
	
	/// <summary>
	/// Levels up by one when the current level's threshold has been reached. For example, with
	/// exp[0] = 2000 and power 2500, level goes from 0 to 1. Only one level is gained per call, and
	/// level 5 never advances.
	/// </summary>
	public bool comfirmLevelUP ()
	{
		if (myLevel == 5) {
			return false;
		}
		if (exp [myLevel] <= myPower) {
			LevelUP ();
			return true;
		} else {
			return false;
		}
	}


	/// <summary>
	/// The numeric value of each entry indexes aClipBGM, so clips must be ordered home, game,
	/// result.
	/// </summary>
	public enum PlayAudio
	{
		home,
		game,
		result,
		stop
	}


	/// <summary>
	/// With resetFlag set, all saved data is wiped first, so the defaults in GetPlayerPrefs apply.
	/// </summary>
	protected override void Awake ()
	{		
		Debug.Log ("GameManager : Awake");
		if (resetFlag) {
			PlayerPrefs.DeleteAll ();
		}
		GetPlayerPrefs ();
		Application.targetFrameRate = 60;
	}




	void Start ()
	{
		// The positions come from marker objects that are destroyed right after, so these values
		// must be read here, once.
		left = cPositions.transform.FindChild ("Anchor(Left)").position.x;
		playerPosi = cPositions.transform.FindChild ("Anchor(Left)/PlayerPosi").position;
		enemyPosi = cPositions.transform.FindChild ("Anchor(Right)/EnemyPosi").position;
		playerPosiX = playerPosi.x - 0.5f;
		enemyPosiX = enemyPosi.x - 0.378125f;

		Destroy (cPositions);
		cPositions = null;
		//パーティクルキャラのみDOTween
		DOTween.Init (false, true, LogBehaviour.ErrorsOnly);
		// Starts an endless 0.08 bob on the first child of party. OnTitle and OnRetry resume it,
		// and GameStart pauses it.
		party.GetChild (0).DOMoveY (0.08f, 1.8f).SetRelative ().SetLoops (-1, LoopType.Yoyo);
		NendAdInterstitial.Instance.Load (android_apiKey, android_spotId);
		adfuri.showBannerAd (0);

		// Power and high score are resubmitted on start, on title and on ranking display, whenever
		// the service reports ready.
		if (LobiCoreBridge.IsReady ()) {
			LobiRankingAPIBridge.SendRanking (name, "SendRankingCallback", "goahead_battlepoint", myPower);
			LobiRankingAPIBridge.SendRanking (name, "SendRankingCallback", "goahead_highscore", highScore);
		}
	}


	/// <summary>
	/// Returns to the title screen. The camera is zoomed in to 0.7, the characters are shown near
	/// the left, and only the title widget stays visible.
	/// </summary>
	public void OnTitle ()
	{
		ChangeBGM (PlayAudio.home, true);
		objCamera.orthographicSize = 0.7f;
		player.gameObject.SetActive (true);
		enemy.gameObject.SetActive (true);
		party.gameObject.SetActive(true);
		party.GetChild (0).DOPlay ();
		player.transform.positionX (0.8f);
		party.positionX(0.58f);
		party.gameObject.SetActive (true);
		tWidget.gameObject.SetActive (true);
		pWidget.gameObject.SetActive (false);		
		rWidget.gameObject.SetActive (false);

		if (LobiCoreBridge.IsReady ()) {
			LobiRankingAPIBridge.SendRanking (name, "SendRankingCallback", "goahead_battlepoint", myPower);
			LobiRankingAPIBridge.SendRanking (name, "SendRankingCallback", "goahead_highscore", highScore);
		}
	}

	/// <summary>
	/// Resets the same scene state as OnTitle without showing the title. It then restarts in the
	/// current mode, mapping gameMode true to tag "0".
	/// </summary>
	public void OnRetry ()
	{
		objCamera.orthographicSize = 0.7f;
		player.gameObject.SetActive (true);
		enemy.gameObject.SetActive (true);
		party.gameObject.SetActive(true);
		party.GetChild (0).DOPlay ();
		player.transform.positionX (0.8f);
		party.positionX(0.58f);
		party.gameObject.SetActive (true);
		pWidget.gameObject.SetActive (false);		
		rWidget.gameObject.SetActive (false);

		if (gameMode) {
			OnGame ("0");
		} else {
			OnGame ("1");
		}
	}

	/// <summary>
	/// Tag "0" sets gameMode true, and any other string sets it false. With debugFlag set, the
	/// intro animation is skipped.
	/// </summary>
	public void OnGame (string tag)
	{
		adfuri.hideBannerAd (0);
		if (tag.Equals ("0")) {
			gameMode = true;			
		} else {
			gameMode = false;
		}
		if (debugFlag) {
			GameStart ();
		} else {
			StartCoroutine ("AnimationEnd", "GameStart");
		}
	}
	
	/// <summary>
	/// Polls every 0.1 s until the named clip stops, then switches to play.
	/// </summary>
	IEnumerator AnimationEnd (string name)
	{	
		myAnime.Play (name);
		while (myAnime.IsPlaying(name)) {
			yield return new WaitForSeconds (0.1f);
		}
		GameStart ();
	}
	
	/// <summary>
	/// The game track is loaded but left paused here, so it is silent until ResumeBGM runs. The
	/// camera widens to 1 and the characters move to their battle positions.
	/// </summary>
	private void GameStart ()
	{
		ChangeBGM (PlayAudio.game, false);
		objCamera.orthographicSize = 1f;
		player.transform.position = playerPosi;
		enemy.transform.position = enemyPosi;
		party.GetChild(0).DOPause();
		party.gameObject.SetActive(false);
		tWidget.gameObject.SetActive (false);
		pWidget.gameObject.SetActive (true);
		rWidget.gameObject.SetActive (false);
		pWidget.alpha = 1f;
		
	}

	//0:time,1:combo,2:score
	public void OnResult (int time, int combo, int score)
	{
		// Resets the player before hiding it, so its physics and sprite are ready for the next
		// round.
		ChangeBGM (PlayAudio.result, true);
		player.OnReset ();
		player.gameObject.SetActive (false);
		enemy.gameObject.SetActive (false);
		party.gameObject.SetActive (false);
		tWidget.alpha = 1f;
		tWidget.gameObject.SetActive (false);
		pWidget.gameObject.SetActive (false);
		rWidget.gameObject.SetActive (true);
		resultManager.setLabelText (time, combo, score);
		adfuri.showBannerAd (0);
	}

	public void showIntersAd(){		
		NendAdInterstitial.Instance.Show ();
	}

	/// <summary>
	/// Submits current values first so the displayed ranking includes them.
	/// </summary>
	public void OnRanking ()
	{
		if (LobiCoreBridge.IsReady ()) {
			LobiRankingAPIBridge.SendRanking (name, "SendRankingCallback", "goahead_battlepoint", myPower);
			LobiRankingAPIBridge.SendRanking (name, "SendRankingCallback", "goahead_highscore", highScore);
		}
		LobiRankingBridge.PresentRanking ();
	}

	// LOBI
	private void SendRankingCallback (string message)
	{
	}

	/// <summary>
	/// Callback targets for ranking calls. They receive the reply message and do nothing with it.
	/// </summary>
	private void GetRankingCallback (string message)
	{
	}

	private void GetRankingListCallback (string message)
	{
	}


	private void SetAppLinkListenerCallback (string data){
	}

	public void OnTwitter ()
	{
		StartCoroutine ("PostMessage");
	}

	/// <summary>
	/// The share call needs an image file path, so the icon is copied once from streaming assets
	/// into persistent storage. WWW is used because streaming assets can sit inside the app package
	/// on Android.
	/// </summary>
	private IEnumerator PostMessage ()
	{
		string path = Application.persistentDataPath + "/icon.png";
		string ios_url = "【AppStore】 https://app-ios.example/download";
		string and_url = "【GooglePlay】 https://app-android.example/download";
		if (!System.IO.File.Exists (path)) {
			WWW www = new WWW (Application.streamingAssetsPath + "/icon.png");
			yield return www;
			System.IO.File.WriteAllBytes (path, www.bytes);
		}
		SocialConnector.PostMessage (
		SocialConnector.ServiceType.Twitter,
		// message
		"新感覚パズルゲーム！\n俺に構わず先に行け！" + "\n戦闘力 " + myPower + "\n▼ ダウンロード\n" + ios_url + "\n" + and_url,
		// url
		string.Empty,
		// image
		path
	);		
	}

	/// <summary>
	/// Both background layers start and stop together.
	/// </summary>
	public void ScrollStart ()
	{		
		bg1.StartMove ();
		bg2.StartMove ();
	}
	
	public void ScrollStop ()
	{		
		bg1.StopMove ();
		bg2.StopMove ();
	}

	/// <summary>
	/// Asking for the current track returns early, so the clip is not restarted. "stop" only pauses
	/// and keeps the clip. With play false, the new clip is set but stays paused.
	/// </summary>
	private void ChangeBGM (PlayAudio audio, bool play)
	{
		if (playAudio == audio) {
			return;
		}
		if (audio == PlayAudio.stop) {
			audioBGM.Pause ();
		} else {
			audioBGM.clip = aClipBGM [(int)audio];
			if (play) {
				audioBGM.Play ();
			} else {
				audioBGM.Pause ();
			}
		}
		playAudio = audio;
	}

	public void PauseBGM(){
		audioBGM.Pause ();
	}

	public void ResumeBGM(){
		audioBGM.Play ();
	}

	/// <summary>
	/// PlayOneShot on one shared source lets effects overlap without cutting each other off.
	/// </summary>
	public void BeamlineSE(){
		audioSE.PlayOneShot (beamlineSE);
	}
	public void BurstSE(){
		audioSE.PlayOneShot (burstSE);
	}
	public void EnemySE(){
		audioSE.PlayOneShot (enemySE);
	}
	public void CountSE(){
		audioSE.PlayOneShot (countSE);
	}
	public void CutInSE(){
		audioSE.PlayOneShot (cutInSE);
	}
	public void RecoverySE(){
		audioSE.PlayOneShot (recoverySE);
	}	
	public void TimeStopSE(){
		audioSE.PlayOneShot (timeStopSE);
	}


	//レベル
	private void GetPlayerPrefs ()
	{
		// Defaults on first run or after a reset: level 0, power 1000, best time 0, high score 0.
		myLevel = PlayerPrefs.GetInt ("PrefsMyLevel", 0);
		myPower = PlayerPrefs.GetInt ("PrefsMyPower", 1000);
		bestTime = PlayerPrefs.GetInt ("PrefsBestTime", 0);
		highScore = PlayerPrefs.GetInt ("PrefsHighScore", 0);
	}

	/// <summary>
	/// Has no cap of its own. comfirmLevelUP guards level 5 before calling it.
	/// </summary>
	public void LevelUP ()
	{
		myLevel++;
		PlayerPrefs.SetInt ("PrefsMyLevel", myLevel);
	}

	//戦闘力増減
	public void addMyPower (int add)
	{
		// Negative values lower power. The new total is saved immediately.
		myPower += add;
		PlayerPrefs.SetInt ("PrefsMyPower", myPower);
	}
	
	public int getMyPower ()
	{
		return myPower;
	}
	
	//ベストタイム
	public bool setBestTime (int time)
	{
		// Only a strictly larger time counts as a new best. Ties return false and save nothing.
		if (bestTime < time) {
			bestTime = time;
			PlayerPrefs.SetInt ("PrefsBestTime", bestTime);
			return true;
		} else {
			return false;
		}
	}
	
	public int getBestTime ()
	{
		return bestTime;
	}
	
	
	//ハイスコア
	public bool setHighScore (int score)
	{
		// Saves and returns true only for a strictly higher score.
		if (highScore < score) {
			highScore = score;
			PlayerPrefs.SetInt ("PrefsHighScore", highScore);
			return true;
		} else {
			return false;
		}
	}
	
	public int getHighScore ()
	{
		return highScore;
	}

	
}
