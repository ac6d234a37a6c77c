/*
 * The example host: the engine's part and no more. It builds the scene and the prefabs that the
 * scripts look up, runs frames of the engine stand-in, and turns typed commands into the player's
 * input and the physics' trigger events. Art, sounds and meshes are blank placeholders.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Program
{
	const string Commands = "commands: wait SECONDS, click STYLE, key KEY, axis NAME VALUE, touch X Y, untouch, tilt X Y Z, move X Z HEADING [SPEED], enter TAG, stay, quit";

	/// <summary>With the argument Menu, "parking" carries Menu.cs instead of Parking.cs.</summary>
	public static void Main(string[] args)
	{
		Load(args.Length > 0 && args[0] == "Menu");
		Console.WriteLine(Commands);
		Console.WriteLine(Run("wait 0.02"));
		string line;
		while (!EngineHost.quit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			try
			{
				Console.WriteLine(Run(line));
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e);
			}
		}
	}

	/// <summary>Starts the engine afresh and builds the scene and the prefabs.</summary>
	public static void Load(bool menu)
	{
		EngineHost.Reset();
		for (int model = 1; model <= 4; model++)
		{
			EngineHost.RegisterPrefab("Car" + model, Car("Car" + model));
			GameObject parked = Place("staticCar" + model, null, 0, 0, 0, 0);
			parked.tag = "staticCar";
			parked.AddComponent<Renderer>();
			parked.AddComponent<Collider>();
			EngineHost.RegisterPrefab("staticCar" + model, parked);
		}

		Transform outside = Place("outsideCameraPosition", null, 0, 8, 60, 180).transform;
		Place("Main Camera", null, 0, 14, 70, 180).AddComponent<CameraFollow>().followTransform = outside;
		GameObject checkpoint = Place("checkpoint", null, 0, 0, 0, 0);
		checkpoint.AddComponent<Renderer>();
		checkpoint.AddComponent<Collider>();
		checkpoint.AddComponent<Checkpoint>();
		GameObject arrow = Place("targetArrow", null, 0, 0, 0, 0);
		arrow.AddComponent<Renderer>();
		arrow.AddComponent<ArrowNextDestiny>();

		// 48 bays in four rows of twelve, all at yaw 0; the door is to the north.
		Transform bays = Place("carpositions", null, 0, 0, 0, 0).transform;
		for (int i = 0; i < 48; i++)
			Place("bay" + i, bays, -33 + 6 * (i % 12), 0, -24 + 12 * (i / 12), 0);
		Place("carAtDoor", null, 0, 0, 30, 180);
		Place("door", null, 0, 0, 36, 180).AddComponent<Door>();
		Place("SunLight", null, 0, 20, 0, 0).AddComponent<Light>();
		Place("road1_1", null, -60, 0, 48, 90);
		Place("road1_2", null, 60, 0, 48, 90);
		Place("road2_1", null, 60, 0, 52, 270);
		Place("road2_2", null, -60, 0, 52, 270);
		GameObject wall = Place("wall", null, 0, 0, -36, 0);
		wall.tag = "Walls";
		wall.AddComponent<Collider>();

		GameObject parking = Place("parking", null, 0, 0, 0, 0);
		MonoBehaviour game = menu ? (MonoBehaviour)parking.AddComponent<Menu>() : parking.AddComponent<Parking>();
		foreach (FieldInfo f in game.GetType().GetFields())
		{
			if (f.FieldType == typeof(AudioClip))
				f.SetValue(game, new AudioClip { name = f.Name });
		}
	}

	static GameObject Place(string name, Transform parent, float x, float y, float z, float heading)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = new Vector3(x, y, z);
		go.transform.rotation = Quaternion.Euler(0, heading, 0);
		return go;
	}

	/// <summary>A drivable car: Drive wired to four wheels, a body that feels crashes, engine smoke.</summary>
	static GameObject Car(string name)
	{
		GameObject car = Place(name, null, 0, 0, 0, 0);
		car.AddComponent<Rigidbody>();
		Drive drive = car.AddComponent<Drive>();
		drive.fwheelL = Place("wheelFL", car.transform, -0.8f, 0, 1.3f, 0).AddComponent<WheelCollider>();
		drive.fwheelR = Place("wheelFR", car.transform, 0.8f, 0, 1.3f, 0).AddComponent<WheelCollider>();
		drive.rwheelL = Place("wheelRL", car.transform, -0.8f, 0, -1.3f, 0).AddComponent<WheelCollider>();
		drive.rwheelR = Place("wheelRR", car.transform, 0.8f, 0, -1.3f, 0).AddComponent<WheelCollider>();
		GameObject body = Place("Body", car.transform, 0, 0, 0, 0);
		body.AddComponent<Renderer>();
		body.AddComponent<Collider>();
		body.AddComponent<CarCollision>();
		Place("brokenEngineSmoke", car.transform, 0, 0.5f, 1.5f, 0).AddComponent<ParticleEmitter>();
		return car;
	}

	/// <summary>Runs one command and its frames; gives what the last frame drew and the status line.</summary>
	public static string Run(string line)
	{
		string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		float[] n = new float[w.Length];
		for (int i = 1; i < w.Length; i++)
		{
			if (!float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i]))
				n[i] = float.NaN;
		}
		string command = w.Length == 0 ? "" : w[0] + " " + (w.Length - 1);
		bool numbers = Array.IndexOf(n, float.NaN, Math.Min(w.Length, command == "axis 2" ? 2 : 1)) < 0;
		Transform car = GameObject.Find("Main Camera").GetComponent<CameraFollow>().followTransform;
		Transform body = car ? car.FindChild("Body") : null;
		Collider bodyCollider = body ? body.GetComponent<Collider>() : null;
		int frames = 1;
		KeyCode key;

		if (command == "wait 1" && numbers)
			frames = Math.Max(1, (int)Math.Round(n[1] / EngineHost.FrameTime));
		else if (command == "click 1")
		{
			GUIEntry button = EngineHost.drawn.Find(e => e.kind == "button" && e.style == w[1]);
			if (button == null)
				return "the screen has no button " + w[1];
			// The button answers in this frame's OnGUI; the next frame shows what it led to.
			frames = 2;
			EngineHost.Click(new Vector2(button.rect.x + button.rect.width / 2, button.rect.y + button.rect.height / 2));
		}
		else if (command == "key 1" && Enum.TryParse(w[1], true, out key))
			EngineHost.KeyUp(key);
		else if (command == "axis 2" && numbers)
			EngineHost.axes[w[1]] = n[2];
		else if (command == "touch 2" && numbers)
			EngineHost.TouchDown(new Vector2(n[1], n[2]));
		else if (command == "untouch 0")
			EngineHost.TouchUp();
		else if (command == "tilt 3" && numbers)
			EngineHost.acceleration = new Vector3(n[1], n[2], n[3]);
		else if ((command == "move 3" || command == "move 4") && numbers && car && car.rigidbody)
		{
			car.position = new Vector3(n[1], car.position.y, n[2]);
			car.rotation = Quaternion.Euler(0, n[3], 0);
			car.rigidbody.velocity = car.rotation * Vector3.forward * (w.Length > 4 ? n[4] : 0f);
		}
		else if (command == "enter 1" && bodyCollider)
		{
			GameObject other = GameObject.FindGameObjectWithTag(w[1]);
			if (!other)
				return "nothing is tagged " + w[1];
			if (bodyCollider.enabled)
				body.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());
		}
		else if (command == "stay 0" && bodyCollider)
		{
			if (bodyCollider.enabled)
				GameObject.Find("checkpoint").SendMessage("OnTriggerStay", bodyCollider);
		}
		else
			return (bodyCollider || Array.IndexOf(new[] { "move", "enter", "stay" }, command.Split(' ')[0]) < 0 ? "not a command: " : "no car is driven: ") + line + "\n" + Commands;

		for (int i = 0; i < frames && !EngineHost.quit; i++)
			EngineHost.RunFrame();
		return Screen();
	}

	/// <summary>What the last frame's OnGUI drew, in order, and the status line, with the wheels'
	/// torques and steering while a car is driven.</summary>
	static string Screen()
	{
		StringBuilder text = new StringBuilder();
		foreach (GUIEntry entry in EngineHost.drawn)
			text.AppendLine("  " + entry);
		Transform car = GameObject.Find("Main Camera").GetComponent<CameraFollow>().followTransform;
		Transform checkpoint = GameObject.Find("checkpoint").transform;
		text.AppendFormat(CultureInfo.InvariantCulture, "score {0}  time {1}  life {2}  car {3} x {4:0.0} z {5:0.0} heading {6:0}  checkpoint x {7:0.0} z {8:0.0}",
			Game.score, Game.time, Game.carlife, car ? car.name : "none", car ? car.position.x : 0, car ? car.position.z : 0,
			car ? car.eulerAngles.y : 0, checkpoint.position.x, checkpoint.position.z);
		Drive drive = car ? car.GetComponent<Drive>() : null;
		if (drive)
			text.AppendFormat(CultureInfo.InvariantCulture, "  wheels motor {0:0} brake {1:0;-0;0} steer {2:0;-0;0}", drive.rwheelL.motorTorque, drive.rwheelL.brakeTorque, drive.fwheelL.steerAngle);
		return text.ToString();
	}
}
