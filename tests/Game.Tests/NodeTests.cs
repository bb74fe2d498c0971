/*
 * Exercises the game's wiring nodes and visual effects by building each as a component on its own
 * game object inside a running test game, with its private fields set before the object wakes.
 * Each test drives the component through bangs, inputs, clicks or elapsed frames and asserts what
 * it sent or changed. The Fired helper records the node's outlets by reflection: it attaches a
 * listener to every outlet event from the node's type up to NodeBase, then runs an action. Its
 * list keeps growing afterwards, so later frames can be checked against the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fentalia;
using Fentalia.Wiring;
using Klak.Motion;
using Klak.Wiring;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class NodeTests
	{
		[Theory]
		[InlineData(false, "_level3")]
		[InlineData(true, "_level0 _level1 _level2 _level3")]
		public void LevelCaseFiresTheCurrentLevelsBranch(bool bangAllOpened, string fired)
		{
			// The game started again on a save in level 3, its puzzle passed.
			var folder = TestGame.NewFolder();
			var scene = TestGame.Start(folder);
			// Saves progress for level 3 with its puzzle passed, then starts the game again from
			// the same folder so the level controller loads that save.
			PlayerPrefs.SetInt("GameProgress.Progress", scene.LevelController.Progress(3, true, 0, 0));
			scene = TestGame.Start(folder);
			Assert.Equal(3, scene.LevelController.CurrentLevel.Number);

			// With _bangAllOpened off, only the current level's outlet fires; with it on, every
			// level up to the current one fires, in order.
			var node = Node<LevelCase>("_bangAllOpened", bangAllOpened);
			Assert.Equal(fired, string.Join(" ", Fired(node, () => node.Bang())));
		}

		[Theory]
		[InlineData(typeof(Delay5), 0)]
		[InlineData(typeof(Delay15), 0)]
		[InlineData(typeof(Delay5), 1)]
		[InlineData(typeof(Delay15), 1)]
		public void DelayFiresEachSlotAfterItsTime(Type type, int unit)
		{
			TestGame.Start(TestGame.NewFolder());
			bool frames = unit == 1;
			// The unit index is turned into the node's own nested TimeUnit enum, because Delay5
			// and Delay15 each declare that type. In frames the first slot waits 0 and the second
			// 2.4; in seconds they wait 0.5 and 1.5.
			var node = Node(type, "_timeUnit", Enum.ToObject(type.GetNestedType("TimeUnit"), unit), "_interval1", frames ? 0f : 0.5f, "_interval2", frames ? 2.4f : 1.5f);
			// Play is public but is called by name, because the two node types share no shown base
			// that declares it.
			var fired = Fired(node, () => Call(node, "Play"));
			if (frames)
			{
				// A zero-frame delay fires during Play itself; the 2.4-frame slot has not fired
				// after one frame but has after the second.
				Assert.Equal(new[] { "_delayed1" }, fired);
				Host.Frame(TestGame.FrameTime);
				Assert.Equal(new[] { "_delayed1" }, fired);
				Host.Frame(TestGame.FrameTime);
			}
			else
			{
				// Nothing fires during Play in seconds mode: 0.5 s falls inside the first run of 1
				// s, and 1.5 s inside the second.
				Assert.Empty(fired);
				TestGame.Run(1f);
				Assert.Equal(new[] { "_delayed1" }, fired);
				TestGame.Run(1f);
			}
			Assert.Equal(new[] { "_delayed1", "_delayed2" }, fired);
			// Three more seconds add nothing, so each slot fires once per Play.
			TestGame.Run(3f);
			Assert.Equal(2, fired.Count);
		}

		[Theory]
		[InlineData(false, "_immediateEvent _immediateEvent _delayedEvent", "_delayedEvent")]
		[InlineData(true, "_immediateEvent _immediateEvent", "_delayedEvent")]
		public void InputDelayFiresAtOnceAndAfterTheGivenTime(bool cleanQueue, string firedBy1_2s, string firedBy1_7s)
		{
			TestGame.Start(TestGame.NewFolder());
			var node = Node<InputDelay>("_cleanQueue", cleanQueue);
			// The first input comes at 0 s and the second at 0.5 s. Each fires _immediateEvent at
			// once, and the delayed outlet is checked at 1.2 s and at 1.7 s.
			var fired = Fired(node, () => node.Input = 1f);
			TestGame.Run(0.5f);
			node.Input = 1f;
			TestGame.Run(0.7f);
			// With _cleanQueue on, the second input drops the first input's pending delayed event,
			// so nothing delayed has arrived by 1.2 s.
			Assert.Equal(firedBy1_2s, string.Join(" ", fired));
			TestGame.Run(0.5f);
			Assert.Equal(firedBy1_2s + " " + firedBy1_7s, string.Join(" ", fired));
		}

		[Theory]
		[InlineData(false, 2, 0, 2.9f, true)]
		[InlineData(false, 2, 0, 3f, false)]
		[InlineData(true, 1, 3, 3f, true)]
		[InlineData(true, 1, 3, 4f, false)]
		[InlineData(true, 0, 3, -0.5f, true)]
		public void IntCaseFiresForItsCaseOrRange(bool range, int @case, int caseMax, float input, bool fires)
		{
			TestGame.Start(TestGame.NewFolder());
			// A float input counts as its whole part: 2.9 matches case 2 but 3 does not, and −0.5
			// falls in the range 0 to 3. With _range on, both ends are included (3 matches 1 to 3,
			// 4 does not).
			var node = Node<IntCase>("_range", range, "_case", @case, "_caseMax", caseMax);
			Assert.Equal(fires, Fired(node, () => node.Input = input).Count == 1);
		}

		[Fact]
		public void RandomIntSendsWholeNumbersOfItsRangeBothEndsIncluded()
		{
			TestGame.Start(TestGame.NewFolder());
			var values = new List<float>();
			var node = Node<RandomInt>("_range", new Fentalia.RangeInt(2, 4));
			MainScene.Get<UnityEvent<float>>(node, "_outputEvent").AddListener(values.Add);
			// The node sends one value on its first frame before any bang, which is why exactly
			// one value is there.
			Host.Frame(TestGame.FrameTime);
			Assert.Single(values);
			for (int i = 0; i < 200; i++)
				node.Bang();
			// Two hundred bangs must hit 2, 3 and 4 and nothing else, so both ends of the range
			// are reachable and no fractions are sent.
			Assert.Equal(new[] { 2f, 3f, 4f }, values.Distinct().OrderBy(v => v));
		}

		[Theory]
		[InlineData(true, "useGravity", "_onEvent")]
		[InlineData(false, "useGravity", "_offEvent")]
		[InlineData(true, "missing", "")]
		public void BoolPropertyToggleFiresByThePropertysValue(bool value, string property, string fired)
		{
			TestGame.Start(TestGame.NewFolder());
			var body = new GameObject("Body").AddComponent<Rigidbody>();
			body.useGravity = value;
			// Kinematic, so the physics step leaves the body alone while the node reads its
			// property.
			body.isKinematic = true;
			// A property name the target lacks fires no outlet at all, so the joined list is the
			// empty string.
			var node = Node<BoolPropertyToggle>("_target", body, "_propertyName", property);
			Assert.Equal(fired, string.Join(" ", Fired(node, node.Bang)));
		}

		[Theory]
		[InlineData(ExplanationUI.Intro, "_intro")]
		[InlineData(ExplanationUI.Obstacle, "_obstacle")]
		[InlineData(ExplanationUI.Tutorial, "_tutorial")]
		[InlineData(ExplanationUI.None, "_none")]
		public void ExplanationUIToggleFiresTheWaitingExplanationOnce(ExplanationUI explanation, string fired)
		{
			var scene = TestGame.Start(TestGame.NewFolder());
			var node = Node<ExplanationUIToggle>();
			scene.UIManager.ExplanationUI = explanation;
			// The second bang always fires _none, so one bang consumes the waiting explanation;
			// with None waiting, _none fires twice.
			Assert.Equal(fired + " _none", string.Join(" ", Fired(node, () => { node.Bang(); node.Bang(); })));
		}

		[Theory]
		[InlineData(0, 1, "_part2 _empty _void")]
		[InlineData(1, 0, "_full _part1 _void")]
		public void KeyTypeToggleShowsEachKeyOfTheLevelAsCollectedSoFar(int key, int part, string fired)
		{
			var folder = TestGame.NewFolder();
			var scene = TestGame.Start(folder);
			// The save puts level 1 at the given key and part before the restart; each of the
			// three nodes, keyed 1 to 3, then fires one outlet, joined in index order.
			PlayerPrefs.SetInt("GameProgress.Progress", scene.LevelController.Progress(1, true, key, part));
			TestGame.Start(folder);
			var nodes = new[] { 1, 2, 3 }.Select(index => Node<KeyTypeToggle>("_keyIndex", index));
			Assert.Equal(fired, string.Join(" ", nodes.SelectMany(node => Fired(node, node.Bang))));
		}

		[Theory]
		[InlineData(typeof(StringTo5Floats), ' ', "1 2 3 4 5", "_float1=1 _float2=2 _float3=3 _float4=4 _float5=5")]
		[InlineData(typeof(StringTo5Floats), '/', "1//x/-2.5e1", "_float1=1 _float4=-25")]
		[InlineData(typeof(Glitch), '/', "0.5/1/2/3/4/5", "_delayToStop=0.5 _glitchInput=1 _glitchInnerSpeed=2 _glitchInnerSpeedFinish=3")]
		[InlineData(typeof(StringToString4Floats), '/', "Cube/0.5//3", "_string=Cube _float1=0.5 _float3=3")]
		[InlineData(typeof(RippleEffectNode), '/', "Desk/1/2/3/4/5/6/7/8/9", "_target=Desk _delayToStop=1 _refraction=2 _refaractionSpeed=3 _refaractionSpeedFinish=4 _wave=5 _waveSpeed=6 _interval=7 _intervalSpeed=8 _delayToDestroy=9")]
		public void StringNodesSendTheirParts(Type type, char separator, string input, string sent)
		{
			TestGame.Start(TestGame.NewFolder());
			var node = Node(type, "_separators", separator);
			// Input is set by reflection, because the node types share no shown base that declares
			// it.
			Assert.Equal(sent, string.Join(" ", Fired(node, () => type.GetProperty("Input").SetValue(node, input))));
		}

		[Theory]
		[InlineData(true, 0.5f)]
		[InlineData(false, 0f)]
		public void AnimatorParameterOutSetsTheParameterWhileEnabled(bool enabled, float expected)
		{
			TestGame.Start(TestGame.NewFolder());
			var animator = new GameObject("Animated").AddComponent<Animator>();
			var node = Node<AnimatorParameterOut>("_animator", animator, "_parameterName", "Speed");
			// A disabled node leaves the animator's parameter at its default of 0.
			node.enabled = enabled;
			node.parameter = 0.5f;
			Assert.Equal(expected, animator.GetFloat("Speed"));
		}

		[Fact]
		public void StoppableFloatFilterEasesToTheInputUntilStopped()
		{
			TestGame.Start(TestGame.NewFolder());
			var node = Node<StoppableFloatFilter>("_speed", 2f);
			var values = new List<float>();
			MainScene.Get<UnityEvent<float>>(node, "_outputEvent").AddListener(values.Add);
			// With speed 2, half a second brings the output to between 0.6 and 0.66, short of the
			// input of 1.
			node.input = 1f;
			TestGame.Run(0.5f);
			Assert.InRange(values.Last(), 0.6f, 0.66f);
			// After Stop no more values arrive, even as time passes.
			node.Stop();
			int count = values.Count;
			TestGame.Run(0.5f);
			Assert.Equal(count, values.Count);
			// Setting the input again restarts the easing. After 5 s the output reaches exactly 1,
			// and from then on it sends nothing more.
			node.input = 1f;
			TestGame.Run(5f);
			Assert.Equal(1f, values.Last());
			count = values.Count;
			TestGame.Run(0.5f);
			Assert.Equal(count, values.Count);
		}

		[Fact]
		public void AnimationEventsReachEventsParametersAndAnimators()
		{
			TestGame.Start(TestGame.NewFolder());
			var fired = new List<string>();
			var second = new AnimationClip("Second", 1f);
			// The target's clip fires OnAnimationEventInt with index 0 at its start, which runs
			// the target's only event and adds "launched".
			second.AddEvent(new AnimationEvent { time = 0f, functionName = "OnAnimationEventInt", intParameter = 0 });
			var target = Effect<AnimationEvents>(e =>
			{
				e.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(new AnimationClip("Idle", 1f), second);
				MainScene.Set(e, "_events", new[] { Event(() => fired.Add("launched")) });
			}).GetComponent<Animator>();

			var main = new AnimationClip("Main", 1f);
			// The main clip fires event 1 at 0.1 s, sets the target's "Level" parameter to 3 at
			// 0.2 s, and starts "Second" on the target at 0.3 s. Its event 0 is never fired.
			main.AddEvent(new AnimationEvent { time = 0.1f, functionName = "OnAnimationEvent", intParameter = 1 });
			main.AddEvent(new AnimationEvent { time = 0.2f, functionName = "PatchParameter", intParameter = 3 });
			main.AddEvent(new AnimationEvent { time = 0.3f, functionName = "LaunchAnimation", intParameter = 0, stringParameter = "Second" });
			Effect<AnimationEvents>(e =>
			{
				e.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(main);
				MainScene.Set(e, "_events", new[] { Event(() => fired.Add("0")), Event(() => fired.Add("1")) });
				var patcher = e.gameObject.AddComponent<AnimatorParameterPatcher>();
				// The patcher and the launcher both act on the target's animator, not on the main
				// object's.
				MainScene.Set(patcher, "_animator", target);
				MainScene.Set(patcher, "_parameter", "Level");
				e.gameObject.AddComponent<AnimationLauncher>().Animators = new List<Animator> { target };
			});
			TestGame.Run(0.5f);
			Assert.Equal(new[] { "1", "launched" }, fired);
			Assert.Equal(3, target.GetInteger("Level"));
		}

		[Fact]
		public void RandomPosJumpsOncePerInterval()
		{
			TestGame.Start(TestGame.NewFolder());
			// With no random extra, the object jumps exactly once per 1 s interval, and the 210
			// frames are expected to cover three of them.
			var jumper = Effect<RandomPos>(e => { e.updateTime = 1f; e.maxRandomTime = 0f; });
			int jumps = 0;
			var last = jumper.transform.position;
			for (int i = 0; i < 210; i++)
			{
				Host.Frame(TestGame.FrameTime);
				jumps += jumper.transform.position != last ? 1 : 0;
				last = jumper.transform.position;
			}
			Assert.Equal(3, jumps);
		}

		[Fact]
		public void RigidbodyParticleWindPushesTheBodyWithTheWind()
		{
			TestGame.Start(TestGame.NewFolder());
			var wind = Effect<RigidbodyParticleWind>(e =>
			{
				// The particle system must take external forces for the wind zone to reach it.
				// Gravity is off so that the wind alone sets the velocity.
				MainScene.Set(e.GetComponent<ParticleSystem>(), "_externalForces", true);
				e.gameObject.AddComponent<Rigidbody>().useGravity = false;
			});
			new GameObject("Wind").AddComponent<WindZone>();
			TestGame.Run(1f);
			// A default wind zone pushes along +z, and after 1 s the body's z velocity is 1 to one
			// decimal place.
			Assert.Equal(1f, wind.GetComponent<Rigidbody>().velocity.z, 1);
		}

		[Fact]
		public void BrownianMotionMultiplierRaisesTheMotionAndReturnsToItsBase()
		{
			TestGame.Start(TestGame.NewFolder());
			var multiplier = Effect<BrownianMotionMultiplier>(e =>
			{
				var motion = e.gameObject.AddComponent<BrownianMotion>();
				motion.rotationFrequency = 2f;
				motion.rotationAmplitude = 10f;
			});
			var brownian = multiplier.GetComponent<BrownianMotion>();
			// Two multiplies 0.1 s apart still peak at 6, three times the base frequency of 2.
			// After 2 s the frequency and amplitude are back at their bases.
			multiplier.Multiply();
			TestGame.Run(0.1f);
			multiplier.Multiply();
			float peak = 0f;
			for (int i = 0; i < 30; i++)
			{
				Host.Frame(TestGame.FrameTime);
				peak = Math.Max(peak, brownian.rotationFrequency);
			}
			Assert.Equal(6f, peak, 2);
			TestGame.Run(2f);
			Assert.Equal(2f, brownian.rotationFrequency, 2);
			Assert.Equal(10f, brownian.rotationAmplitude, 2);
		}

		[Fact]
		public void BloomingScalesEachFlowerOverItsWindowOfTheState()
		{
			TestGame.Start(TestGame.NewFolder());
			var flower = new GameObject("Flower").transform;
			flower.localScale = new Vector3(2f, 2f, 2f);
			var blooming = Effect<Blooming>(e => MainScene.Set(e, "_flowers", new[] { new BloomingFlower { Transform = flower, Start = 0.2f, End = 0.6f } }));
			// Set up before waking with State at its default, the flower starts hidden.
			Assert.False(flower.gameObject.activeSelf);
			// State 0.4 is halfway through the 0.2 to 0.6 window, so the scale is half of the
			// flower's 2, which is 1.
			blooming.State = 0.4f;
			Assert.True(flower.gameObject.activeSelf);
			Assert.Equal(1f, flower.localScale.x, 3);
			// Below the window the scale is 0 and above it the full 2. State 0 hides the flower
			// again.
			blooming.State = 0.1f;
			Assert.Equal(0f, flower.localScale.x, 3);
			blooming.State = 1f;
			Assert.Equal(2f, flower.localScale.x, 3);
			blooming.State = 0f;
			Assert.False(flower.gameObject.activeSelf);
		}

		[Theory]
		[InlineData(WrapMode.Loop, 0.25f, 1f, false)]
		[InlineData(WrapMode.Loop, 0.55f, 0.056f, true)]
		[InlineData(WrapMode.PingPong, 0.75f, 1f, false)]
		[InlineData(WrapMode.PingPong, 1.05f, 0.056f, true)]
		public void CurveOscillatorCountsPeriodsOfItsCurve(WrapMode wrap, float seconds, float value, bool periodPassed)
		{
			// Frequency 2 makes a Loop period 0.5 s: 0.25 s is inside the first one, 0.55 s has
			// passed it. The PingPong cases check 0.75 s (not passed) and 1.05 s (passed).
			var oscillator = new CurveOscillator(0f, 0f, 1f, 2f) { Frequency = 2f };
			oscillator.Curve.preWrapMode = oscillator.Curve.postWrapMode = wrap;
			Assert.Equal(0f, oscillator.Start());
			bool passed;
			Assert.Equal(value, oscillator.Oscillate(seconds, out passed), 3);
			Assert.Equal(periodPassed, passed);
		}

		[Fact]
		public void EmotionControllerPlaysKnownEmotionsForTheirDuration()
		{
			TestGame.Start(TestGame.NewFolder());
			var particles = new GameObject("Sparks");
			particles.SetActive(false);
			particles.AddComponent<ParticleSystem>();
			var emotion = new Emotion { Id = "Joy", Particles = particles, Animations = new string[0], AnimatorTriggers = new[] { "Jump" }, Started = new UnityEvent(), Finished = new UnityEvent(), Duration = 1f };
			var events = new List<string>();
			emotion.Started.AddListener(() => events.Add("started"));
			emotion.Finished.AddListener(() => events.Add("finished"));
			var controller = Effect<EmotionController>(e =>
			{
				e.Emotions = new[] { emotion };
				MainScene.Set(e, "_particlesParent", e.transform);
				e.gameObject.AddComponent<Animator>();
			});

			// An unknown id plays nothing: no events fire and no particle copy is parented.
			controller.PlayEmotion("Anger");
			Assert.Empty(events);
			Assert.Equal(0, controller.transform.childCount);
			// A known emotion fires Started at once, sets its animator triggers (visible as the
			// "Jump" bool), and parents a particle copy under _particlesParent.
			controller.PlayEmotion("Joy");
			Assert.Equal(new[] { "started" }, events);
			Assert.True(controller.GetComponent<Animator>().GetBool("Jump"));
			TestGame.Run(1.5f);
			Assert.Equal(new[] { "started", "finished" }, events);
			// The sparks outlive the emotion: their system's duration (set to the emotion's) plus its particles' lifetime.
			Assert.Equal(1, controller.transform.childCount);
			// After five more seconds the particle copy is gone.
			TestGame.Run(5f);
			Assert.Equal(0, controller.transform.childCount);
		}

		[Theory]
		[InlineData(ToggleSelectMode.Visibility, true, false)]
		[InlineData(ToggleSelectMode.VisibilityInverted, false, false)]
		[InlineData(ToggleSelectMode.Color, true, true)]
		public void ToggleSelectStylesItsTargetsWhenTheToggleIsOn(ToggleSelectMode mode, bool visible, bool pressedColor)
		{
			TestGame.Start(TestGame.NewFolder());
			var label = new GameObject("Label").AddComponent<Text>();
			var select = Effect<ToggleSelect>(e =>
			{
				var toggle = e.gameObject.AddComponent<Toggle>();
				e.Settings = new[] { new ToggleSelectSetting { Mode = mode, Texts = new[] { label }, Images = new Image[0], GameObjects = new GameObject[0] } };
				// The toggle forwards every value change to the selector, and the click turns it
				// on.
				toggle.onValueChanged.AddListener(_ => e.OnSelectionChanged());
			});
			Assert.True(Host.Click(select.name));
			var colors = select.GetComponent<Toggle>().colors;
			Assert.Equal(visible, label.gameObject.activeSelf);
			// Only Color mode restyles the text, with the toggle's pressed color; the visibility
			// modes leave it at the normal color.
			Assert.Equal(pressedColor ? colors.pressedColor : colors.normalColor, label.color);
		}

		[Fact]
		public void ColliderClickFiresOnlyWhileNotPaused()
		{
			var scene = TestGame.Start(TestGame.NewFolder());
			int clicks = 0;
			var click = Effect<ColliderClick>(e =>
			{
				// The collider is what makes the object clickable by Host.Click.
				e.gameObject.AddComponent<BoxCollider>();
				MainScene.Get<UnityEvent>(e, "_event").AddListener(() => clicks++);
			});
			Host.Click(click.name);
			// Entering the pause snapshot blocks the second click, so only the first counts.
			scene.UIManager.TransitToPauseSnapshot();
			Host.Click(click.name);
			Assert.Equal(1, clicks);
		}

		// ---- helpers ----

		private static T Node<T>(params object[] fields) where T : Component
		{
			// Field pairs go to the non-generic overload; the cast holds because that overload
			// adds a component of T.
			return (T)Node(typeof(T), fields);
		}

		/// <summary>An effect on an object of its own, set up before it wakes.</summary>
		private static T Effect<T>(Action<T> setUp) where T : Component
		{
			var go = new GameObject(typeof(T).Name);
			// The object is kept inactive while the component is added and set up, so setUp runs
			// before the component's Awake and OnEnable.
			go.SetActive(false);
			var effect = go.AddComponent<T>();
			setUp(effect);
			go.SetActive(true);
			return effect;
		}

		private static Component Node(Type type, params object[] fields)
		{
			// Arguments alternate field name and value, so an odd count reads past the array's
			// end.
			var go = new GameObject(type.Name);
			go.SetActive(false);
			var node = go.AddComponent(type);
			for (int i = 0; i < fields.Length; i += 2)
				MainScene.Set(node, (string)fields[i], fields[i + 1]);
			// Activating last means the component wakes with every field already set.
			go.SetActive(true);
			return node;
		}

		/// <summary>The names of the node's outlets fired while the action runs and after, in order (with the value sent, if any).</summary>
		private static List<string> Fired(Component node, Action action)
		{
			var fired = new List<string>();
			// Only fields declared on each type from the node's own type up to NodeBase are
			// collected; NodeBase's own fields are excluded.
			for (var type = node.GetType(); type != typeof(NodeBase); type = type.BaseType)
			{
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.GetCustomAttribute<OutletAttribute>() == null)
						continue;
					var name = field.Name;
					// Outlets of other event types are skipped without a listener. Floats are
					// written in invariant culture, so −25 reads "−25" in every locale.
					switch (field.GetValue(node))
					{
						case UnityEvent e: e.AddListener(() => fired.Add(name)); break;
						case UnityEvent<float> e: e.AddListener(v => fired.Add(name + "=" + v.ToString(System.Globalization.CultureInfo.InvariantCulture))); break;
						case UnityEvent<string> e: e.AddListener(v => fired.Add(name + "=" + v)); break;
					}
				}
			}
			// Listeners stay attached after the action, so the returned list keeps recording later
			// firings.
			action();
			return fired;
		}

		private static UnityEvent Event(UnityAction action)
		{
			var evt = new UnityEvent();
			evt.AddListener(action);
			return evt;
		}

		private static void Call(object target, string method)
		{
			// GetMethod finds public methods only, and the method is invoked with no arguments.
			target.GetType().GetMethod(method).Invoke(target, null);
		}
	}
}
