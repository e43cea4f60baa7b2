using System;
using UnityEngine;

// 패스 위를 호출자의 캐릭터가 이동할 수 있도록 함수를 제공한다.

[System.Serializable]
public class CRSpline {

	// 컨트롤 포인트의 리스트 - array 는 4개 이상
	public Vector3[] pts;

	// 레퍼런스로 받아서 복사해둔다.
	public CRSpline(params Vector3[] pts) {
		// The array is copied, so later changes to the caller's array do not move this spline.
		this.pts = new Vector3[pts.Length];
		Array.Copy(pts, this.pts, pts.Length);
	}
	
	// t는 0~1, pts 리스트에서 위치를 구한다.
	public Vector3 Interp(float t) {

		// Needs at least 4 points; with fewer, numSections is zero or negative and the indexing
		// below fails.
		int numSections = pts.Length - 3;	// 세그먼트 개수
		// Clamping keeps t = 1 on the last segment: with 6 points, numSections is 3 and t = 1
		// gives currPt 2, u = 1, not an index past the end.
		int currPt = Mathf.Min(Mathf.FloorToInt(t * (float) numSections), numSections - 1);
		float u = t * (float) numSections - (float) currPt;	// u는 0~1의 값
		
		Vector3 a = pts[currPt];
		Vector3 b = pts[currPt + 1];
		Vector3 c = pts[currPt + 2];
		Vector3 d = pts[currPt + 3];
				
		// https://en.wikipedia.org/wiki/Centripetal_Catmull%E2%80%93Rom_spline
		return .5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	// t는 0~1, pts 리스트의 세그먼트 별 속력(velocity)를 구한다.
	public Vector3 Velocity(float t) {

		int numSections = pts.Length - 3;	// 세그먼트 개수
		int currPt = Mathf.Min(Mathf.FloorToInt(t * (float) numSections), numSections - 1);
		float u = t * (float) numSections - (float) currPt;	// u는 0~1의 값
		
		Vector3 a = pts[currPt];
		Vector3 b = pts[currPt + 1];
		Vector3 c = pts[currPt + 2];
		Vector3 d = pts[currPt + 3];
				
		// https://en.wikipedia.org/wiki/Centripetal_Catmull%E2%80%93Rom_spline
		return 1.5f * (-a + 3f * b - 3f * c + d) * (u * u)
		       + (2f * a - 5f * b + 4f * c - d) * u 
		       + .5f * c 
		       - .5f * a;
	}
	
	// 배열 뒤집기
	public void Reverse() {
		// Reversing the points makes t = 0 start at the former end of the path.
		Array.Reverse(this.pts);
	}

	// DrawCentripetalSplines.cs 참조
	public void GizmoDraw(float t) {
		Gizmos.color = Color.white;
		Vector3 prevPt = Interp(0);
		// The preview is drawn as 20 straight segments sampled evenly in t.
		for (int i = 1; i <= 20; i++) {
			float pm = (float) i / 20f;
			Vector3 currPt = Interp(pm);
			Gizmos.DrawLine(currPt, prevPt);
			prevPt = currPt;
		}

		Gizmos.color = Color.blue;
		Vector3 p = Interp(t);
		Gizmos.DrawLine(p, p + Velocity(t));
	}
}
