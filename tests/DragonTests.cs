/*
 * Runs each test against both dragon controllers through the generic base, which builds dragons on
 * fresh GameObjects, steps the shared frame loop at 0.02 s and reads or sets the controller's
 * static flags and its is_fly field by reflection, since T is known only as a MonoBehaviour. The
 * constructor empties the frame loop and resets both flags first, so state left by an earlier test
 * cannot drive the next.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The scripts' flags are static and the frame loop is shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Dra2Tests : DragonTests<Dra2_AnimControler> { }
public class Dra3Tests : DragonTests<Dra3_AnimControler> { }

// Each dragon is set up as Unity joins it: an Animation with its clips, the controller added to
// the same GameObject, its own transform and the waypoints set, frames run at 0.02 s.
public abstract class DragonTests<T> where T : MonoBehaviour, new()
{
	const float Frame = 0.02f;

	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every test; without Clear,
	/// dragons from earlier tests would keep getting Start and Update calls from the static loop.
	/// </summary>
	protected DragonTests()
	{
		FrameLoop.Clear();
		SetFlag("dra_is_bullet_hit", false);
		SetFlag("dra_is_dead", false);
	}

	static void SetFlag(string name, bool value) => typeof(T).GetField(name).SetValue(null, value);
	static bool Flag(string name) => (bool)typeof(T).GetField(name).GetValue(null);
	/// <summary>
	/// The controller is found through the Animation, since both were added to the same GameObject.
	/// </summary>
	static bool Flying(Animation animation) => (bool)typeof(T).GetField("is_fly").GetValue(animation.GetComponent<T>());

	static void Run(int frames)
	{
		for (int i = 0; i < frames; i++) FrameLoop.Step(Frame);
	}

	static (Transform, Animation) Dragon(Vector3 start, params Vector3[] points)
	{
		var dragon = new GameObject();
		dragon.transform.position = start;
		var animation = dragon.AddComponent<Animation>();
		foreach (var name in new[] { "fly", "bite", "fly_attack", "fallToGround" })
			animation.AddClip(new AnimationClip { name = name }, name);
		dynamic controller = dragon.AddComponent<T>();
		controller.myTransform_dra0 = dragon.transform;
		controller.Points = points.Select(p => { var point = new GameObject(); point.transform.position = p; return point; }).ToArray();
		controller.stop = 0.5f;
		controller.range = 10f;
		controller.range2 = 20f;
		return (dragon.transform, animation);
	}

	[Fact]
	public void FliesToEachPointInTurnThenBites()
	{
		var points = new[] { new Vector3(0, 0, 5), new Vector3(5, 0, 5), new Vector3(5, 2, 0) };
		var (transform, animation) = Dragon(new Vector3(0, 0, 0), points);
		// Its only point is 25 away, beyond range2 of 20, so it stays in place; it checks that the
		// first dragon biting does not end the other's flight.
		var (_, other) = Dragon(new Vector3(0, 0, 0), new Vector3(25, 0, 0));
		Run(1);
		Assert.True(animation.IsPlaying("fly"));
		int reached = 0;
		for (int i = 0; i < 1000 && Flying(animation); i++)
		{
			Run(1);
			// Points count only in order and only once the dragon comes within 0.5, the stop
			// distance set in Dragon.
			if (reached < points.Length && Vector3.Distance(transform.position, points[reached]) <= 0.5f) reached++;
		}
		Assert.Equal(points.Length, reached);
		Assert.False(Flying(animation));
		Assert.True(animation.IsPlaying("bite"));
		// Another dragon, and one made after (a reloaded scene), fly on.
		Assert.True(Flying(other));
		// A dragon made after the first one has bitten must still fly, so what the first dragon
		// leaves behind must not stop later ones.
		Assert.True(Flying(Dragon(new Vector3(0, 0, 0), points).Item2));
	}

	[Fact]
	public void TurnsInPlaceBetweenRangesAndHoldsStillBeyond()
	{
		// The point is 15 away, between range 10 and range2 20: the dragon should turn towards +x
		// without moving in x or z.
		var (transform, _) = Dragon(new Vector3(0, 0, 0), new Vector3(15, 0, 0));
		Run(200);
		Assert.Equal(0f, transform.position.x);
		Assert.Equal(0f, transform.position.z);
		Assert.True(transform.forward.x > 0.99f);

		FrameLoop.Clear();
		// At 25, beyond range2, the dragon should not turn, so forward stays (0,0,1) from the
		// identity rotation.
		var (far, _) = Dragon(new Vector3(0, 0, 0), new Vector3(25, 0, 0));
		Run(200);
		Assert.Equal(0f, far.position.z);
		Assert.Equal(1f, far.forward.z);
	}

	[Fact]
	public void HitPlaysFlyAttackForThreeSeconds()
	{
		var (_, animation) = Dragon(new Vector3(0, 0, 0), new Vector3(25, 0, 0));
		Run(1);
		SetFlag("dra_is_bullet_hit", true);
		Run(1);
		Assert.False(Flag("dra_is_bullet_hit"));
		Assert.True(animation.IsPlaying("fly_attack"));
		// With 0.02 s frames, these 145 frames bring the time since the hit to about 2.9 s, and
		// the 10 frames after them take it past 3 s, when fly should be back.
		Run(145);
		Assert.True(animation.IsPlaying("fly_attack"));
		Run(10);
		Assert.True(animation.IsPlaying("fly"));
	}

	[Fact]
	public void DeathDropsTheDragonToTheGround()
	{
		var (transform, animation) = Dragon(new Vector3(0, 5, 0), new Vector3(0, 5, 8));
		Run(20);
		SetFlag("dra_is_dead", true);
		Run(1);
		Assert.False(Flag("dra_is_dead"));
		Assert.False(Flying(animation));
		Assert.True(animation.IsPlaying("fallToGround"));
		var fallen = transform.position;
		// One frame after the flag is set, the dragon is already at a height of 0.3, and the 300
		// frames after that must not move it again.
		Assert.Equal(0.3f, fallen.y);
		Run(300);
		Assert.Equal(fallen, transform.position);
	}
}
