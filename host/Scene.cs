// The game's scene, built in code as Unity would load it: every object and serialized value that
// the scripts read, private fields set by name. Sprites and clips are blank, carrying only a name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public partial class Host
{
	public readonly GameManager game;
	public readonly PlayPazzleManager play;
	public readonly ResultManager result;
	public readonly BeamPool pool;
	/// <summary>
	/// Parent of the whole scene, built inactive. Start activates it, and that one SetActive sends
	/// Awake and then OnEnable object by object down the tree, parents before children, to every
	/// behaviour that has been waiting.
	/// </summary>
	readonly GameObject root;

	public Host ()
	{
		// Command's float.Parse and Show's number formats follow this culture, so "0.5" parses
		// with a dot whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// The engine keeps objects, timers, routines and tweens in static lists. Resetting clears
		// what an earlier Host left there and sets time back to 0.
		Engine.Reset ();
		UnityEngine.Screen.width = 960;
		UnityEngine.Screen.height = 640;
		// Everything waits under an inactive root, so that Awake comes once all values are set.
		root = Node ("Scene", null, 0, 0, false);
		var r = root.transform;

		var mainCamera = Node ("Main Camera", r);
		// Camera.main picks the enabled camera with this tag, and Show places every sprite through
		// it.
		mainCamera.tag = "MainCamera";
		mainCamera.transform.localPosition = new Vector3 (0, 0, -10);
		// With a 640-pixel screen and orthographicSize 0.7, one world unit is 640 / 1.4 ≈ 457
		// pixels. So a sprite 1 unit right of the camera prints at x ≈ 480 + 457 = 937.
		var camera = Add<Camera> (mainCamera, "orthographicSize", 0.7f);

		var cPositions = Node ("cPositions", r);
		// Positions add up through parents: PlayerPosi is at world x -1.3 + 0.3 = -1.0, and
		// EnemyPosi at 1.3 - 0.1 = 1.2.
		Node ("PlayerPosi", Node ("Anchor(Left)", cPositions.transform, -1.3f).transform, 0.3f);
		Node ("EnemyPosi", Node ("Anchor(Right)", cPositions.transform, 1.3f).transform, -0.1f);

		var hero = Node ("Player", r, 0.8f);
		// The kinematic body gets zero velocity each physics step, so it never moves the player.
		// It is needed because Physics.Step only pairs colliders whose first one has a Rigidbody.
		// A beam counts as touching within 0.4 + 0.08 = 0.48 units.
		var player = Add<Player> (hero, "mySp", Renderer (hero, "player"), "myTrans", hero.transform,
			"myRigid", Add<Rigidbody> (hero, "useGravity", false, "isKinematic", true), "myCollider", Add<SphereCollider> (hero, "radius", 0.4f));
		// Sprites expands to name and value pairs; for example, normalSp gets a sprite named
		// player_normalSp.
		Set (player, Sprites ("player", "normalSp", "stanceSp", "attackSp1", "attackSp2", "snapSp1", "snapSp2", "damage1", "damage2"));
		var foe = Node ("Enemy", r, 1.2f);
		var enemy = Add<Enemy> (foe, "mySp", Renderer (foe, "enemy"), "myTrans", foe.transform);
		Set (enemy, Sprites ("enemy", "normalSp", "stanceSp", "attackSp1", "attackSp2"));
		var party = Node ("Party", r, 0.58f);
		Renderer (Node ("Partner", party.transform), "partner");

		// The title, play and result screens.
		var ui = Node ("UI Root", r).transform;
		var title = Add<UIWidget> (Node ("Title", ui));
		var topLeft = Node ("ViewTopLeft", title.transform, -0.9f, 0.6f).transform;
		var bottomRight = Node ("ViewBottomRight", title.transform, 0.9f, -0.3f).transform;
		// Built inactive, so the scripts on this screen get no Awake until it is shown, and its
		// labels stay out of Show until then.
		var playScreen = Node ("Play", ui, 0, 0, false);
		Add<UIWidget> (playScreen);
		// infoText, speeds and defenseTimes have ten entries each; Enumerable.Range(1, 10) gives
		// "WAVE 1" through "WAVE 10".
		play = Add<PlayPazzleManager> (playScreen, "mainCamera", camera, "targetBeams", new List<int> (), "targetColliders", new List<Collider> (),
			"infoText", Enumerable.Range (1, 10).Select (i => "WAVE " + i).ToArray (),
			"speeds", new[] { 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 2f },
			"defenseTimes", new[] { 10, 15, 20, 25, 30, 35, 40, 45, 50, 60 }, "enemyPower", 0.5f,
			"howto", Sprite (playScreen, "howto", "howto", false), "gameResult", Sprite (playScreen, "gameResult", null, false),
			"playerHPGauge", Sprite (playScreen, "playerHPGauge", "gauge"),
			"characterBalloon", Node ("characterBalloon", playScreen.transform, 0, 0, false),
			"pauseLabel", Node ("pauseLabel", playScreen.transform, 0, 0, false),
			"cutIn", Effect (playScreen, "cutIn", 1f), "timeAnime", Effect (playScreen, "timeAnime", 1f),
			"allBurst", Effect (playScreen, "allBurst", 2.2f), "recoveryAnime", Effect (playScreen, "recoveryAnime", 1f));
		Labels (play, playScreen.transform, "infoLabel", "battlePointLabel", "timeLabel", "comboLabel", "scoreLabel");
		// This label sits under the inactive characterBalloon, so Show lists it only while that
		// balloon is active.
		Labels (play, GetField<GameObject> (play, "characterBalloon").transform, "balloonLabel");
		Add<UILabel> (GetField<GameObject> (play, "pauseLabel"), "text", "PAUSE");
		// Labels has just stored the label in play's field, so it is read back by name to hide it.
		GetField<UILabel> (play, "infoLabel").gameObject.SetActive (false);
		// Three beams at x -1 and y -0.2, 0 and 0.2 under the allBurst effect, which is built
		// inactive. Show lists them only while that effect is showing.
		foreach (var y in new[] { -0.2f, 0f, 0.2f }) {
			var beam = Node ("PlayerBeam", GetField<Animation> (play, "allBurst").transform, -1f, y);
			Renderer (beam, "playerbeam");
			Add<PlayerBeam> (beam);
		}
		// Command presses a button only while it is active in the hierarchy, so "pause" does
		// nothing until the play screen shows.
		Button (playScreen.transform, "pause", play.PauseResume);
		// Set here because the player was built before play existed.
		Set (player, "playManager", play);

		var resultScreen = Node ("Result", ui, 0, 0, false);
		Add<UIWidget> (resultScreen);
		result = Add<ResultManager> (resultScreen, "balloonText", new[] { "まだまだ行ける！", "次は負けない！", "ナイスファイト！" },
			"bar", Sprite (resultScreen, "bar", "gauge"), "balloon", Sprite (resultScreen, "balloon", "balloon"),
			"buttons", Node ("buttons", resultScreen.transform), "powerUP", Node ("powerUP", resultScreen.transform, 0, 0, false));
		Labels (result, resultScreen.transform, "highScoreLabel", "comboLabel", "totalTimeLabel", "scoreLabel", "addscoreLabel", "BPLabel", "remainBPLabel");
		var balloon = GetField<UISprite> (result, "balloon").gameObject;
		Labels (result, balloon.transform, "balloonLabel");
		// Disabled before the result screen first shows, so activating the screen alone doesn't
		// start the fade. Enabling the tween later takes Time.time as its start, and alpha goes
		// from 0 to 1 in 0.5 s.
		Set (result, "balloonAnime", Add<TweenAlpha> (balloon, "from", 0f, "to", 1f, "duration", 0.5f));
		GetField<TweenAlpha> (result, "balloonAnime").enabled = false;
		var powerUP = GetField<GameObject> (result, "powerUP").transform;
		Labels (result, powerUP, "hpLabel", "timeLabel", "recoveryLabel");
		// "ok" sits under the inactive powerUP object, so it acts only once powerUP is shown.
		Button (powerUP, "ok", result.comfirm);

		// The beams: 12 rows of 3, named after their index in the pool, and the smoke they burst into.
		var poolObject = Node ("BeamPool", r);
		pool = Add<BeamPool> (poolObject);
		// A disabled behaviour still gets Awake when root is activated, but it gets no OnEnable,
		// Start or Update until it is enabled.
		pool.enabled = false;
		var beams = new List<EnemyBeam> ();
		var rows = new List<Beams> ();
		for (int i = 0; i < 12; i++) {
			var row = Node ("Beams" + i, poolObject.transform, 0, 0, false);
			rows.Add (Add<Beams> (row, "id", i, "init", true, "speed", 5f, "delay", 0.5f, "beamPool", pool, "myTrans", row.transform));
			for (int j = 0; j < 3; j++) {
				// Beam objects are named by their index in the pool list: row i, slot j is 3 * i +
				// j, so row 2, slot 1 is "7".
				var b = Node ((3 * i + j).ToString (), row.transform, 0, 0, false);
				var center = Renderer (Node ("center", b.transform), "center");
				// A disabled renderer is skipped by Show.
				center.enabled = false;
				var line = Node ("line", b.transform, 0, 0, false);
				Renderer (line, "line");
				// The beam's own renderer starts with no sprite, so Show skips it until a sprite
				// is assigned.
				beams.Add (Add<EnemyBeam> (b, "mySp", Renderer (b, null), "center", center, "smoke", Art ("smoke"),
					"myCollider", Add<SphereCollider> (b, "radius", 0.08f), "myTrans", b.transform, "myLine", line.transform));
			}
		}
		var smokes = new List<Smoke> ();
		for (int i = 0; i < 16; i++) {
			var s = Node ("smoke", r, 0, 0, false);
			Renderer (s, "smoke");
			var anime = Add<Animation> (s);
			// A 0.3-second clip keeps isPlaying true for 18 frames at 60 frames a second.
			anime.clips ["smoke"] = 0.3f;
			smokes.Add (Add<Smoke> (s, "myAnime", anime, "myTrans", s.transform));
		}
		// colors holds six sprites, beam0 to beam5. colorTypes has ten entries from 3 to 6, and
		// items has three sprites.
		Set (pool, "pazzleManager", play, "myTrans", poolObject.transform, "number", 1, "posiY", new[] { -0.3f, 0f, 0.3f },
			"pooledObjectList", beams, "pooledObjectsList", rows, "pooledSmokeList", smokes,
			"colors", Enumerable.Range (0, 6).Select (i => Art ("beam" + i)).ToArray (), "colorTypes", new[] { 3, 4, 4, 4, 5, 5, 5, 6, 6, 6 },
			"items", Enumerable.Range (0, 3).Select (i => Art ("item" + i)).ToArray ());
		// Set once the pool exists, since play was built earlier.
		Set (play, "enemyBeams", pool);

		var gameObject = Node ("GameManager", r);
		var gameStart = Add<Animation> (gameObject);
		// The 1.5-second GameStart clip lasts 90 frames.
		gameStart.clips ["GameStart"] = 1.5f;
		game = Add<GameManager> (gameObject, "objCamera", camera, "tWidget", title, "pWidget", playScreen.GetComponent<UIWidget> (),
			"rWidget", resultScreen.GetComponent<UIWidget> (), "resultManager", result, "cPositions", cPositions,
			"player", player, "enemy", enemy, "party", party.transform, "bg1", Background (r, "bg1", 0.3f), "bg2", Background (r, "bg2", -0.6f),
			"myAnime", gameStart, "audioBGM", Add<AudioSource> (gameObject), "audioSE", Add<AudioSource> (gameObject),
			"aClipBGM", new[] { Clip ("home"), Clip ("game"), Clip ("result") }, "playAudio", GameManager.PlayAudio.stop,
			"exp", new[] { 1100, 1500, 2000, 3000, 4500, 6000 }, "maxHp", new[] { 4f, 4.5f, 5f, 5.5f, 6f, 7f },
			"stopTime", new[] { 3f, 3.5f, 4f, 4.5f, 5f, 6f }, "recovery", new[] { 1f, 1.25f, 1.5f, 1.75f, 2f, 2.5f },
			"adfuri", Add<AdfurikunUtility> (Node ("Adfurikun", r)));
		// Each sound effect field gets a clip of the same name.
		foreach (var se in new[] { "beamlineSE", "burstSE", "enemySE", "countSE", "cutInSE", "recoverySE", "timeStopSE" })
			Set (game, se, Clip (se));

		foreach (var command in new[] { "normal", "endless" })
			Button (title.transform, command, () => game.OnGame (command == "normal" ? "0" : "1"));
		var resultButtons = GetField<GameObject> (result, "buttons").transform;
		Button (resultButtons, "retry", game.OnRetry);
		Button (resultButtons, "title", game.OnTitle);
		// Each of these commands now has two buttons. Command takes the first one in the list
		// whose screen is active; if neither screen shows, press is null and nothing happens.
		foreach (var screen in new[] { title.transform, resultButtons }) {
			Button (screen, "ranking", game.OnRanking);
			Button (screen, "share", game.OnTwitter);
		}

		// This camera has no MainCamera tag, so Camera.main never returns it.
		var viewport = Node ("Viewport Camera", r);
		Add<Camera> (viewport);
		Add<UIViewport> (viewport, "sourceCamera", camera, "topLeft", topLeft, "bottomRight", bottomRight);
	}

	static GameObject Node (string name, Transform parent, float x = 0f, float y = 0f, bool active = true)
	{
		var g = new GameObject (name);
		// Passing false keeps the local position, which the next line sets relative to the parent.
		g.transform.SetParent (parent, false);
		g.transform.localPosition = new Vector3 (x, y);
		g.SetActive (active);
		return g;
	}

	static T Add<T> (GameObject g, params object[] fields) where T : Component, new ()
	{
		var c = g.AddComponent<T> ();
		// Fields are set after AddComponent. Under the inactive root no Awake or OnEnable has run
		// yet, so scripts see these values when they wake. On an active object they would wake
		// first.
		Set (c, fields);
		return c;
	}

	// Sets serialized fields by name, private ones included, as Unity's scene loader does.
	public static void Set (object target, params object[] fields)
	{
		// Arguments come in name and value pairs. A name the type lacks gives a null FieldInfo and
		// throws.
		for (int i = 0; i < fields.Length; i += 2)
			Field (target, (string)fields [i]).SetValue (target, fields [i + 1]);
	}

	public static T GetField<T> (object target, string name)
	{
		return (T)Field (target, name).GetValue (target);
	}

	static FieldInfo Field (object target, string name)
	{
		// Type.GetField finds private fields declared on the object's own class, but not private
		// fields declared on a base class.
		return target.GetType ().GetField (name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
	}

	static Sprite Art (string name)
	{
		return new Sprite { name = name };
	}

	static AudioClip Clip (string name)
	{
		return new AudioClip { name = name };
	}

	static object[] Sprites (string prefix, params string[] fields)
	{
		// For example, Sprites("enemy", "normalSp") gives { "normalSp", sprite "enemy_normalSp" }.
		return fields.SelectMany (f => new object[] { f, Art (prefix + "_" + f) }).ToArray ();
	}

	static SpriteRenderer Renderer (GameObject g, string sprite)
	{
		// A null name leaves the renderer without a sprite, which Show skips.
		return Add<SpriteRenderer> (g, "sprite", sprite == null ? null : Art (sprite));
	}

	static UISprite Sprite (GameObject parent, string name, string sprite, bool active = true)
	{
		return Add<UISprite> (Node (name, parent.transform, 0, 0, active), "spriteName", sprite);
	}

	static void Labels (Component owner, Transform parent, params string[] fields)
	{
		foreach (var f in fields)
			Set (owner, f, Add<UILabel> (Node (f, parent)));
	}

	// An effect that plays its clip when shown.
	static Animation Effect (GameObject parent, string name, float length)
	{
		var g = Node (name, parent.transform, 0, 0, false);
		Renderer (g, name);
		var anime = Add<Animation> (g, "clip", name);
		// The clip plays from OnEnable each time the effect is shown; allBurst's 2.2 s lasts 132
		// frames.
		anime.clips [name] = length;
		return anime;
	}

	// Two pieces that MyGrid lays out, as the editor does when the scene is saved.
	static BGScroller Background (Transform parent, string name, float y)
	{
		var g = Node (name, parent, -3f, y);
		var a = Node (name + "a", g.transform);
		var b = Node (name + "b", g.transform);
		Renderer (a, name);
		Renderer (b, name);
		Add<MyGrid> (g, "myChildTrans", new List<Transform> (), "CellWidth", 3f);
		// SendMessage calls OnValidate even though the object is inactive, and MyGrid already has
		// its fields, since Add set them.
		g.SendMessage ("OnValidate");
		return Add<BGScroller> (g, "scrollSpeed", 0.2f, "tileSizeX", 945f, "myTrans1", a.transform, "myTrans2", b.transform);
	}

	void Button (Transform parent, string command, Action press)
	{
		var b = Node (command, parent);
		Add<UISprite> (b, "spriteName", "button");
		// Show prints it as "sprite retry: button 1", since fillAmount starts at 1.
		buttons.Add ((b, command, press));
	}
}
