using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One short test a job, played through the example host's scene.</summary>
public class JobTests : Play
{
	[Fact]
	public void AttractSceneDrivesFourCarsAlongTheRoadsUnderABanner()
	{
		List<GameObject> cars = All("outsideCar");
		// Vector3 is a struct, so before keeps the starting positions, while
		// cars[i].transform.position reads the moved ones after the wait.
		List<Vector3> before = cars.ConvertAll(c => c.transform.position);
		Do("wait 1");

		Assert.Equal(4, cars.Count);
		for (int i = 0; i < 4; i++)
		{
			Assert.NotEqual(before[i].x, cars[i].transform.position.x);
			// This checks for exact float equality, so each car's z must land exactly on 48 or 52,
			// not merely near it.
			Assert.Contains(cars[i].transform.position.z, new[] { 48f, 52f });
		}
		// Car is whatever the camera's CameraFollow follows. Before any round starts, that is the
		// object named outsideCameraPosition.
		Assert.Equal("outsideCameraPosition", Car.name);
		Assert.Contains("AdmobAd.LoadBannerAd SMART_BANNER BOTTOM", log.ToString());
		Assert.Contains("AdmobAd.ShowBannerAd", log.ToString());

		// Nine laps end in 15 s, each with a colour drawn from three: one at least is new.
		List<Texture> colours = cars.ConvertAll(c => c.renderer.material.GetTexture("_MainTex"));
		Do("wait 15");
		// The predicate passes when at least one index from 0 to 3 has a changed texture. The !=
		// goes through Object's operator, which compares references.
		Assert.Contains(Enumerable.Range(0, 4), i => cars[i].renderer.material.GetTexture("_MainTex") != colours[i]);
	}

	[Fact]
	public void MainMenuButtonsReachTheirScreens()
	{
		Assert.Contains("texture creditos", Do("click _buttonCredits"));
		Assert.Contains("button _buttonPlay", Do("click _buttonClose"));
		Assert.Contains("texture cuadro_settings", Do("click _buttonConfig"));
		Assert.Contains("button _buttonPlay", Do("click _buttonClose"));
		Do("click _buttonMoreGames");
		Assert.Contains("Application.OpenURL http://m.moregames.example/", log.ToString());
		Assert.Contains("button _buttonStart", Do("click _buttonPlay"));
	}

	[Fact]
	public void ConfigTogglesLightsMusicAndSound()
	{
		// Do returns only the last command's screen, so these asserts see the settings screen
		// after all three toggles.
		string screen = Do("click _buttonConfig", "click _buttonSetLights", "click _buttonSetMusic", "click _buttonSetAudio");

		Assert.Contains("_buttonSetLights shadows_off", screen);
		Assert.Contains("_buttonSetMusic music_off", screen);
		Assert.Contains("_buttonSetAudio sound_off", screen);
		Assert.False(Game.useSun);
		Assert.False(Game.useMusic);
		// GetComponentsInChildren lists the object's own components before its children's, depth
		// first, so index 0 is the first source found in that order.
		Assert.False(GameObject.Find("parking").GetComponentsInChildren<AudioSource>()[0].isPlaying);
		Assert.True(AudioListener.pause);
		Do("click _buttonClose", "click _buttonPlay");
		Assert.False(GameObject.Find("SunLight").GetComponent<Light>().enabled);
	}

	[Fact]
	public void NewRoundParks42CarsAndPutsTheCheckpointOnAFreeBay()
	{
		StartRound();
		Do("wait 0.1");

		Assert.Equal(42, ParkedCars());
		int bay = BayAt(CheckpointAt);
		Assert.True(bay >= 0);
		// Assert.False on a GameObject uses Object's implicit bool, which is false for both null
		// and destroyed objects, so this means no car is parked in that bay.
		Assert.False(GameObject.Find("staticCar_" + bay));
		Assert.Equal(90, Game.time);
		Assert.Equal(DoorAt, Car.position);
		Assert.Equal(new Vector3(Car.position.x, 6.6f, Car.position.z), GameObject.Find("targetArrow").transform.position);
	}

	[Fact]
	public void KeyboardReachesTheWheelsOnlyOnceStartedAndNotWhilePaused()
	{
		Do("click _buttonPlay", "axis Vertical 1", "axis Horizontal -0.5");
		Drive drive = Car.GetComponent<Drive>();
		Assert.Equal(0f, drive.rwheelL.motorTorque);

		Do("click _buttonStart");
		Assert.Equal(30f, drive.rwheelL.motorTorque);
		Assert.Equal(-15f, drive.fwheelR.steerAngle);

		// The camera settles behind the car: 13.58 back and 6.79 up.
		Do("move 10 0 90", "wait 2");
		Vector3 camera = GameObject.Find("Main Camera").transform.position;
		Assert.True((camera - new Vector3(10 - 13.58f, 6.79f, 0)).magnitude < 0.1f);

		// Escape in a round pauses it, and the wheels get no torque or steering but a brake torque
		// of 30.
		Do("key Escape");
		Assert.Equal(0f, drive.rwheelR.motorTorque);
		Assert.Equal(30f, drive.rwheelR.brakeTorque);
		Assert.Equal(0f, drive.fwheelL.steerAngle);
	}

	[Fact]
	public void OnScreenButtonsReachTheWheels()
	{
		StartRound("_buttonControl1");
		Drive drive = Car.GetComponent<Drive>();

		Do("touch 76 330", "wait 0.04");
		Assert.Equal(30f, drive.rwheelL.motorTorque);
		// Untouch ends the accelerator press before the second touch, so torque drops to 0 while
		// steering reaches 30.
		Do("untouch", "touch 775 423", "wait 0.04");
		Assert.Equal(0f, drive.rwheelL.motorTorque);
		Assert.Equal(30f, drive.fwheelL.steerAngle);
	}

	[Fact]
	public void TiltAndPedalsReachTheWheels()
	{
		StartRound("_buttonControl2");
		Drive drive = Car.GetComponent<Drive>();

		Do("tilt 0.2 0 0", "wait 0.1");
		// The third argument compares to 3 decimal places, because the angle comes from the float
		// tilt value.
		Assert.Equal(15f, drive.fwheelL.steerAngle, 3);
		Do("touch 76 420", "wait 0.04");
		Assert.Equal(30f, drive.rwheelR.motorTorque);
	}

	[Fact]
	public void BayParkIsScoredRankedAndAnotherParkedCarIsHandedOver()
	{
		StartRound();
		Transform first = Car;
		int bay = BayAt(CheckpointAt);
		string screen = Do(ParkAt(12), "wait 1");

		Assert.True(Game.score >= 500);
		Assert.Matches("texture (perfect|excellent|very_good|good) ", screen);
		Assert.Contains("label _addedScoreLabel \"+" + Game.score + "\"", screen);
		// The parked car's Transform reads false once it has been destroyed, and its bay then
		// holds a new staticCar object.
		Assert.False(first);
		Assert.True(GameObject.Find("staticCar_" + bay));
		Assert.Equal(42, ParkedCars());
		Assert.StartsWith("Car", Car.name);
		// After a bay park the checkpoint moves to the door, so the next leg ends there.
		Assert.Equal(DoorAt, CheckpointAt);
		Do("axis Vertical 1");
		Assert.Equal(30f, Car.GetComponent<Drive>().rwheelL.motorTorque);
	}

	[Fact]
	public void DoorParkSendsTheCarOutAndPutsANewOneAtTheDoor()
	{
		StartRound();
		Do(ParkAt(12), "wait 20");
		Transform leaving = Car;
		int score = Game.score;
		// ParkAt runs its own commands through Do, so it needs no Do around it.
		ParkAt(270);
		Assert.True(Game.score > score);

		Do("wait 0.5");
		Assert.True(leaving.position.z > DoorAt.z);
		Assert.NotEqual(0f, GameObject.Find("door").transform.eulerAngles.z);
		Do("wait 0.6");
		// By now 1.1 s have passed since the door park, and the leaving car has been destroyed.
		Assert.False(leaving);
		Assert.Equal(DoorAt, Car.position);
		int bay = BayAt(CheckpointAt);
		Assert.True(bay >= 0);
		Assert.False(GameObject.Find("staticCar_" + bay));

		// The new car's leg has its own clock: parked at once, its time part is near 0.
		score = Game.score;
		ParkAt(12);
		Assert.InRange(Game.score - score, 500, 4500);
	}

	[Fact]
	public void CrashesCostLifeAndABrokenCarEndsTheRound()
	{
		StartRound();
		Do("move 0 0 180 3", "enter Walls");
		Assert.Equal(40, Game.carlife);
		Assert.True(Car.FindChild("brokenEngineSmoke").particleEmitter.emit);

		Do("move 0 0 180 5", "enter Walls");
		Assert.Equal(0, Game.carlife);
		Assert.Contains("texture carisbroken", Do("wait 1.6"));
	}

	[Fact]
	public void TimeRunningOutEndsTheRound()
	{
		StartRound();
		// The trailing space keeps "time 1" from matching 10 to 19.
		Assert.Contains("time 1 ", Do("wait 89.5"));
		Do("wait 1");
		Assert.Equal(0, Game.time);
		Assert.Contains("texture timeup", Do("wait 1.6"));
	}

	[Fact]
	public void ResultsShowTheScoreSendItToTheRankingAndRetry()
	{
		StartRound();
		Do(ParkAt(12), "wait 0.2", "move 0 0 180 5", "enter Walls");
		string results = Do("wait 1.6");

		Assert.Contains("label _resultsScoreLabel \"" + Game.score + "\"", results);
		Assert.Contains("AdmobAd.ShowInterstitialAd", log.ToString());
		Do("click _buttonRanking");
		// The \b word boundaries stop the score from matching inside a longer number on the
		// leaderboard line.
		Assert.Matches("Leaderboard parking_score: .*\\b" + Game.score + "\\b", log.ToString());
		Assert.Contains("button _buttonStart", Do("click _buttonRetry"));
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void PauseResumesOrGoesBackToTheMenuWithTheParkingCleared()
	{
		StartRound();
		Transform car = Car;
		Assert.Contains("button _buttonResume", Do("click _buttonPause"));
		int time = Game.time;
		Do("wait 2");
		// The pause freezes Game.time, and resuming lets 2 s of waiting take exactly 2 off it.
		Assert.Equal(time, Game.time);
		Do("click _buttonResume", "wait 2");
		Assert.Equal(time - 2, Game.time);

		Do("click _buttonPause");
		Assert.Contains("button _buttonPlay", Do("click _buttonMenu"));
		// Going back to the menu removes every staticCar and the driven car, and the four attract
		// cars are present again.
		Assert.Equal(0, ParkedCars());
		Assert.False(car);
		Assert.Equal(4, All("outsideCar").Count);
	}

	[Fact]
	public void SoundButtonAndTheLKeyToggleInTheRound()
	{
		StartRound();
		Do("click _buttonVolume");
		Assert.True(AudioListener.pause);
		Do("key L");
		Assert.False(Game.useSun);
		Assert.False(GameObject.Find("SunLight").GetComponent<Light>().enabled);
	}
}

public class MenuScriptTests : Play
{
	/// <summary>
	/// Passing true makes Play load the scene with the menu flag set.
	/// </summary>
	public MenuScriptTests() : base(true)
	{
	}

	[Fact]
	public void MenuReachesItsRound()
	{
		Assert.Contains("button _buttonLblLights \"Lights ON\"", Do("click _buttonConfig"));
		Assert.Contains("\"Lights OFF\"", Do("click _buttonLblLights"));
		Assert.Contains("texture creditos", Do("click _buttonClose", "click _buttonCredits"));
		Do("click _buttonClose", "click _buttonPlay", "click _buttonControl1");
		string hud = Do("click _buttonStart");

		Assert.Contains("label _timeLabel \"70\"", hud);
		Assert.Contains("texture boton_up ", hud);
		Assert.Equal(42, ParkedCars());
		// The touch at 76, 330 both presses the accelerator and swaps in the pressed button's
		// texture.
		Assert.Contains("texture boton_up_pulsado", Do("touch 76 330", "wait 0.04"));
		Assert.Equal(30f, Car.GetComponent<Drive>().rwheelL.motorTorque);
	}
}
