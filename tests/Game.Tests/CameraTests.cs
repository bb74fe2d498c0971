/*
 * Starts the game from saved progress and drives it the way a player would, with held keys, the
 * mouse wheel, drags, clicks and Return. It then checks three things: CameraController's current
 * point, the rig (the main camera's grandparent) and the x of the CameraScrollTarget object.
 * StartAt writes prefs.json into a new folder before the game starts, so the camera begins where
 * that progress places it. Each check reads positions only after TestGame.Run has given the moves
 * time to settle.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Moving around the room and between room, world, puzzle and cube.</summary>
	public class CameraTests
	{
		/// <summary>Starts past the intro on saved progress (7: level 1's door open, 6: its puzzle to pass, 14: level 1 done).</summary>
		internal static GameScene StartAt(int progress, string prefs = "")
		{
			var folder = TestGame.NewFolder();
			// The extra prefs text goes inside the "int" object, so it must begin with a comma.
			// For example, StartAt(7) writes
			// {"int":{"GameProgress.Progress":7,"PlayerPrefsVersion":2}}.
			File.WriteAllText(Path.Combine(folder, "prefs.json"),
				"{\"int\":{\"GameProgress.Progress\":" + progress + ",\"PlayerPrefsVersion\":2" + prefs + "}}");
			return TestGame.Start(folder);
		}

		/// <summary>
		/// This relies on the main camera sitting two levels below the rig object.
		/// </summary>
		private static Vector3 Rig => Camera.main.transform.parent.parent.position;

		private static float ScrollX => GameObject.Find("CameraScrollTarget").transform.position.x;

		/// <summary>
		/// The key stays down for the given number of frames, each one TestGame.FrameTime long, and
		/// is released afterwards.
		/// </summary>
		private static void Hold(KeyCode key, int frames)
		{
			Host.SetKey(key, true);
			Host.Run(frames * TestGame.FrameTime, TestGame.FrameTime);
			Host.SetKey(key, false);
		}

		[Fact]
		public void KeysWheelAndDragsMoveTheRoomAndTheChosenDoorIsEnteredAndLeft()
		{
			var scene = StartAt(7);
			var camera = scene.CameraController;
			Assert.Equal(CameraPoint.Room, camera.CurrentPoint);
			Assert.Equal(4f, Rig.x, 2);

			Hold(KeyCode.RightArrow, 60);
			TestGame.Run(3);
			Assert.True(Rig.x > 15f);
			var x = ScrollX;
			Host.SetScrollDelta(-20f);
			TestGame.Run(0.1f);
			Assert.Equal(x - 2f, ScrollX, 2);
			// A leftward drag, from 1200 to 900 pixels, moves the scroll target right.
			Host.Drag(new Vector2(1200f, 500f), new Vector2(900f, 500f), 0.5f);
			Assert.True(ScrollX > x);
			TestGame.Run(4);

			// The current door is out of view: its arrow brings the camera back to it.
			Assert.True(Host.Click("DoorLeft"));
			TestGame.Run(5);
			Assert.Equal(4f, Rig.x, 1);

			Host.PressKey(KeyCode.Return);
			TestGame.Run(4);
			Assert.Equal(CameraPoint.World1, camera.CurrentPoint);
			Assert.Equal(new Vector3(4f, 1.5f, -4f), Rig);

			// Host.Click returns false once no Continue button can be clicked, which ends the
			// loop.
			while (Host.Click("Continue"))
				TestGame.Run(3f);
			Host.Click("Pause");
			Host.Click("Back");
			TestGame.Run(4);
			Assert.Equal(CameraPoint.Room, camera.CurrentPoint);
			Assert.Equal(-18f, Rig.z, 2);
			Assert.False(camera.CameraScroll.IsDisabled);
		}

		[Fact]
		public void AFirstStartPlacesTheCameraInLevel0sWorldWithItsKeysLook()
		{
			var scene = TestGame.Start(TestGame.NewFolder());
			Assert.Equal(CameraPoint.World0, scene.CameraController.CurrentPoint);
			Assert.Equal(new Vector3(0f, 1.5f, -4f), Rig);
			Assert.NotSame(scene.ThemeController.GetFlashState(), scene.ThemeController.GetCurrentState());
		}

		[Theory]
		[InlineData(7, 1, CameraPoint.World1)]
		[InlineData(7, 2, CameraPoint.Room)]
		[InlineData(6, 1, CameraPoint.Puzzle1)]
		[InlineData(14, 1, CameraPoint.Room)]
		public void ReturnEntersTheDoorInTheMiddleOfTheView(int progress, int door, CameraPoint reached)
		{
			// An opened door with its puzzle passed is entered, a passing puzzle is played, a locked
			// or fully opened door is not.
			var scene = StartAt(progress);
			// Index 0 of the levels array is level 0, so the door number picks its own level.
			var doorX = scene.LevelController.GetComponentsInChildren<Level>(true)[door].GetDoorTransform().position.x;
			// This assumes a held arrow key moves the scroll target 0.2 units per frame. For
			// example, a door at x 12 with the scroll target at 4 gives 40 frames of RightArrow.
			var frames = Mathf.RoundToInt((doorX - ScrollX) / 0.2f);
			Hold(frames > 0 ? KeyCode.RightArrow : KeyCode.LeftArrow, Mathf.Abs(frames));
			TestGame.Run(4);

			Host.PressKey(KeyCode.Return);
			TestGame.Run(5);
			Assert.Equal(reached, scene.CameraController.CurrentPoint);
		}

		[Fact]
		public void AFlingGoesAsFarAfterAShortDragAsAfterALongOneOfTheSameSpeed()
		{
			StartAt(7);
			var flings = new float[2];
			var steps = new[] { 3, 12 };
			for (var i = 0; i < 2; i++)
			{
				// Both drags move 20 pixels per frame: 60 pixels over 3 frames and 240 pixels over
				// 12 frames. The fling is the distance travelled in the 4 seconds after release.
				Host.Drag(new Vector2(1500f, 500f), new Vector2(1500f - 20f * steps[i], 500f), steps[i] * TestGame.FrameTime);
				var released = ScrollX;
				TestGame.Run(4);
				flings[i] = ScrollX - released;
			}
			Assert.True(flings[0] > 1f);
			Assert.Equal(flings[1], flings[0], 1);
		}

		[Fact]
		public void PastTheLastDoorTheRoomTakesOnTheAboutWallsLook()
		{
			var scene = StartAt(7);
			Assert.True(Host.Click("GoToAbout"));
			TestGame.Run(10);
			Assert.Equal(52f, Rig.x, 2);
			var room = scene.RoomController;
			// Only the red channels are compared, to five decimals.
			var about = room.States[room.States.Length - 1].StateColors;
			for (var i = 0; i < about.Length; i++)
				Assert.Equal(about[i].Value.r, room.ColorWatcherColors[i].Value.r, 5);
		}

		[Fact]
		public void TheWayFromAWorldToTheNextPuzzleTakesItsSetTimeOverItsThreeLegs()
		{
			// Back to the room's height, across to the next door, then in: the legs share the time.
			var scene = StartAt(7);
			Host.Click("Door1");
			TestGame.Run(4);
			var camera = scene.CameraController;
			Assert.Equal(CameraPoint.World1, camera.CurrentPoint);
			var arrived = -1f;
			// The handler runs on every arrival, so it keeps the time of the last leg's end.
			camera.CameraMoved += point => arrived = Time.time;
			var start = Time.time;
			camera.MoveTo(CameraPoint.Puzzle2);
			TestGame.Run(8);
			Assert.Equal(camera.CameraFromWorldToPuzzleTime, arrived - start, 1);
		}

		[Fact]
		public void APathMoverTakesAnotherObjectToTheEndOfEachNewPath()
		{
			TestGame.Start(TestGame.NewFolder());
			var mover = new GameObject("Mover").AddComponent<NonCurvedPathMover>();
			var moved = new GameObject("Moved");
			foreach (var end in new[] { 3f, -3f })
			{
				// The path splits the distance into thirds. An end of 3 gives points at 1, 2 and
				// 3; the second pass starts where the first one stopped and heads to -3.
				var path = new[] { new Vector3(end / 3f, 0f, 0f), new Vector3(end * 2f / 3f, 0f, 0f), new Vector3(end, 0f, 0f) };
				mover.Move(path, moved, iTween.Hash("time", 1f), null, null);
				TestGame.Run(2f);
				Assert.Equal(end, moved.transform.position.x, 3);
			}
		}

		[Fact]
		public void ADragPastTheRoomsStartSpringsBackToIt()
		{
			StartAt(7);
			// A 1500-pixel rightward drag pulls the scroll target below the room's start, and the
			// spring-back then settles it at -1.5.
			Host.Drag(new Vector2(300f, 500f), new Vector2(1800f, 500f), 1f);
			Assert.True(ScrollX < -1.6f);
			TestGame.Run(5);
			Assert.Equal(-1.5f, ScrollX, 2);
		}
	}
}
