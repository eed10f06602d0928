using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep their state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays a level built by the start, through the stand-in's frame loop and the start's
/// commands, as a player would. Screen points: start button 530 480, pause 930 150, accelerator
/// 930 690, brake 90 690.
/// </summary>
public class LevelTests
{
	/// <summary>
	/// This holds everything printed since the test's constructor, including build lines and ad
	/// lines.
	/// </summary>
	readonly StringWriter output = new StringWriter();

	public LevelTests()
	{
		Console.SetOut(output);
		Console.SetError(TextWriter.Null);
		Input.touches = new Touch[0];
		Input.acceleration = Vector3.zero;
		Input.axes.Clear();
		Screen.width = 1024;
		Screen.height = 768;
		Engine.Quitting = false;
		// Start rebuilds Level1 and prints "level Level1" once, so tests expecting a second build
		// look for a count of 2.
		Program.Start("Level1");
	}

	static void Run(params string[] commands)
	{
		foreach (var command in commands)
			Program.Do(command);
	}

	/// <summary>
	/// Single throws when the name is missing or shared, so each name used must be unique in the
	/// scene.
	/// </summary>
	static T Get<T>(string name) where T : Component => Engine.Objects.Single(o => o.name == name).GetComponent<T>();

	/// <summary>Waits out the mission dialog, presses its button and plays two frames with the pedals up.</summary>
	static void Play() => Run("frame 105", "click 530 480", "frame 3");

	/// <summary>
	/// Only whole lines match, so "audio tik" does not count "audio tik2".
	/// </summary>
	int Printed(string line) => output.ToString().Split(Environment.NewLine).Count(l => l == line);

	static bool Drawn(string call) => Engine.Drawn.Contains(call);

	[Fact]
	public void LevelStartResetsSharedStateRaisesLastLevelAndShowsTheMissionAfterTwoSeconds()
	{
		CarMain.missionfailed = CarMain.pause = true;
		PlayerPrefs.SetInt("LastLevel", 5);
		// 95 frames are 1.9 s and the mission dialog is not yet drawn. The next 10 frames bring it
		// to 2.1 s and it appears.
		Run("frame 95");
		Assert.False(CarMain.missionfailed || CarMain.pause);
		Assert.Equal(5, PlayerPrefs.GetInt("LastLevel"));
		Assert.False(Drawn("Button (430, 430, 200, 100) startbtn"));
		Run("frame 10");
		Assert.True(Drawn("Button (430, 430, 200, 100) startbtn"));
		Assert.True(Drawn("Label (257, 300, 100, 20) Level1"));
		Assert.True(CarMain.gameover);
		// 51 frames are just over one second, so the countdown shows 119 of its 120.
		Run("click 530 480", "frame 51");
		Assert.False(CarMain.gameover);
		Assert.True(Drawn("Label (80, 127, 200, 64) 119"));

		// Level7's build index is 7, the value LastLevel takes.
		Program.Start("Level7");
		Run("frame");
		Assert.Equal(7, PlayerPrefs.GetInt("LastLevel"));
	}

	[Fact]
	public void PedalsHoldFromAStationaryTouchUntilItEndsAndTiltSteers()
	{
		Play();
		var car = Get<CarControl>("bus");
		// 930 690 lies inside the accelerator's 854–1004 by 598–748 rect.
		Run("touch 930 690 Stationary", "tilt 0.5", "axis Jump 1", "frame", "touch", "frame 50");
		Assert.Equal("accelerator down", Get<GUITexture>("accelerator").texture.name);
		Assert.Equal((1, 1f, 0f, 1f, 0.5f), (car.gearInput, car.motorInput, car.brakeInput, car.handbrakeInput, car.steerInput));
		Run("axis Jump 0", "frame 50");
		Assert.True(Get<Rigidbody>("bus").velocity.magnitude > 1);
		Assert.InRange(car.transform.eulerAngles.y, 1, 90);

		Run("touch 930 690 Ended", "frame", "touch 90 690 Stationary", "frame");
		Assert.Equal("accelerator up", Get<GUITexture>("accelerator").texture.name);
		Assert.Equal((1, 0f, 1f), (car.gearInput, car.motorInput, car.brakeInput));
	}

	[Fact]
	public void SpeedShowsInKmhAndMphBesideTheGear()
	{
		Play();
		// 10 units a second shows as 36 km/h (×3.6) and 22 mph (×2.237, rounded down from 22.37).
		Get<Rigidbody>("bus").velocity = new Vector3(0, 0, 10);
		Run("frame");
		Assert.True(Drawn("Label (256, 683.5, 70, 40) 36"));
		Assert.True(Drawn("Label (256, 725.5, 70, 40) 22 mph"));
		Assert.True(Drawn("Label (216, 689.5, 55, 50) N"));
		Get<Rigidbody>("bus").velocity = Vector3.zero;
		Run("frame", "touch 90 690 Stationary", "frame 2");
		Assert.True(Drawn("Label (216, 689.5, 55, 50) R"));
	}

	[Fact]
	public void PauseStopsTimeAndItsButtonsResumeRestartOrGoHomeWithOneAdALoad()
	{
		Play();
		Run("click 930 150", "frame");
		Assert.Equal(0, Time.timeScale);
		float left = Get<Timer>("game").timer;
		// Time scale 0 makes deltaTime 0, so the timer must not move over these frames.
		Run("frame 10");
		Assert.Equal(left, Get<Timer>("game").timer);
		Run("click 500 260", "frame 10");
		Assert.Equal(1, Time.timeScale);
		Assert.True(Get<Timer>("game").timer < left);
		Run("click 930 150", "frame", "click 500 380", "frame");
		Assert.Equal(1, Printed("ad: heyzap interstitial shown"));
		// One build comes from the constructor and one from the restart button.
		Assert.Equal(2, Printed("level Level1"));

		// After going through the pause buttons, the test plays a fresh Level1 build.
		Play();
		Run("click 930 150", "frame", "click 500 490", "frame");
		Assert.Equal(2, Printed("ad: heyzap interstitial shown"));
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void FinishAreaCompletesTheLevelAndItsButtonsLoadTheNextTheSameOrTheMenu()
	{
		Play();
		Run("hit bus finish", "frame");
		Assert.True(Drawn("DrawTexture (98, 84, 828, 500) completedtext"));
		Assert.True(Drawn("DrawTexture (353, 194, 300, 80) threeStarGUI"));
		Assert.Equal(1, Printed("ad: google interstitial shown"));
		Run("click 500 340", "frame");
		Assert.Equal("Level2", Application.loadedLevelName);

		Play();
		Run("hit bus finish", "frame", "click 500 430", "frame");
		Assert.Equal(2, Printed("level Level2"));
		Play();
		Run("hit bus finish", "frame", "click 500 510", "frame");
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void ObstacleOrTheCountdownFailsTheLevelWithTimeFrozen()
	{
		Play();
		Run("hit bus obstacle", "frame");
		Assert.True(Drawn("DrawTexture (98, 84, 828, 500) failedtext"));
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(1, Printed("audio bussound"));
		Run("click 500 340", "frame");
		Assert.Equal(2, Printed("level Level1"));

		Play();
		// 6010 frames are 120.2 s, just past the 120 s countdown.
		Run("frame 6010");
		Assert.True(CarMain.missionfailed);
		Assert.Equal(0, Time.timeScale);
		Run("click 500 470", "frame");
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void EscapeQuits()
	{
		// The key goes down after a frame, so only the frame that Do runs next sees it.
		Run("frame", "key Escape");
		Assert.False(Program.Do("frame"));
		Assert.Equal(1, Printed("quit"));
	}

	[Fact]
	public void CountdownShowsTwoDigitsAndTicksOnceASecondUnderFive()
	{
		Play();
		Get<Timer>("game").timer = 9.2f;
		Run("frame");
		Assert.True(Drawn("Label (80, 127, 200, 64) 09"));
		// 350 frames are 7 s, taking the countdown from 9.2 to about 2.2.
		Run("frame 350");
		Assert.Equal(3, Printed("audio tik"));
	}

	[Fact]
	public void GatesStepTheCheckpointAndLapWrapAfterTheLastAndHighlightTheCurrent()
	{
		Play();
		Run("hit bus gate2", "hit bus gate1", "hit bus gate1", "frame");
		Assert.Equal((1, 1), (player.currentCheckpoint, player.currentLap));
		Assert.Equal((0.2f, 0.8f), (Get<Renderer>("gate1").material.color.a, Get<Renderer>("gate2").material.color.a));
		Assert.Contains(Engine.Drawn, call => call.EndsWith("Checkpoint Cleared"));
		Run("hit bus gate2", "hit bus gate3", "frame");
		Assert.Equal((0, 1), (player.currentCheckpoint, player.currentLap));
		Assert.Equal(0.8f, Get<Renderer>("gate1").material.color.a);
		// With 140 frames (2.8 s) the message is still drawn; by 160 frames (3.2 s) it has gone.
		Run("frame 140");
		Assert.Contains(Engine.Drawn, call => call.EndsWith("Checkpoint Cleared"));
		Run("frame 20");
		Assert.DoesNotContain(Engine.Drawn, call => call.EndsWith("Checkpoint Cleared"));
	}

	[Fact]
	public void RestartAreaPutsThePlayerBackAtItsStartAtRest()
	{
		Play();
		Run("touch 930 690 Stationary", "frame 50", "hit bus restart");
		Assert.Equal((Vector3.zero, Vector3.zero), (Get<Transform>("bus").position, Get<Rigidbody>("bus").velocity));
	}

	[Fact]
	public void CollisionsAreCountedAndOnlyTheObstecleTagFails()
	{
		Play();
		Run("hit bus wall", "hit bus wall", "hit bus gate1", "frame");
		Assert.Equal(2, Collision_counter.collidecounter);
		Assert.False(CarMain.missionfailed);
	}

	[Fact]
	public void AxesPushThePlayer()
	{
		Play();
		Run("axis Horizontal 1", "axis Vertical -1", "frame");
		var velocity = Get<Rigidbody>("bus").velocity;
		Assert.Equal((0.16f, -0.16f), (MathF.Round(velocity.x, 3), MathF.Round(velocity.z, 3)));
	}

	[Fact]
	public void CameraFollowsBehindWhilePlayingAndOrbitsOnceTheMissionEnds()
	{
		Play();
		Run("touch 930 690 Stationary", "tilt 0.3", "frame 100");
		Transform bus = Get<Transform>("bus"), follow = Get<Transform>("camera"), minimap = Get<Transform>("minimap");
		var behind = bus.position - follow.position;
		// The follow camera keeps 10 units behind the bus on the ground plane.
		Assert.Equal(10, new Vector2(behind.x, behind.z).magnitude, 3);
		Assert.True(Vector3.Dot(behind, bus.forward) > 9);
		var seen = bus.position - minimap.position;
		Assert.Equal(seen.magnitude, Vector3.Dot(minimap.forward, seen), 2);

		Run("hit bus finish", "frame 10");
		Assert.Equal(10, (follow.position - bus.position).magnitude, 3);
		Assert.Equal(42, follow.eulerAngles.x, 2);
		float heading = follow.eulerAngles.y;
		Run("frame 10");
		// 5 degrees in 10 frames (0.2 s) is an orbit of 25 degrees a second.
		Assert.Equal(5, (follow.eulerAngles.y - heading + 360) % 360, 2);
	}

	[Fact]
	public void ReverseNeedsAStopWithBothPedalsUpUnlessTheRuleIsOffAndBrakingClearsTheLatch()
	{
		Play();
		var car = Get<CarControl>("bus");
		car.gearInput = 1;
		(CarMain.forwardValue, CarMain.reverseValue) = (0, 1);
		Assert.False(CarMain.SendInput(car, true, false));
		Assert.Equal((1, 0f, 1f), (car.gearInput, car.motorInput, car.brakeInput));
		CarMain.reverseValue = 0;
		Assert.True(CarMain.SendInput(car, true, false));
		Assert.Equal(0, car.gearInput);
		CarMain.reverseValue = 1;
		Assert.True(CarMain.SendInput(car, true, true));
		Assert.Equal((-1, 1f, 0f), (car.gearInput, car.motorInput, car.brakeInput));
		(CarMain.forwardValue, CarMain.reverseValue, car.rigidbody.velocity) = (1, 0, new Vector3(0, 0, -5));
		Assert.False(CarMain.SendInput(car, true, true));
		Assert.Equal((-1, 0f, 1f), (car.gearInput, car.motorInput, car.brakeInput));

		(CarMain.forwardValue, CarMain.reverseValue, car.gearInput, car.rigidbody.velocity) = (0, 1, 1, Vector3.zero);
		Assert.False(CarMain.SendInput(car, false, true));
		Assert.Equal((-1, 1f, 0f), (car.gearInput, car.motorInput, car.brakeInput));
		car.rigidbody.velocity = new Vector3(0, 0, 5);
		CarMain.SendInput(car, false, false);
		Assert.Equal((1, 0f, 1f), (car.gearInput, car.motorInput, car.brakeInput));
	}

	static string StarsAfter(int frames)
	{
		// Each call rebuilds Level1, so the three runs in the test below do not share a timer.
		Program.Start("Level1");
		Play();
		var main = Get<CarMain>("game");
		(main.threestartime, main.twostartime) = (1, 2);
		Run($"frame {frames}", "hit bus finish", "frame");
		return Engine.Drawn.Single(call => call.Contains("Star"));
	}

	[Fact]
	public void StarsFallAtTheThreeAndTwoStarTimes()
	{
		Assert.EndsWith(" threeStarGUI", StarsAfter(20));
		Assert.EndsWith(" twoStarGUI", StarsAfter(70));
		Assert.EndsWith(" oneStarGUI", StarsAfter(120));
	}

	[Fact]
	public void NextAfterLevel12GoesOnToLevel1()
	{
		// Level12 is the last index, so finishing it must wrap round to Level1.
		Program.Start("Level12");
		Play();
		Run("hit bus finish", "frame", "click 500 340", "frame");
		Assert.Equal("Level1", Application.loadedLevelName);
	}

	[Fact]
	public void FailureAdShowsOnlyOnceTimerHasReachedFifteen()
	{
		Play();
		// playTime is static, so the test can set it directly on either side of 15.
		Timer.playTime = 0;
		Run("hit bus obstacle", "frame 2");
		Assert.Equal(0, Printed("ad: google interstitial shown"));
		Timer.playTime = 15;
		Run("frame 2");
		Assert.Equal(1, Printed("ad: google interstitial shown"));
	}

	[Fact]
	public void GuiScalesToTheScreen()
	{
		// At twice the default size every GUI point doubles. For example, the start button's 530
		// 480 becomes 1060 960, and pause's 930 150 becomes 1860 300.
		Run("screen 2048 1536");
		Run("frame 105", "click 1060 960", "frame 3");
		Assert.True(Drawn("Button (1748, 180, 240, 240) pausetext"));
		Run("click 1860 300", "frame");
		Assert.True(CarMain.pause);
	}
}
