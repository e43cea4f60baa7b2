using UnityEngine;
using System;

[Serializable]
public class QuadBez
{
	public Vector3 st;
	public Vector3 en;
	public Vector3 ctrl;

	public QuadBez(Vector3 st, Vector3 en, Vector3 ctrl)
	{
		this.st = st;
		this.en = en;
		this.ctrl = ctrl;
	}

	// 점 t 가 [0, 1] 인 이유는 보간의 정의상 양끝점이 시작과 끝일때 필요하기 때문이다.
	// 베지에 곡선은 결국 끝점이 항상 정해진 값일때.. 중심점을 변경하면 곡선이 변하니깐...
	// 끝점과 중심점을 잘 조정해서 시점과 종점의 위치가 항상 같게만 해주면 될 것이다.
	// 하지만 보간이 Lerp 와 Slerp 인 경우에는.. [0, 1] 값만 설정하면 중심점에 대한 고려가 전혀 없다..
	public Vector3 Interp(float t)
	{
		float tt = 1f - t;
		return tt * tt * st +						// x(1-t)^2
				2f * tt * t * ctrl +				// x2(1-t)t
				t * t * en;							// xt^2
	}

	/// <summary>
	/// The derivative of Interp; at t=0 it equals 2(ctrl-st), so the tangent points from st toward
	/// ctrl.
	/// </summary>
	public Vector3 Velocity(float t)
	{
		// B'(t) = P'0(t) = 2(P1-P0)+2(P0-2P1+P2)t
		return (2f * st - 4f * ctrl + 2f * en) * t +
				2f * ctrl - 2f * st;
	}

	public void GizmoDraw(float t)
	{
		Gizmos.color = Color.red;
		Gizmos.DrawLine(st, ctrl);
		Gizmos.DrawLine(ctrl, en);

		Gizmos.color = Color.white;
		Vector3 prev = st;
		// The curve is drawn as 20 straight segments at t = 0.05, 0.10, ... 1.0.
		for (int i = 1; i <= 20; ++i)
		{
			float tt = i / 20f;
			Vector3 cur = Interp(tt);
			Gizmos.DrawLine(cur, prev);
			prev = cur;
		}

		Gizmos.color = Color.blue;
		Vector3 p = Interp(t);
		// The blue line is the unnormalised velocity, so its length grows with the distance
		// between the control points.
		Gizmos.DrawLine(p, p + Velocity(t));
	}
}

/// <summary>
/// Cubic Bezier curve with two control points; t runs from 0 at st to 1 at en.
/// </summary>
[Serializable]
public class CubicBez
{
	public Vector3 st;
	public Vector3 en;
	public Vector3 ctrl1;
	public Vector3 ctrl2;

	public CubicBez(Vector3 st, Vector3 en, Vector3 ctrl1, Vector3 ctrl2)
	{
		this.st = st;
		this.en = en;
		this.ctrl1 = ctrl1;
		this.ctrl2 = ctrl2;
	}

	public Vector3 Interp(float t)
	{
		float tt = 1f - t;
		return tt * tt * tt * st +						// x(1-t)^3
				3f * tt * tt * t * ctrl1 +				// x3(1-t)^2t
				3f * tt * t * t * ctrl2 +				// x3(1-t)t^2
				t * t * t * en;							// xt^3
	}

	/// <summary>
	/// The derivative of Interp expanded as a polynomial in t; at t=0 it reduces to 3(ctrl1-st).
	/// </summary>
	public Vector3 Velocity(float t)
	{
		// B'(t) = P'0(t) = -3P0(1-t)^2+3P1(1-t)^2-6P1(1-t)t+6P2(1-t)t-3P2(t)^2+3P3(t)^2
		return (-3f * st + 9f * ctrl1 - 9f * ctrl2 + 3f * en) * t * t +
				(6f * st - 12f * ctrl1 + 6f * ctrl2) * t +
				-3f * st + 3f * ctrl1;
	}

	public void GizmoDraw(float t)
	{
		Gizmos.color = Color.red;
		// Only the end handles are drawn; the segment from ctrl1 to ctrl2 is left out.
		Gizmos.DrawLine(st, ctrl1);
		Gizmos.DrawLine(ctrl2, en);

		Gizmos.color = Color.white;
		Vector3 prev = st;
		for (int i = 1; i <= 20; ++i)
		{
			float tt = i / 20f;
			Vector3 cur = Interp(tt);
			Gizmos.DrawLine(cur, prev);
			prev = cur;
		}

		Gizmos.color = Color.blue;
		Vector3 p = Interp(t);
		Gizmos.DrawLine(p, p + Velocity(t));
	}
}
