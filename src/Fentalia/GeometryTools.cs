using UnityEngine;
using System.Collections.Generic;

namespace Fentalia {
	/// <summary>
	/// Static 2D geometry helpers; angles are in radians unless a method says otherwise.
	/// </summary>
	public static class GeometryTools
	{
		public const float M_E = 2.7182817f;
		public const float M_LOG2E = 1.442695f;
		public const float M_LOG10E = 0.4342945f;
		public const float M_LN2 = 0.6931472f;
		public const float M_LN10 = 2.3025851f;
		public const float M_PI = 3.1415927f;
		public const float M_2PI = 6.2831855f;
		public const float M_PI_2 = 1.5707964f;
		public const float M_PI_4 = 0.7853982f;
		public const float M_1_PI = 0.31830987f;
		public const float M_2_PI = 0.63661975f;
		public const float M_2_SQRTPI = 1.1283792f;
		public const float M_SQRT2 = 1.4142135f;
		public const float M_SQRT1_2 = 0.70710677f;

		// winding fill : src/core/qpainterpath.cpp : line 1836 -> QTriangleSet QPainterPath::toFillPolygons(const QTransform &matrix) const
		// winding fill computation : bool QPainterPath::contains(const QPointF &pt) const
		public static bool IsPolygonContainsPoint(IList<Vector2> polygon, Vector2 point, bool useWindingFillMethod = true) {
			// a polygon require three vertices at least
			if (polygon == null || polygon.Count <= 2) {
				return false;
			}
			// Each edge crossing the horizontal line through the point, at or left of it, adds +1
			// going up and -1 going down.
			int winding_number = 0;

			// iterate through all of the edges in the polygon
			Vector2 first_point, second_point;

			first_point = polygon[0];
			// Kept so the closing edge from the last vertex back to the first can be tested after
			// the loop.
			Vector2 last_point = first_point;

			for (int i = 1; i < polygon.Count; i++) {
				second_point = polygon [i];

				PolygonIsectLine(first_point, second_point, point, ref winding_number);
				first_point = second_point;
			}

			// A polygon that repeats its first vertex at the end is already closed; otherwise the
			// closing edge is added here.
			if (!FuzzyIsEqual (first_point, last_point)) {
				PolygonIsectLine (first_point, last_point, point, ref winding_number);
			}

			// use the non-zero winding rule (or the odd-even rule) to determine if point is contained in path
			return useWindingFillMethod ? (winding_number != 0) : ((winding_number % 2) != 0);
		}
		
		/// <summary>
		/// A vertex shared by two edges counts once, because the lower end of an edge is included
		/// and the upper end is not.
		/// </summary>
		private static void PolygonIsectLine(Vector2 p1, Vector2 p2, Vector2 pos, ref int winding)
		{
			int dir = 1;
			
			// We are only interested in edges that are not horizontal
			if(FuzzyIsEqual(p1.y, p2.y))
			{
				// Horizontal edges never cross the scan line, and skipping them keeps the division
				// below away from zero.
				return;
			}
			
			// Swap the points so that the y of p1 < the y of p2
			if(p2.y < p1.y) {
				Vector2 b = p1;
				p1 = p2;
				p2 = b;
				dir = -1;
			}
			
			if( pos.y >= p1.y && pos.y < p2.y ) // as y2 is exclusive
			{
				// Example: p1 (0,0), p2 (4,4), pos.y 2 gives x = 2.
				float x = p1.x + (p2.x - p1.x) / (p2.y - p1.y) * (pos.y - p1.y);

				if(x <= pos.x) {
					winding += dir;
				}
			}
		}
		
		// FuzzyCompare(x,y)  : from [http://www.qtcentre.org/doc/4.6/qtest.html#fuzzyCompareFunctions], "Floating point data is printed to 12 significant digits."
		// FuzzyIsNull(QGenericMatrix<1, 1, double> const & value) : 
		// http://www.qtcentre.org/doc/4.7/qtransform.html#fuzzyIsNull-10
		private const float FuzzyCompareFloatEpsilon = 0.00001f;		// qFuzzyCompare(float p1, float p2)

		/// <summary>
		/// The tolerance scales with the smaller magnitude, so 1000 and 1000.005 are equal (limit
		/// 0.01), while any pair involving 0 is never equal.
		/// </summary>
		private static bool FuzzyIsEqual(float x, float y) {
			return Mathf.Abs(x - y) < FuzzyCompareFloatEpsilon * Mathf.Min(Mathf.Abs(x), Mathf.Abs(y));
		}

		private static bool FuzzyIsEqual(Vector2 p1, Vector2 p2) {
			return Mathf.Abs(p1.x - p2.x) < FuzzyCompareFloatEpsilon * Mathf.Min(Mathf.Abs(p1.x), Mathf.Abs(p2.x)) &&
			Mathf.Abs(p1.y - p2.y) < FuzzyCompareFloatEpsilon * Mathf.Min(Mathf.Abs(p1.y), Mathf.Abs(p2.y));
		}

		/// <summary>
		/// Absolute tolerance, unlike FuzzyIsEqual.
		/// </summary>
		private static bool FuzzyIsZero(float x) {
			return Mathf.Abs(x) < FuzzyCompareFloatEpsilon;
		}

		private static bool FuzzyIsZero(Vector2 p) {
			return Mathf.Abs(p.x) < FuzzyCompareFloatEpsilon && Mathf.Abs(p.y) < FuzzyCompareFloatEpsilon;
		}
		
		
		// return the point (vector) inside the line segment which is the shortest path from the given point to the line
		// *** please make sure your provided start point and end point form a line segment, not a single point,
		// otherwise the return value would not be behavior as expected ***
		public static void GetShortestPathFromPointToLine(
				Vector2 start, Vector2 end, 
				Vector2 p, 
				out Vector2 pOnLine, out Vector2 pInPOnLine)
		{
			// The longer overload lets callers reuse the direction and squared length for many
			// points against one segment.
			Vector2 endInStart = end - start;
			GetShortestPathFromPointToLine(start, end, endInStart, start-end, endInStart.sqrMagnitude, 
				p, out pOnLine, out pInPOnLine);
		}

		// please make sure sqrLineLength != 0, which meaning the start point and end point form a
		// line segment, not a line !
		public static void GetShortestPathFromPointToLine(
			Vector2 start, Vector2 end, 
			Vector2 endInStart, 
			Vector2 startInEnd,
			float sqrLineLength,
			Vector2 p, 
			out Vector2 pOnLine, out Vector2 pInPOnLine)
		{
			// Caller must pass endInStart = end - start, startInEnd = start - end and its squared
			// length; pInPOnLine always points from pOnLine to p.
			Vector2 startToP = p - start;
			
			// A segment shorter than 1e-5 on both axes collapses to start, so the division by
			// sqrLineLength is never reached.
			if(FuzzyIsZero(endInStart)) {
				pOnLine = start;
				pInPOnLine = startToP;
				
				return;
			}

			float t = Vector2.Dot(endInStart, startToP);
			if(t <= 0) {
					
				pOnLine = start;
				pInPOnLine = startToP;
				
				return;
			}

			Vector2 endToP = p - end;
			if(Vector2.Dot(startInEnd, endToP) <= 0) {
				
				pOnLine = end;
				pInPOnLine = endToP;

				return;
			}
			
			// Example: start (0,0), end (4,0), p (1,3): t = 4, sqrLineLength 16, pOnLine (1,0),
			// pInPOnLine (0,3).
			Vector2 t_vector = endInStart * (t / sqrLineLength);

			pOnLine = start + t_vector;
			// P to pOnLine
			pInPOnLine = p - pOnLine;
		}
		
		// please make sure these two segments are not collinear.
		// intersectPoint is an out-value
		public static bool GetSegmentIntersectionPoint(
			Vector2 A,
			Vector2 B,
			Vector2 C,
			Vector2 D,
			ref Vector2 intersectPoint)
		{
			float s = 0.0f;
			float t = 0.0f;
			// s and t both in [0,1] means the crossing lies on both segments; endpoints count, so
			// touching segments intersect.
			if(IsLineIntersected(A, B, C, D, ref s, ref t)
				&& (s>=0.0f && s<=1.0f && t>=0.0f && t<=1.0f))
			{
				intersectPoint.x = A.x + s * (B.x - A.x);
				intersectPoint.y = A.y + s * (B.y - A.y);

				return true;
			}
			return false;
		}

		// please make sure these two segments are not collinear.
		// if there is no intersection, return Vector2.zero
		public static Vector2 GetSegmentIntersectionPoint(
			Vector2 A,
			Vector2 B,
			Vector2 C,
			Vector2 D) 
		{
			float s = 0.0f;
			float t = 0.0f;
			// No range check: the point can lie outside both segments. A real crossing at the
			// origin also returns Vector2.zero.
			if(IsLineIntersected(A, B, C, D, ref s, ref t)) 
			{
				return new Vector2(A.x + s * (B.x - A.x), A.y + s * (B.y - A.y));
			}
			return Vector2.zero;
		}

		// for two non-straight line, whether they are intersected within their respective range
		// differ from IsLineIntersected, this one consider their range not only their line. 
		public static bool IsSegmentIntersected(
			Vector2 A,
			Vector2 B,
			Vector2 C,
			Vector2 D) 
		{
			float s = 0.0f;
			float t = 0.0f;
			if(IsLineIntersected(A, B, C, D, ref s, ref t) &&
				( s>=0.0f && s<=1.0f && t>=0.0f && t<=1.0f )) 
			{
				return true;
			}
			return false;
		} 

		// whether two straight line AB and CD are intersected
		public static bool IsLineIntersected(
			Vector2 A,
			Vector2 B,
			Vector2 C,
			Vector2 D,
			ref float S,		// l1 = A + S (B - A)
			ref float T			// l2 = C + T (D - C)
			)
		{
			// A zero-length input gives false and leaves S and T unchanged.
			if((A.x==B.x && A.y==B.y ) || (C.x==D.x && C.y==D.y)){
				return false;
			}
			
			//triangle area(A,B,C) = (x2-x1)(y3-y1)-(x3-x1)(y2-y1);
			
			float x1 = B.x-A.x, y1 = B.y-A.y;
			float x2 = D.x-C.x, y2 = D.y-C.y;
			float x = A.x-C.x,  y = A.y-C.y;
			// Cross product of the two directions; zero means the lines are parallel.
			float denom = y2*x1 - x2*y1;
			
			S = x2*y - y2*x;
			T = x1*y - y1*x;
			
			// Parallel lines return true only when collinear, and then S = T = 0, so callers
			// report point A.
			if(denom==0) {
				if(S==0 || T==0) {
					return true;
				}
				return false;
			}

			// Example: A(0,0) B(2,2) C(0,2) D(2,0): denom -8, S = T = -4 / -8 = 0.5, crossing at
			// (1,1).
			S = S/denom;
			T = T/denom;

			return true;
		} 

		// Cross function for vector
		public static float Cross(Vector2 v1, Vector2 v2) {
			// Positive when v2 lies counter-clockwise from v1.
			return v1.x * v2.y - v1.y * v2.x;
		}

		public static Vector2 Projection(Vector2 v1, Vector2 v2) {
			// A zero v2 divides by zero and yields NaN components.
			return v2 * (Vector2.Dot(v1, v2) / (v2.sqrMagnitude));
		}

		// rotate a vector around a pivot by a given angle in radians
		public static Vector2 RotateByAngle(Vector2 v, Vector2 pivot, float angle) {
			Vector2 t = v - pivot;
			float ca = Mathf.Cos(angle);
			float sa = Mathf.Sin(angle);
			// The original x is needed for t.y after t.x is overwritten.
			float tmpx = t.x;

			t.x = tmpx * ca - t.y * sa + pivot.x;
			t.y = tmpx * sa + t.y * ca + pivot.y;

			return t;
		}

		public static void GetCubicBezierVertices(
			Vector2 origin, Vector2 control1, Vector2 control2, Vector2 destination, 
			Vector2[] vertices, int verticesCount) {
			// vertices must hold at least verticesCount entries. Example: 5 gives step 0.25 and
			// interior t of 0.25, 0.5 and 0.75.
			int n = verticesCount - 1;
			
			float step = 1.0f / n;
			float t = step;
			
			// set the origin
			vertices[0].x = origin.x;
			vertices[0].y = origin.y;
			
			for (int i = 1; i < n; i++){
				float t2 = t * t;
				float t3 = t2 * t;
				float t_1 = 1 - t;
				float t_1_2 = t_1 * t_1;
				float t_1_3 = t_1_2 * t_1;
				float t_1_t_3 = 3 * t_1_2 * t;
				float t_1_2_t_3 = 3 * t_1 * t2;

				vertices[i].x = 
					t_1_3 * origin.x + t_1_t_3 * control1.x + t_1_2_t_3 * control2.x + t3 * destination.x;
				vertices[i].y = 
					t_1_3 * origin.y + t_1_t_3 * control1.y + t_1_2_t_3 * control2.y + t3 * destination.y;

				// t drifts from repeated addition; the last vertex is set exactly from destination
				// below.
				t += step;
			}
			
			// set the destination
			vertices[n].x = destination.x;
			vertices[n].y = destination.y;
		}

		public static Vector3 MultiplyVectors(Vector3 vector1, Vector3 vector2) {
			return new Vector3(vector1.x*vector2.x, vector1.y*vector2.y, vector1.z*vector2.z);
		}

		public static Vector3 VectorLerpAngle(Vector3 vector1, Vector3 vector2, float transition) {
			// Works per axis in degrees along the shorter way round: 350 to 10 at 0.5 gives 360,
			// not 180.
			float newX = Mathf.LerpAngle(vector1.x, vector2.x, transition);
			float newY = Mathf.LerpAngle(vector1.y, vector2.y, transition);
			float newZ = Mathf.LerpAngle(vector1.z, vector2.z, transition);
			return new Vector3(newX, newY, newZ);
		}


		public static void GetQuadBezierVertices (
			Vector2 origin, Vector2 control, Vector2 destination, 
			Vector2[] vertices, int verticesCount) {
			// Same sampling and array rules as GetCubicBezierVertices.
			int n = verticesCount - 1;
			float step = 1.0f / n;
			float t = step;

			vertices[0].x = origin.x;
			vertices[0].y = origin.y;

			for (int i = 1; i < n; i++){
				float t2 = t * t;
				float t_1 = 1 - t;
				float t_1_2 = t_1 * t_1;
				float t_1_t_2 = 2 * t_1 * t;

				vertices[i].x = 
					t_1_2 * origin.x + t_1_t_2 * control.x + t2 * destination.x;
				vertices[i].y = 
					t_1_2 * origin.y + t_1_t_2 * control.y + t2 * destination.y;
				
				t += step;
			}

			// set the destination
			vertices[n].x = destination.x;
			vertices[n].y = destination.y;
		}
	}
}
