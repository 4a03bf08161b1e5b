// The rules and branches that the jobs rest on.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks rules under the jobs: a broken chain scores nothing and leaves every pooled beam
/// selectable, level 5 stays at 5 with an endless remainder, and a set reset flag wipes saved
/// progress.
/// </summary>
public class RuleTests : Play
{
	[Fact]
	public void ChainOfTwoOrAnotherTagIsNotScoredAndCanBePickedAgain ()
	{
		host.Start ();
		Do ("normal");
		Do ("wait 8");
		var chain = ChainOf (3);
		// Waits until a beam with a different tag is shown, so a mixed drag can be built.
		while (!Beams ().Any (b => b.tag != chain [0].tag)) {
			Do ("wait 0.1");
			chain = ChainOf (3);
		}
		var other = Beams ().First (b => b.tag != chain [0].tag);
		Do (Drag (new[] { chain [0], other, chain [1] }));
		Assert.Contains ("label scoreLabel: 0", screen);
		Assert.DoesNotContain ("line Untagged", screen);
		// After the rejected drag every pooled beam's collider is enabled again, so a following
		// chain of three still scores 30.
		Assert.All (Host.GetField<System.Collections.Generic.List<EnemyBeam>> (host.pool, "pooledObjectList"), b => Assert.True (b.GetComponent<SphereCollider> ().enabled));
		Do (Drag (ChainOf (3)));
		Assert.Contains ("label scoreLabel: 30", screen);
	}

	[Fact]
	public void LevelFiveStaysAndShowsNoNextLevel ()
	{
		PlayerPrefs.SetInt ("PrefsMyLevel", 5);
		RunWithAChain ("normal");
		WaitFor ("sprite retry: button");
		Assert.Contains ("label remainBPLabel: 残り ∞", screen);
		Assert.Contains ("sprite bar: gauge 1", screen);
		// At level 5, power grows from 1000 to 1030 but the level stays, the bar is full and no
		// next threshold is shown.
		Assert.Contains ("label BPLabel: 1030", screen);
		Assert.Equal ((5, 1030), (PlayerPrefs.GetInt ("PrefsMyLevel", 0), PlayerPrefs.GetInt ("PrefsMyPower", 0)));
	}

	[Fact]
	public void NewInstallDefaultsAndResetFlagWipesSavedProgress ()
	{
		host.Start ();
		Assert.Equal ((0, 1000, 0, 0), (host.game.getMyLevel (), host.game.getMyPower (), host.game.getBestTime (), host.game.getHighScore ()));
		host.game.setMyLevel (3);
		host.game.setHighScore (50);
		var restarted = new Host ();
		// The flag is set before Start, so loading clears the saved level and high score back to
		// the defaults.
		Host.Set (restarted.game, "resetFlag", true);
		restarted.Start ();
		Assert.Equal ((0, 1000, 0), (restarted.game.getMyLevel (), restarted.game.getMyPower (), restarted.game.getHighScore ()));
		Assert.Equal (0, PlayerPrefs.GetInt ("PrefsMyLevel", 0));
	}
}
