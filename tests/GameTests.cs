/*
 * Plays Blindsight end to end through Program.Start and text commands passed to Program.Command,
 * and checks what the game prints to standard output: lobby fields and buttons, HUD lines, Sound
 * lines and Flasher colors. The constructor sends Console output into a StringWriter before
 * starting a fresh game. Level and Spawn build on each other: Level hosts a game named Cave and
 * loads its level, and Spawn then clicks Spawn and returns the local player's SonicPulse. The
 * engine clears clicks, keys and typed text after every frame, so each one is followed by a frame
 * that reads it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Each test plays a fresh game through the start. The engine's state is static: one class, one test at a time.
public class GameTests : IDisposable {
	readonly StringWriter screen = new StringWriter();
	/// <summary>
	/// A unique name for each test instance, typed into the first lobby field; Dispose removes the
	/// temp file named after it.
	/// </summary>
	readonly string master = "tests-" + Guid.NewGuid();

	public GameTests () {
		Console.SetOut(screen);
		Program.Start();
	}

	public void Dispose () {
		File.Delete(Path.Combine(Path.GetTempPath(), "blindsight-master-" + master));
	}

	string Play (params string[] commands) {
		// Clearing first makes the result only what these commands printed.
		screen.GetStringBuilder().Clear();
		foreach (var c in commands) {
			Program.Command(c);
		}
		return screen.ToString();
	}

	string Watch (int frames) {
		// Each Play clears the buffer, so the joined strings hold every frame's output; Watch(3)
		// is three frames of text.
		return string.Concat(Enumerable.Range(0, frames).Select(i => Play("frames 1")));
	}

	void Level () {
		// Button labels must match the GUI text exactly, and each click is acted on only in the
		// frame that follows it.
		Play("frames 2", "type 1 " + master, "type 2 Cave", "click Start Server", "frames 2", "click Load Level (This can take a long time)", "frames 2");
	}

	SonicPulse Spawn () {
		Level();
		Play("click Spawn", "frames 1");
		// Single fails the test unless exactly one SonicPulse, the local player's, is enabled.
		return Find<SonicPulse>().Single(p => p.enabled);
	}

	static T[] Find<T> () where T : Component {
		// The cast holds because the stub's FindObjectsOfType builds an array of the requested
		// element type.
		return (T[])Object.FindObjectsOfType(typeof(T));
	}

	[Fact]
	public void StartAndLobby () {
		Assert.StartsWith("(1) 127.0.0.1\n(2) Default Blindsight Server\nServer Number: Should be 1-3.\n(3) 1\n<Start Server>\n<Refresh>\n", Play("frames 2"));
		Assert.Equal(Application.scenes.IndexOf("MainMenu"), Application.loadedLevel);
		Assert.Single(Find<Networking>());
		// A level that is not a number keeps the level it had.
		Assert.Contains("(3) two\n<Start Server>\n<Refresh>\n", Play("type 3 two", "frames 1"));
		Assert.Contains("(3) 1\n<Start Server>", Play("frames 1"));
	}

	[Fact]
	public void HostAGame () {
		Assert.Contains("<Load Level (This can take a long time)>", Play("frames 2", "type 1 " + master, "type 2 Cave", "click Start Server", "frames 2"));
		Assert.True(Network.isServer);
		MasterServer.RequestHostList("Blindsight");
		var game = Assert.Single(MasterServer.PollHostList());
		// The tuple compares name, comment, player limit and port in one assertion.
		Assert.Equal(("Cave", "GGJ14. Fear the darkness.", 32, 25002), (game.gameName, game.comment, game.playerLimit, game.port));
	}

	[Fact]
	public void FindAndJoinAGame () {
		Level();
		// A second start empties the engine, yet the Cave host hosted by Level is expected in the
		// list after Refresh under the same name.
		Program.Start();
		Assert.Matches(@"Cave 1 / 32 \[.*:25002 \] GGJ14. Fear the darkness. <Connect>", Play("frames 2", "type 1 " + master, "click Refresh", "frames 1"));
		Play("click Connect", "frames 1");
		Assert.True(Network.isClient);
	}

	[Fact]
	public void LoadTheLevelAndSpawn () {
		var me = Spawn();
		Assert.Equal(1, Application.loadedLevel);
		Assert.Contains(me.transform.position, Find<SpawnPoint>().Select(p => p.transform.position));
		var eye = me.GetComponentInChildren<Camera>();
		// The local player's movement and look scripts are on, while its own MovingSoundFlasher is
		// off.
		Assert.True(me.GetComponent<CharacterMotor>().enabled && me.GetComponent<FPSInputController>().enabled && me.GetComponent<MouseLook>().enabled && eye.GetComponent<MouseLook>().enabled);
		Assert.False(me.GetComponent<MovingSoundFlasher>().enabled);
		Play("frames 1");
		Assert.Equal(eye.transform.position, Camera.main.transform.position);
	}

	[Fact]
	public void StatuesAreResetOnSpawn () {
		Level();
		var spawner = Find<StatueSpawner>().Single();
		// This is the spawner's own Destroy, not Object.Destroy; the spawn click must then rebuild
		// the model from the prefab named Statue plus statueID.
		spawner.Destroy();
		Play("click Spawn", "frames 1");
		Assert.True(spawner.statueModel.renderer.enabled);
		var statue = ((GameObject)Resources.Load("Statue" + spawner.statueID)).GetComponent<StealableStatue>();
		Assert.Equal(statue.mesh, spawner.statueModel.GetComponent<MeshFilter>().mesh);
		Assert.Equal(statue.scale, spawner.statueModel.localScale);
		// Compared to four decimal places; the spawner is rotated, so this check tells an offset
		// added in world axes from one turned with the spawner.
		Assert.Equal(0f, Vector3.Distance(spawner.transform.position + statue.offset, spawner.statueModel.position), 4);
		Assert.NotEqual(Quaternion.identity, spawner.transform.rotation);
		// The prefabs are kept out of the scene, so no StealableStatue is found.
		Assert.Empty(Find<StealableStatue>());
	}

	[Fact]
	public void WalkPulsesLightWhatTheProbeSees () {
		Spawn();
		// 70 frames at 1/30 s cover about 2.33 s.
		var seen = Watch(70);
		foreach (var at in new[] { "(10.0, 1.0, 0.0)", "(5.0, 1.0, 5.0)", "(5.0, 1.0, -5.0)" }) {
			Assert.Contains("Flasher " + at + " RGBA(0.", seen);
		}
		Assert.DoesNotContain("Flasher (13.0", seen);
	}

	[Fact]
	public void PingSendsAWhitePulse () {
		Spawn();
		// The key is set right before the one frame that reads it.
		Assert.Contains("Sound: ping", Play("frames 65", "key Mouse1", "frames 1"));
		var flashers = Find<SoundFlasher>();
		bool white = false;
		for (int i = 0; i < 40 && !white; i++) {
			Play("frames 1");
			// Polls for at most 40 frames until any flasher's red channel passes 0.9.
			white = flashers.Any(f => f.renderer.material.color.r > 0.9f);
		}
		Assert.True(white);
	}

	[Fact]
	public void EachOtherPlayerInSightGetsAGhost () {
		Spawn();
		Play("join -3 1 4", "join 3 1 4");
		var seen = Watch(70);
		foreach (var other in Find<MovingSoundFlasher>().Where(f => f.enabled)) {
			// Each enabled MovingSoundFlasher must print its current ghost's shape at its own
			// position at least once.
			Assert.Contains("Ghost" + other.currentGhost + " shape " + other.transform.position + " RGBA", seen);
		}
	}

	[Fact]
	public void ShootAnotherPlayer () {
		var me = Spawn();
		Play("join 0 1 5");
		var victim = Find<SonicPulse>().Single(p => p != me);
		var shot = Play("frames 95", "key Mouse0", "frames 1");
		Assert.Contains("Sound: shot\nSound: death\n", shot);
		Assert.Contains("You survived.", shot);
		// The victim's message stays in its console field, while the shooter's is printed.
		Assert.Equal("You died.", victim.console);
		Assert.False(victim.GetComponent<MovingSoundFlasher>().enabled);
	}

	[Fact]
	public void HudShowsTheCoolDowns () {
		Spawn();
		// Right after both presses the HUD prints two cool-down numbers; after 71 frames in all
		// (2.37 s) only the ping label is back, and after 101 frames (3.37 s) the shoot label is
		// back too.
		Assert.Matches(@"^0\.0\d+\n0\.0\d+\n\n$", Play("key Mouse0", "key Mouse1", "frames 1"));
		Assert.Matches(@"^0\.\d+\nRMB: Ping\n", Play("frames 70"));
		Assert.StartsWith("LMB: Shoot\nRMB: Ping\n", Play("frames 30"));
	}

	[Fact]
	public void FallingKills () {
		var me = Spawn();
		// At y -11 the player dies within one frame.
		me.transform.position = new Vector3(0f, -11f, 0f);
		Assert.Contains("Sound: death", Play("frames 1"));
		Assert.Equal("You died.", me.console);
		Assert.False(me.enabled);
	}

	[Fact]
	public void LeaveTheGame () {
		Spawn();
		Play("join 0 1 5", "frames 1", "leave", "frames 30");
		// Once the other player has left, one MovingSoundFlasher remains, in the scene and in the
		// sound system's list.
		Assert.Single(Find<MovingSoundFlasher>());
		Assert.Single(SoundSystem.ActiveSoundSystem.AllMovingFlashers);
		// Escape brings back the lobby with the typed names still filled in, stops hosting and
		// leaves no SoundSystem.
		Assert.StartsWith("(1) " + master + "\n(2) Cave\n", Play("key Escape", "frames 2"));
		Assert.False(Network.isServer);
		Assert.Empty(Find<SoundSystem>());
	}

	[Fact]
	public void ProbeToolsScanAndVisualize () {
		Level();
		var probe = Find<SoundProbe>().Single();
		probe.Visualize = true;
		var painted = Play("frames 1");
		// With Visualize set, one frame paints the flashers without any sound: the one at x 10
		// red, the one at x 13 blue.
		Assert.Contains("Flasher (10.0, 1.0, 0.0) RGBA(1.000, 0.000, 0.000", painted);
		Assert.Contains("Flasher (13.0, 1.0, 0.0) RGBA(0.000, 0.000, 1.000", painted);
		Find<SoundFlasher>()[0].transform.position = new Vector3(10f, 5f, 0f);
		// After the first flasher is moved to y 5, a rescan turns the x 13 flasher red.
		probe.ScanNow = probe.Visualize = true;
		Assert.Contains("Flasher (13.0, 1.0, 0.0) RGBA(1.000, 0.000, 0.000", Play("frames 1"));
	}

	[Fact]
	public void FlasherLightsOnlyWhileTheSoundPassesIt () {
		Level();
		var flasher = Find<SoundFlasher>()[0];
		// At 1/30 s per frame the flasher stays black for 28 frames (0.933 s), lights at frame 29
		// (0.967 s) with red (40 - 19) / 40 = 0.525, is still lit at frame 38 and goes black at
		// frame 39 (1.3 s).
		flasher.AddHit(19f - Vector3.Distance(flasher.transform.position, Camera.main.transform.position), 20f, 40f, 0.3f, Color.white);
		Play("frames 28");
		Assert.Equal(Color.black, flasher.renderer.material.color);
		Play("frames 1");
		Assert.Equal((40f - 19f) / 40f, flasher.renderer.material.color.r, 3);
		Play("frames 9");
		Assert.NotEqual(Color.black, flasher.renderer.material.color);
		Play("frames 1");
		Assert.Equal(Color.black, flasher.renderer.material.color);
	}

	[Fact]
	public void GhostIsReusedWithinReachAndGoesHalfASecondAfterItsLastHit () {
		Level();
		Play("join 0 1 5", "frames 1");
		var other = Find<MovingSoundFlasher>().Single();
		foreach (var x in new[] { 0f, 1f, 2.6f }) {
			other.transform.position = new Vector3(x, 1f, 5f);
			// Three hits at x 0, 1 and 2.6 raise the count from 4 to 6, so they make two ghosts;
			// the ghosts are still there after 14 frames (0.47 s) and gone after 18 frames (0.6
			// s).
			other.AddGhost(0f, 1000f, 50f, 0f, Color.white);
		}
		Assert.Equal(6, Find<SoundFlasher>().Length);
		Play("frames 14");
		Assert.Equal(6, Find<SoundFlasher>().Length);
		Play("frames 4");
		Assert.Equal(4, Find<SoundFlasher>().Length);
	}

	[Fact]
	public void ShotStealsTheStatueThenHitsNothing () {
		var me = Spawn();
		var spawner = Find<StatueSpawner>().Single();
		Assert.Contains("Sound: statue", Play("frames 95", "key Mouse0", "frames 1"));
		// The shot takes the statue: the shooter's ghost becomes that statue, and the spawner's
		// collider and model are switched off.
		Assert.Equal(spawner.statueID, me.GetComponent<MovingSoundFlasher>().currentGhost);
		Assert.False(spawner.collider.enabled || spawner.statueModel.renderer.enabled);
		Assert.Contains("Flasher (13.0, 1.0, 0.0)", Watch(40));
		// A second shot after another 95 frames hits nothing: the shot sound plays and no message
		// is set.
		var missed = Play("frames 95", "key Mouse0", "frames 1");
		Assert.Contains("Sound: shot", missed);
		Assert.Null(me.console);
	}
}
