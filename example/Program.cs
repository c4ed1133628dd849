// The host's part, as Unity would play it: a scene of two dragons on the engine's stand-in, run at
// 50 frames a second. Waypoints come from the command line as x,y,z.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

const float Frame = 0.02f;
var path = args.Length > 0 ? args : new[] { "0,0,5", "5,0,5", "5,2,0" };
var points = path.Select(waypoint =>
{
	var xyz = waypoint.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
	var point = new GameObject();
	point.transform.position = new Vector3(xyz[0], xyz[1], xyz[2]);
	return point;
}).ToArray();

(Transform transform, Animation animation) Dragon<T>() where T : MonoBehaviour, new()
{
	var dragon = new GameObject();
	dragon.transform.position = new Vector3(0, 1, 0);
	var animation = dragon.AddComponent<Animation>();
	foreach (var name in new[] { "fly", "bite", "fly_attack", "fallToGround" })
		animation.AddClip(new AnimationClip { name = name }, name);
	// The controller's fields as a scene's Inspector sets them.
	dynamic controller = dragon.AddComponent<T>();
	controller.myTransform_dra0 = dragon.transform;
	controller.Points = points;
	controller.stop = 0.5f;
	controller.range = 10f;
	controller.range2 = 20f;
	return (dragon.transform, animation);
}

var dra2 = Dragon<Dra2_AnimControler>();
var dra3 = Dragon<Dra3_AnimControler>();
var dragons = new[] { ("Dra2", dra2), ("Dra3", dra3) };
var shown = new string[dragons.Length];
for (int frame = 1; frame <= 3000; frame++)
{
	// As the game's other scripts would: a bullet hits Dra2 at 1 s, Dra3 dies at 2 s.
	Dra2_AnimControler.dra_is_bullet_hit |= frame == 50;
	Dra3_AnimControler.dra_is_dead |= frame == 100;
	FrameLoop.Step(Frame);
	for (int i = 0; i < dragons.Length; i++)
	{
		var (name, (transform, animation)) = dragons[i];
		if (animation.clip.name == shown[i]) continue;
		shown[i] = animation.clip.name;
		Console.WriteLine($"{frame * Frame:F2} s  {name}: {shown[i]} at {transform.position}");
	}
	if (frame > 50 && !dra2.animation.GetComponent<Dra2_AnimControler>().is_fly && !dra3.animation.GetComponent<Dra3_AnimControler>().is_fly && !dra2.animation.IsPlaying("fly_attack"))
		break;
}
foreach (var (name, (transform, _)) in dragons)
	Console.WriteLine($"{name} ends at {transform.position}");
