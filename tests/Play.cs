using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the example host's scene afresh for each test and plays it with the host's
/// commands; what the stand-ins print is kept in log.</summary>
public abstract class Play : IDisposable
{
	protected readonly StringWriter log = new StringWriter();
	readonly TextWriter console = Console.Out;

	protected Play(bool menu = false)
	{
		Console.SetOut(log);
		Game.useSun = true;
		Game.useMusic = true;
		Game.isTimeOn = false;
		Game.control_type = Game.gameControlTypes.KEYBOARD;
		Program.Load(menu);
		Do("wait 0.02");
	}

	public void Dispose()
	{
		Console.SetOut(console);
	}

	/// <summary>Runs the commands; gives the last one's screen and status line.</summary>
	protected static string Do(params string[] commands)
	{
		string screen = "";
		foreach (string command in commands)
			screen = Program.Run(command);
		return screen;
	}

	protected static Transform Car { get { return GameObject.Find("Main Camera").GetComponent<CameraFollow>().followTransform; } }

	protected static Vector3 CheckpointAt { get { return GameObject.Find("checkpoint").transform.position; } }

	protected static Vector3 DoorAt { get { return GameObject.Find("carAtDoor").transform.position; } }

	protected static void StartRound(string control = null)
	{
		Do("click _buttonPlay");
		if (control != null)
			Do("click " + control);
		Do("click _buttonStart");
	}

	/// <summary>Puts the car on the checkpoint (or beside it) at that heading and speed, then lets
	/// the checkpoint's trigger see it for a frame.</summary>
	protected static string ParkAt(float heading, float offset = 0f, float speed = 0f)
	{
		Vector3 c = CheckpointAt;
		return Do(string.Format(CultureInfo.InvariantCulture, "move {0} {1} {2} {3}", c.x + offset, c.z, heading, speed), "stay");
	}

	/// <summary>Every scene object with that name.</summary>
	protected static List<GameObject> All(string name)
	{
		List<GameObject> found = new List<GameObject>();
		for (GameObject go; (go = GameObject.Find(name)) != null; go.name = "(counted)")
			found.Add(go);
		found.ForEach(go => go.name = name);
		return found;
	}

	protected static int ParkedCars()
	{
		int count = 0;
		for (int i = 0; i < 48; i++)
		{
			if (GameObject.Find("staticCar_" + i))
				count++;
		}
		return count;
	}

	/// <summary>The index of the bay at that point, or -1.</summary>
	protected static int BayAt(Vector3 p)
	{
		Transform bays = GameObject.Find("carpositions").transform;
		for (int i = 0; i < bays.childCount; i++)
		{
			Vector3 b = bays.GetChild(i).position;
			if (Mathf.Abs(b.x - p.x) < 0.01f && Mathf.Abs(b.z - p.z) < 0.01f)
				return i;
		}
		return -1;
	}
}
