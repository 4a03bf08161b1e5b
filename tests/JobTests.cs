// One test for each job in the jobs list, driven through the host's commands.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the game through the host's text commands and checks the printed screen, the console log,
/// saved preferences and named fields for each job. Every test starts a fresh host from the base
/// class, which gives it its own save folder and log. Most tests start the host, pick a mode,
/// advance time with "wait", and then read labels, sprites and beam lines from the returned screen
/// text. Some tests set a field or call a game method directly to reach a state quickly, such as a
/// chosen item, a full HP or a large result.
/// </summary>
public class JobTests : Play
{
	/// <summary>
	/// Reads the game's field named "audioBGM" by name, so the tests can check which clip plays and
	/// whether it is paused.
	/// </summary>
	AudioSource Bgm => Host.GetField<AudioSource> (host.game, "audioBGM");

	float PlayerHP => Host.GetField<float> (host.play, "playerHP");

	[Fact]
	public void LaunchLoadsProgressAndShowsTheTitle ()
	{
		// Saved progress is written before Start so the load path has values to read back instead
		// of the new-install defaults of 0, 1000, 0 and 0.
		PlayerPrefs.SetInt ("PrefsMyLevel", 2);
		PlayerPrefs.SetInt ("PrefsMyPower", 1600);
		PlayerPrefs.SetInt ("PrefsBestTime", 30);
		PlayerPrefs.SetInt ("PrefsHighScore", 500);
		screen = host.Start ();
		Assert.Equal ((2, 1600, 30, 500), (host.game.getMyLevel (), host.game.getMyPower (), host.game.getBestTime (), host.game.getHighScore ()));
		Assert.Equal (-1.3f, host.game.left, 3);
		Assert.Equal (-1.5f, host.game.playerPosiX, 3);
		Assert.Null (Host.GetField<GameObject> (host.game, "cPositions"));
		Assert.Null (host.game.transform.parent.FindChild ("cPositions"));
		Assert.Contains ("sprite normal: button", screen);
		Assert.Equal ("home", Bgm.clip.name);
		Assert.True (Bgm.isPlaying);
		// Launch logs the ad calls and sends the loaded power and high score, 1600 and 500, to the
		// two ranking boards.
		foreach (var line in new[] { "banner shown", "interstitial loaded", "sent goahead_battlepoint 1600", "sent goahead_highscore 500" })
			Assert.Contains (line, log.ToString ());
	}

	[Fact]
	public void NormalModeIntroThenBeamsAndCountdown ()
	{
		host.Start ();
		Do ("normal");
		Assert.True (Host.GetField<Animation> (host.game, "myAnime").IsPlaying ("GameStart"));
		Do ("wait 2");
		// The doubled backslash matches a literal backslash followed by n in the printed label,
		// not a line break.
		Assert.Contains ("label balloonLabel: 俺に構わず先に行け！\\n10秒稼ぐ", screen);
		Assert.Contains ("label timeLabel: 00：10", screen);
		Do ("wait 3");
		Assert.Contains ("sprite howto: howto", screen);
		Do ("wait 1.9");
		// About 5.9 seconds in, the wave banner is printed while still fully transparent.
		Assert.Contains ("label infoLabel: WAVE 1 (alpha 0)", screen);
		Do ("wait 2");
		Assert.NotEmpty (Beams ());
		// Once beams are out, the enemy sprite has changed from its normal sprite and the
		// countdown has dropped from 10 to 9.
		Assert.NotEqual ("enemy_normalSp", host.game.enemy.GetComponent<SpriteRenderer> ().sprite.name);
		Assert.True (Bgm.isPlaying);
		Assert.Contains ("label timeLabel: 00：09", screen);
		Assert.Contains ("analytics: NormalMode / Play Start / Stage0", log.ToString ());
	}

	[Fact]
	public void EndlessModeHasNoCountdownAndEndsOnlyOnHP ()
	{
		host.Start ();
		Do ("endless");
		Do ("wait 9");
		Assert.Contains ("label timeLabel: ∞", screen);
		Assert.True (PlayerHP > 0);
		// Endless mode is only expected to end through HP, so the test waits up to the default 60
		// seconds for the game-over sprite while the label keeps showing ∞.
		WaitFor ("game_gameover");
		Assert.Contains ("label timeLabel: ∞", screen);
		Assert.True (PlayerHP <= 0);
	}

	[Fact]
	public void ChainOfThreeBurstsAndScores ()
	{
		host.Start ();
		Do ("normal");
		Do ("wait 8");
		var chain = ChainOf (3);
		// Three beams of one tag, ten points each, give a score of 30 and a combo of 3.
		Do (Drag (chain));
		Assert.Contains ("label scoreLabel: 30", screen);
		Assert.Contains ("label comboLabel: 3", screen);
		Assert.Contains ("line Untagged", screen);
		Assert.Contains ("smoke Untagged", screen);
		Assert.Equal ("player_stanceSp", host.game.player.GetComponent<SpriteRenderer> ().sprite.name);
		Do ("wait 0.5");
		// Half a second later none of the dragged indices appear among the shown beams.
		Assert.DoesNotContain (Beams (), b => chain.Any (c => c.index == b.index));
	}

	[Theory]
	[InlineData (0)]
	[InlineData (1)]
	[InlineData (2)]
	public void ItemsCutInThenTakeEffect (int item)
	{
		ChainItem (item);
		// HP is set to 1 right after the drag, so the recovery item shows as 1 to 2, and 2 out of
		// a maximum of 4 prints as gauge 0.5.
		Host.Set (host.play, "playerHP", 1f);
		Assert.Contains ("cutIn Untagged", screen);
		var beams = Beams ();
		// The background piece is captured so the time-stop item can be shown to freeze scrolling
		// and then release it.
		var bg = host.game.transform.parent.FindChild ("bg1/bg1a");
		Do ("wait 1.2");
		Assert.DoesNotContain ("cutIn", screen);
		var at = bg.position.x;
		if (item == 0) {
			Assert.Contains ("allBurst Untagged", screen);
			Do ("wait 0.3");
			Assert.DoesNotContain (Beams (), b => beams.Any (s => s.index == b.index));
		} else if (item == 1) {
			Assert.Equal (2f, PlayerHP);
			Assert.Contains ("sprite playerHPGauge: gauge 0.5", screen);
		} else {
			Assert.Contains ("timeAnime Untagged", screen);
			var shown = Beams ();
			Do ("wait 1.5");
			// For item 2, beams already shown keep the same screen positions through 1.5 seconds
			// of stopped time, and the background stays put until the effect ends.
			Assert.Equal (shown, Beams ().Where (b => shown.Any (s => s.index == b.index)));
			Assert.Equal (at, bg.position.x);
			Do ("wait 2");
			Assert.DoesNotContain ("timeAnime", screen);
			Assert.NotEqual (at, bg.position.x);
		}
	}

	[Fact]
	public void HitsLowerHPUntilGameOver ()
	{
		RunWithAChain ("normal");
		// Polls in 0.05 second steps, up to 5 seconds, until the first hit takes HP below the
		// starting 4.
		for (int i = 0; i < 100 && PlayerHP == 4f; i++)
			Do ("wait 0.05");
		// Hits lower HP in steps of 0.5, so 3 is expected to print as gauge 0.75 and a hit also
		// resets the combo to 0.
		Assert.True (PlayerHP < 4f && PlayerHP % 0.5f == 0f);
		Assert.Contains ("label comboLabel: 0", screen);
		Assert.Contains ("sprite playerHPGauge: gauge " + (PlayerHP / 4f).ToString ("0.##"), screen);
		WaitFor ("game_gameover");
		// The time label at game over is kept to show the timer is frozen afterwards, while beams
		// clear and the player falls more than one unit.
		var time = screen.Split ('\n').First (l => l.StartsWith ("label timeLabel"));
		var y = host.game.player.transform.position.y;
		Do ("wait 1");
		Assert.Empty (Beams ());
		Assert.Contains (time, screen);
		Assert.True (host.game.player.transform.position.y < y - 1f);
		Do ("wait 1.1");
		Assert.Contains ("label highScoreLabel", screen);
	}

	[Fact]
	public void TenWavesThenClear ()
	{
		host.Start ();
		// Disabling the player's collider lets no beam hit, so the run survives all ten waves.
		host.game.player.GetComponent<SphereCollider> ().enabled = false;
		Do ("normal");
		// At 00：00 the beams clear within 0.3 seconds, and 0.8 seconds later the next wave's timer
		// starts at 15 seconds.
		WaitFor ("00：00");
		Do ("wait 0.3");
		Assert.Empty (Beams ());
		Do ("wait 0.8");
		Assert.Contains ("label timeLabel: 00：15", screen);
		WaitFor ("00：14");
		// In wave two the game speed is 1.1 and the pool's maxColor is 4.
		Assert.Equal ((1.1f, 4), (Time.timeScale, Host.GetField<int> (host.pool, "maxColor")));
		// Allows up to 600 seconds, that is 6000 steps of 0.1 second, for all waves to finish.
		WaitFor ("game_clear", 600);
		Assert.Equal (10, host.play.waveNum);
		WaitFor ("sprite retry: button", 5);
	}

	[Fact]
	public void PauseStopsGameTimeAndResumesAtTheWaveSpeed ()
	{
		host.Start ();
		host.game.player.GetComponent<SphereCollider> ().enabled = false;
		Do ("normal");
		WaitFor ("WAVE 2", 30);
		// A pause pressed while the wave banner is up shows no PAUSE label; only the later press
		// at 00：14 pauses.
		Do ("pause");
		Assert.DoesNotContain ("PAUSE", screen);
		WaitFor ("00：14");
		Do ("pause");
		Assert.Contains ("label pauseLabel: PAUSE", screen);
		Assert.False (Bgm.isPlaying);
		var shown = Beams ();
		Do ("wait 3");
		// While paused, time does not advance, so beam positions and the 00：14 label stay the same
		// over three seconds.
		Assert.Equal (shown, Beams ());
		Assert.Contains ("00：14", screen);
		Do ("pause");
		// Resuming restores the wave's speed of 1.1, not 1.
		Assert.Equal (1.1f, Time.timeScale);
		Assert.True (Bgm.isPlaying);
		Assert.DoesNotContain ("PAUSE", screen);
	}

	[Fact]
	public void ResultCountsScoreIntoPowerWithALevelUp ()
	{
		PlayerPrefs.SetInt ("PrefsMyPower", 1090);
		RunWithAChain ("normal");
		WaitFor ("sprite ok: button");
		// Starting power 1090 plus the score 30 gives 1120, but the level-up panel with its ok
		// button appears while BPLabel reads 1100, with the next level's HP, stop time and
		// recovery shown beside the current ones.
		foreach (var line in new[] { "highScoreLabel: 30pt", "comboLabel: 3", "scoreLabel: 30pt", "BPLabel: 1100", "hpLabel: 100％ → 112.5％", "timeLabel: 3秒 → 3.5秒", "recoveryLabel: 25％ → 31.25％" })
			Assert.Contains ("label " + line, screen);
		Do ("ok");
		WaitFor ("sprite retry: button", 3);
		// After ok, counting finishes at 1120 and 380 remain to the next threshold of 1500.
		Assert.Contains ("label BPLabel: 1120", screen);
		Assert.Contains ("label remainBPLabel: 残り380", screen);
		Assert.Contains (Host.GetField<string[]> (host.result, "balloonText"), t => screen.Contains ("label balloonLabel: " + t));
		Assert.Equal ((1, 1120, 30), (PlayerPrefs.GetInt ("PrefsMyLevel", 0), PlayerPrefs.GetInt ("PrefsMyPower", 0), PlayerPrefs.GetInt ("PrefsHighScore", 0)));
		Assert.Contains ("interstitial shown", log.ToString ());
	}

	[Fact]
	public void ALevelUpOnTheLastCountEndsTheResultOnce ()
	{
		PlayerPrefs.SetInt ("PrefsMyLevel", 1);
		PlayerPrefs.SetInt ("PrefsMyPower", 1490);
		host.Start ();
		// A result of 3010 on top of 1490 power reaches 4500, passing four levels, so ok is
		// pressed once for each of levels 2 to 5.
		host.game.OnResult (60, 0, 3010);
		for (int level = 2; level <= 5; level++) {
			WaitFor ("sprite ok: button", 5);
			Do ("ok");
		}
		WaitFor ("sprite retry: button", 3);
		// The extra two seconds check that no further level-up panel appears and the saved level
		// stays 5.
		Do ("wait 2");
		Assert.Equal ((5, 4500), (PlayerPrefs.GetInt ("PrefsMyLevel", 0), PlayerPrefs.GetInt ("PrefsMyPower", 0)));
	}

	[Fact]
	public void RetryStartsTheSameModeAfreshAndTitleGoesBack ()
	{
		RunWithAChain ("endless");
		WaitFor ("sprite retry: button");
		Do ("retry");
		Do ("wait 2");
		Assert.Contains ("label timeLabel: ∞", screen);
		Assert.Contains ("label scoreLabel: 0", screen);
		Assert.Equal ((4f, 0), (PlayerHP, host.play.waveNum));
		WaitFor ("sprite retry: button");
		Do ("title");
		Assert.Contains ("sprite endless: button", screen);
		Assert.Equal ("home", Bgm.clip.name);
	}

	[Fact]
	public void RankingSendsAndShowsBothScores ()
	{
		host.Start ();
		// Clearing the log leaves only the ranking command's output, with the default power 1000
		// and high score 0.
		log.GetStringBuilder ().Clear ();
		Do ("ranking");
		foreach (var line in new[] { "sent goahead_battlepoint 1000", "sent goahead_highscore 0", "goahead_battlepoint best", "goahead_highscore best" })
			Assert.Contains ("ranking: " + line, log.ToString ());
	}

	[Fact]
	public void SharePostsPowerWithTheIconCopiedOnce ()
	{
		host.Start ();
		Do ("share");
		Do ("wait 0.1");
		var icon = Path.Combine (Application.persistentDataPath, "icon.png");
		Assert.Equal (File.ReadAllBytes (Path.Combine (Application.streamingAssetsPath, "icon.png")), File.ReadAllBytes (icon));
		Assert.Contains ("share: Twitter \"新感覚パズルゲーム！\\n俺に構わず先に行け！\\n戦闘力 1000\\n▼ ダウンロード\\n【AppStore】", log.ToString ());
		Assert.Contains ("【GooglePlay】 https://app-android.example/download\"  image " + icon, log.ToString ());
		// Overwriting the copied icon proves that a second share keeps the existing file and does
		// not copy it again.
		File.WriteAllText (icon, "kept");
		Do ("share");
		Do ("wait 0.1");
		Assert.Equal ("kept", File.ReadAllText (icon));
	}

	[Fact]
	public void ProgressCallsSaveAndSurviveARestart ()
	{
		host.Start ();
		var game = host.game;
		game.setMyLevel (7);
		// A level above 5 is stored as 5, and level 3 with power 1000 is not enough to level up.
		Assert.Equal (5, game.getMyLevel ());
		Assert.False (game.comfirmLevelUP ());
		game.setMyLevel (3);
		Assert.False (game.comfirmLevelUP ());
		game.addMyPower (2000);
		// With power 3000 the level-up check passes and raises level 3 to 4.
		Assert.True (game.comfirmLevelUP ());
		Assert.Equal (4, game.getMyLevel ());
		// Best time and high score return true only for a new value; setting the same value again
		// returns false.
		Assert.True (game.setBestTime (40));
		Assert.False (game.setBestTime (40));
		Assert.True (game.setHighScore (90));
		Assert.False (game.setHighScore (90));
		Assert.Equal ((7f, 6f, 2.5f, 6000), (game.getMyMaxHP (5), game.getMyStopTime (5), game.getMyRecovery (5), game.getLevelEnoughEXP (5)));
		Assert.Equal (1500, game.getNextLevelPoint ());
		var restarted = new Host ();
		restarted.Start ();
		// After a restart the singleton is the new host's game, and the progress saved above is
		// loaded back.
		game = GameManager.Instance;
		Assert.Same (restarted.game, game);
		Assert.Equal ((4, 3000, 40, 90), (game.getMyLevel (), game.getMyPower (), game.getBestTime (), game.getHighScore ()));
	}

	[Fact]
	public void BackgroundLoopsAndStops ()
	{
		host.Start ();
		var pieces = host.game.transform.parent.FindChild ("bg1");
		// The two background pieces are three units apart, and scrolling moves them about 0.2
		// units a second.
		Assert.Equal (3f, pieces.GetChild (1).position.x - pieces.GetChild (0).position.x, 3);
		var x = pieces.GetChild (0).position.x;
		Do ("wait 1");
		Assert.Equal (x + 0.2f, pieces.GetChild (0).position.x, 1);
		host.game.ScrollStop ();
		x = pieces.GetChild (0).position.x;
		Do ("wait 1");
		Assert.Equal (x, pieces.GetChild (0).position.x);
		host.game.ScrollStart ();
		Do ("wait 16");
		// After 16 more seconds of scrolling, about 3.2 units, the piece is expected back inside
		// the range from -3 to 0, which shows it loops.
		Assert.InRange (pieces.GetChild (0).position.x, -3f, 0f);
	}

	[Fact]
	public void ViewportFollowsItsAnchors ()
	{
		host.Start ();
		var view = Object.FindObjectOfType<UIViewport> ().GetComponent<Camera> ();
		Assert.True (view.enabled);
		// Each part of the rect is compared within 0.001, and the orthographic size equals the
		// rect height; the view is disabled once a normal run starts.
		Assert.Equal ((0.0714f, 0.2857f, 0.8571f, 0.6429f), (view.rect.x, view.rect.y, view.rect.width, view.rect.height), (a, b) => new[] { a.Item1 - b.Item1, a.Item2 - b.Item2, a.Item3 - b.Item3, a.Item4 - b.Item4 }.All (d => System.Math.Abs (d) < 1e-3));
		Assert.Equal (view.rect.height, view.orthographicSize, 4);
		Do ("normal");
		Do ("wait 2");
		Assert.False (view.enabled);
	}

	[Fact]
	public void PlayerBeamsFlyToTheEnemyInTwoSeconds ()
	{
		ChainItem (0);
		WaitFor ("PlayerBeam", 2);
		var beam = Object.FindObjectOfType<PlayerBeam> ().transform;
		Do ("wait 1");
		// A second into the flight the beam is still over half a unit short of the enemy, and at
		// two seconds it sits on the enemy's position.
		Assert.True (beam.position.x < host.game.enemyPosi.x - 0.5f);
		Do ("wait 1");
		Assert.Equal (host.game.enemyPosi.x, beam.position.x, 3);
		Assert.Equal (host.game.enemyPosi.y, beam.position.y, 3);
	}
}
