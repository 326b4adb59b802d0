// Rules of the rider's base physics (PhysicsBase).
using UnityEngine;
using Xunit;

[Collection("engine")]
public class PhysicsBaseRulesTests
{
	public class Body : PhysicsBase { }

	static Body NewBody(Vector3 pos)
	{
		EngineLoop.Reset();
		GameObject go = new GameObject("body");
		go.transform.position = pos;
		return go.AddComponent<Body>();
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + " got " + actual);
	}

	[Fact]
	public void UpdateTickMovesByVelocityTimesDTAndTakesSpeedFromIt()
	{
		Body body = NewBody(new Vector3(1, 2, 3));
		body.velocity = new Vector3(2, 0, -4);
		body.dT = 0.5f;
		body.UpdateTick();
		Near(new Vector3(2, 2, 1), body.transform.position);
		Assert.Equal(new Vector3(2, 0, -4).magnitude, body.speed, 4);
		Near(body.velocity, body.oldVelocity);

		body.dT = 0;						// paused: no motion
		body.UpdateTick();
		Near(new Vector3(2, 2, 1), body.transform.position);
	}

	[Fact]
	public void FacingSpeedTurnsRightOnlyOnTicksMarkedForRotation()
	{
		Body body = NewBody(Vector3.zero);
		body.facingSpeed = 90;
		body.dT = 0.5f;
		body.bRotateThisFrame = true;
		body.UpdateTick();
		float s = Mathf.Sqrt(0.5f);
		Near(new Vector3(s, 0, s), body.transform.forward);	// 45 degrees to the right

		body.UpdateTick();					// not marked again: no further turn
		Near(new Vector3(s, 0, s), body.transform.forward);
	}

	[Fact]
	public void StandingOnAMoverCarriesTheBodyWithItsMotion()
	{
		Body body = NewBody(new Vector3(1, 0, 0));
		GameObject platform = new GameObject("platform");
		body.mover = platform;
		body.lastMoverPos = platform.transform.position;
		body.lastMoverRot = platform.transform.rotation;

		platform.transform.position = new Vector3(0, 0, 5);
		platform.transform.rotation = Quaternion.AngleAxis(90, Vector3.up);
		body.velocity = new Vector3(0, 1, 0);
		body.dT = 1;
		body.UpdateTick();

		// (1,0,0) about the pivot turned 90 degrees right is (0,0,-1); plus the platform's move and the body's own velocity
		Near(new Vector3(0, 1, 4), body.transform.position);
		Near(Vector3.right, body.transform.forward);			// turned with it
	}
}
