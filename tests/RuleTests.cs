using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on: parking checks and scoring, damage, the clock, Escape.</summary>
public class RuleTests : Play
{
	[Fact]
	public void ParkIsRefusedWhileMovingTooFarOrAtAHeadingOutsideTheBands()
	{
		StartRound();
		ParkAt(12, speed: 1);
		ParkAt(12, offset: 2.6f);
		ParkAt(30);
		ParkAt(0);
		Assert.Equal(0, Game.score);

		ParkAt(350, offset: 2.4f, speed: 0.4f);
		Assert.True(Game.score > 0);
	}

	[Fact]
	public void DoorTakesOnlyTheReverseBandsEachScoredAgainstItself()
	{
		Assert.Equal(0, DoorParkScore(12));
		int score = Game.score;
		ParkAt(180);
		Assert.Equal(score, Game.score);

		// With the time part at its cap and a whole car, time and life give 3745; 60 lies near
		// the 55-114 band's start and 84 at its middle.
		Assert.True(DoorParkScore(60) > 3745);
		Assert.Equal(6000, DoorParkScore(84));
	}

	/// <summary>A round's first park, 20 s (the time part at its cap), then a try at the door at
	/// that heading; gives what the door adds.</summary>
	int DoorParkScore(float heading)
	{
		Program.Load(false);
		Do("wait 0.02");
		StartRound();
		Do(ParkAt(12), "wait 20");
		int score = Game.score;
		ParkAt(heading);
		return Game.score - score;
	}

	[Fact]
	public void DoorLegsTimePartIsMeasuredFromTheHandedOverCar()
	{
		StartRound();
		Do(ParkAt(12), "wait 0.1");
		// Waits for a time part of 50 (750 points) over the handed-over car's way to the door;
		// life and the angle part at 84 add 3866.
		float distance = Vector2.Distance(new Vector2(Car.position.x, Car.position.z), new Vector2(DoorAt.x, DoorAt.z));
		int multiplier = new[] { 16, 17, 20, 14 }[Car.name[3] - '1'];
		Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "wait {0}", 0.5f * multiplier * distance / 200f));
		int score = Game.score;
		ParkAt(84);
		Assert.InRange(Game.score - score - 3866, 700, 800);
	}

	[Fact]
	public void AnglePartIsHighestAtTheBandsMiddleAndFallsToItsEdges()
	{
		int at349 = DentedParkScore(349), at350 = DentedParkScore(350), at336 = DentedParkScore(336);

		Assert.Equal(at349, at350);
		Assert.True(at350 > at336 + 1500);
	}

	/// <summary>A round's first park after a dent (life 75) and 10 s (the time part at its cap).</summary>
	int DentedParkScore(float heading)
	{
		Program.Load(false);
		Do("wait 0.02");
		StartRound();
		Do("move 0 0 180 1", "enter staticCar", "wait 10");
		ParkAt(heading);
		return Game.score;
	}

	[Theory]
	[InlineData(false, 12f, "perfect", 7)]
	[InlineData(true, 12f, "excellent", 7)]
	[InlineData(true, 9f, "very_good", 6)]
	[InlineData(true, 2f, "good", 4)]
	public void RanksAndTheSecondsThatAParkAdds(bool dented, float heading, string rank, int seconds)
	{
		StartRound();
		if (dented)
			Do("move 0 0 180 1", "enter staticCar");
		Do("wait 10");
		int time = Game.time;
		ParkAt(heading);

		Assert.Equal(time + seconds, Game.time);
		Assert.True(rank != "perfect" || Game.score == 6000);
		Assert.Contains("texture " + rank + " ", Do("wait 1"));
	}

	[Fact]
	public void WallsAndParkedCarsCostLifeUnlessTheCarIsNearlyStill()
	{
		StartRound();
		Do("move 0 0 180 0.05", "enter Walls");
		Assert.Equal(100, Game.carlife);

		Do("move 0 0 180 1", "enter Walls");
		Assert.Equal(75, Game.carlife);
		Assert.Equal(0f, Car.rigidbody.velocity.magnitude);

		Do("move 0 0 180 10", "enter staticCar");
		Assert.Equal(5, Game.carlife);
		Assert.Equal(10f, Car.rigidbody.velocity.magnitude, 3);
	}

	[Fact]
	public void HurryUpWarnsUnder11SecondsUntilAParkAddsSeconds()
	{
		StartRound();
		Assert.DoesNotContain("hurry_up", Do("wait 79.5"));
		string screen = Do("wait 1");
		AudioSource sounds = GameObject.Find("parking").GetComponentsInChildren<AudioSource>()[2];

		Assert.Contains("texture hurry_up", screen);
		Assert.Equal("timeUpWarning", sounds.clip.name);
		Assert.True(sounds.isPlaying);
		ParkAt(12);
		Assert.Equal(17, Game.time);
		Assert.DoesNotContain("hurry_up", Do("wait 0.02"));
	}

	[Fact]
	public void EscapeGoesBackInEachScreenAndQuitsFromTheMainMenu()
	{
		Do("click _buttonCredits");
		Assert.Contains("button _buttonPlay", Do("key Escape"));
		Do("click _buttonConfig");
		Assert.Contains("button _buttonPlay", Do("key Escape"));

		StartRound();
		Assert.Contains("button _buttonResume", Do("key Escape"));
		Assert.Contains("button _buttonPlay", Do("key Escape"));
		Assert.Equal(0, ParkedCars());

		StartRound();
		Do("move 0 0 180 5", "enter Walls", "wait 1.6");
		Assert.Contains("button _buttonPlay", Do("key Escape"));
		Assert.False(EngineHost.quit);
		Do("key Escape");
		Assert.True(EngineHost.quit);
	}
}
