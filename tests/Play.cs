// Drives the host as a player would: a fresh save folder and log for each test, and drags aimed at
// beams read off the printed screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public abstract class Play
{
	protected readonly Host host;
	protected readonly StringWriter log = new StringWriter ();
	protected string screen;

	protected Play ()
	{
		Application.persistentDataPath = Path.Combine (Path.GetTempPath (), "puzzle-tests", Guid.NewGuid ().ToString ());
		Console.SetOut (log);
		host = new Host ();
	}

	protected string Do (string command)
	{
		return screen = host.Command (command);
	}

	// Runs frames until the screen shows text, a second at most per try.
	protected void WaitFor (string text, int seconds = 60)
	{
		for (int i = 0; i < seconds * 10 && !Do ("wait 0.1").Contains (text); i++) {
		}
		Assert.Contains (text, screen);
	}

	// Beams shown on the screen: index, tag and screen position.
	protected List<(int index, string tag, string at)> Beams ()
	{
		return Regex.Matches (screen, @"^(\d+) (\S+) \((-?\d+, -?\d+)\)$", RegexOptions.Multiline)
			.Select (m => (int.Parse (m.Groups [1].Value), m.Groups [2].Value, m.Groups [3].Value.Replace (",", ""))).ToList ();
	}

	// Waits until count beams of one colour show and gives them.
	protected List<(int index, string tag, string at)> ChainOf (int count)
	{
		for (int i = 0; i < 100; i++) {
			var group = Beams ().Where (b => b.tag != "Items").GroupBy (b => b.tag).FirstOrDefault (g => g.Count () >= count);
			if (group != null)
				return group.Take (count).ToList ();
			Do ("wait 0.1");
		}
		throw new Exception ("no chain of " + count + " on the screen:\n" + screen);
	}

	protected static string Drag (IEnumerable<(int index, string tag, string at)> beams)
	{
		return "drag " + string.Join (" ", beams.Select (b => b.at));
	}

	// A run in that mode, with a chain of three taken once the beams show.
	protected void RunWithAChain (string mode)
	{
		host.Start ();
		Do (mode);
		Do ("wait 8");
		Do (Drag (ChainOf (3)));
	}

	// A normal run whose first beam is an item, taken as item n in a chain with two beams.
	protected void ChainItem (int n)
	{
		screen = host.Start ();
		Host.Set (host.pool, "number", 64);
		Do ("normal");
		WaitFor ("Items");
		var chain = ChainOf (2);
		var item = Beams ().First (b => b.tag == "Items");
		Host.GetField<List<EnemyBeam>> (host.pool, "pooledObjectList") [item.index].itemNum = n;
		Do (Drag (chain.Prepend (item)));
	}
}
