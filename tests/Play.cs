// Drives the host as a player would: a fresh save folder for each test, and drags aimed at beams
// read off the printed screen.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public abstract class Play
{
	protected readonly Host host;
	protected string screen;

	protected Play ()
	{
		Application.persistentDataPath = Path.Combine (Path.GetTempPath (), "puzzle-tests", Guid.NewGuid ().ToString ());
		host = new Host ();
	}

	protected string Do (string command)
	{
		return screen = host.Command (command);
	}

	// Beams shown on the screen: index, tag and screen position.
	protected (int index, string tag, string x, string y)[] Beams ()
	{
		return Regex.Matches (screen, @"^(\d+) (\S+) \((-?\d+), (-?\d+)\)$", RegexOptions.Multiline)
			.Select (m => (int.Parse (m.Groups [1].Value), m.Groups [2].Value, m.Groups [3].Value, m.Groups [4].Value)).ToArray ();
	}

	// Waits until some tag has count beams shown and returns the drag across them.
	protected string ChainOf (int count, Func<string, bool> tag = null)
	{
		for (int i = 0; i < 200; i++) {
			var group = Beams ().Where (b => tag == null ? b.tag != "Items" : tag (b.tag)).GroupBy (b => b.tag).FirstOrDefault (g => g.Count () >= count);
			if (group != null)
				return "drag " + string.Join (" ", group.Take (count).Select (b => b.x + " " + b.y));
			Do ("wait 0.1");
		}
		throw new Exception ("no chain of " + count + " on the screen:\n" + screen);
	}
}
