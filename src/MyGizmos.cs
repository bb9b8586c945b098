/*
 * Static drawing helpers that turn boxes, squares, circles and polygons into line segments queued
 * on GizmoManager.lines, which GizmoManager draws and clears after the next camera render. Each
 * helper returns at once while GizmoManager.Show is off, so nothing is queued.
 */
using UnityEngine;

public class MyGizmos {
	public static void DrawLine(Vector3 a, Vector3 b, Color color) {
		if (!GizmoManager.Show) { return; }

		GizmoManager.lines.Add(new GizmoManager.GizmoLine(a, b, color));
	}

	/// <summary>
	/// 绘制一个 包围盒
	/// </summary>
	public static void DrawBox(Vector3 position, Vector3 size, Color color) {
		if (!GizmoManager.Show) { return; }

		// 包围盒 坐标
		Vector3 p0 = new Vector3(position.x - size.x / 2, position.y - size.y / 2, position.z - size.z / 2);
		Vector3 p1 = new Vector3(position.x + size.x / 2, position.y - size.y / 2, position.z - size.z / 2);
		Vector3 p2 = new Vector3(position.x + size.x / 2, position.y + size.y / 2, position.z - size.z / 2);
		Vector3 p3 = new Vector3(position.x - size.x / 2, position.y + size.y / 2, position.z - size.z / 2);

		// Corners of an axis-aligned box centered on position: p0 to p3 trace the -z face and p4
		// to p7 the +z face, each in the same order around its rectangle.
		Vector3 p4 = new Vector3(position.x - size.x / 2, position.y - size.y / 2, position.z + size.z / 2);
		Vector3 p5 = new Vector3(position.x + size.x / 2, position.y - size.y / 2, position.z + size.z / 2);
		Vector3 p6 = new Vector3(position.x + size.x / 2, position.y + size.y / 2, position.z + size.z / 2);
		Vector3 p7 = new Vector3(position.x - size.x / 2, position.y + size.y / 2, position.z + size.z / 2);

		// 矩形的 四条边
		DrawLine(p0, p1, color); DrawLine(p1, p2, color);
		DrawLine(p2, p3, color); DrawLine(p3, p0, color);
		DrawLine(p4, p5, color); DrawLine(p5, p6, color);
		DrawLine(p6, p7, color); DrawLine(p7, p4, color);
		// These four lines join matching corners of the two faces, twelve edges in all.
		DrawLine(p0, p4, color); DrawLine(p1, p5, color);
		DrawLine(p2, p6, color); DrawLine(p3, p7, color);
	}

	/// <summary>
	/// Rectangle in the x-y plane at position.z; size.z is ignored.
	/// </summary>
	public static void DrawSquare(Vector3 position, Vector3 size, Color color) {
		if (!GizmoManager.Show) { return; }

		// 矩形 坐标
		Vector3 p0 = new Vector3(position.x - size.x / 2, position.y - size.y / 2, position.z);
		Vector3 p1 = new Vector3(position.x + size.x / 2, position.y - size.y / 2, position.z);
		Vector3 p2 = new Vector3(position.x + size.x / 2, position.y + size.y / 2, position.z);
		Vector3 p3 = new Vector3(position.x - size.x / 2, position.y + size.y / 2, position.z);

		// 矩形的 四条边
		DrawLine(p0, p1, color); DrawLine(p1, p2, color);
		DrawLine(p2, p3, color); DrawLine(p3, p0, color);
	}

	/// <summary>
	/// 绘制一个 圆形
	/// </summary>
	public static void DrawCircle(Vector3 position, float radius, Color color) {
		if (!GizmoManager.Show) { return; }
		// A circle is drawn as an 18-sided polygon, 20 degrees per side.
		DrawPolygon(position, radius, 18, color);
	}

	public static void DrawPolygon(Vector3 position, float radius, int points, Color color) {
		if (!GizmoManager.Show) { return; }
		// 多边形 的 每个边的 夹角值 = 360 / 多边形边数
		float angleSize = 360f / points;
		// Points lie in the x-z plane around position, starting on +x, and the last segment ends
		// at 360 degrees, closing the loop. With 4 points and radius 1 the corners are (1,0,0),
		// (0,0,1), (-1,0,0), (0,0,-1) up to float rounding. A count of zero or less draws nothing.
		for (int i = 0; i < points; i++) {
			float x0 = Mathf.Cos(angleSize * i * Mathf.Deg2Rad) * radius;
			float z0 = Mathf.Sin(angleSize * i * Mathf.Deg2Rad) * radius;
			float x1 = Mathf.Cos(angleSize * (i + 1) * Mathf.Deg2Rad) * radius;
			float z1 = Mathf.Sin(angleSize * (i + 1) * Mathf.Deg2Rad) * radius;
			Vector3 p0 = new Vector3(x0, 0, z0);
			Vector3 p1 = new Vector3(x1, 0, z1);
			DrawLine(position + p0, position + p1, color);
		}
	}

}
