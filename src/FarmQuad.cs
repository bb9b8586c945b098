/*
 * Builds the top face, cliff walls, colliders and navigation tag for one square cell of one height
 * layer, from the byte grid shared by the whole group. Refresh drives the work: ScanVertices fills
 * a 12-slot ring of boundary points and sets isFull, CalcuTriangle walks that ring into up to four
 * polygons, RefreshMesh turns them into faces and sets the state, and RefreshQuadState picks mesh,
 * material and colliders from that state. Setup must run before Refresh, because it creates the
 * polygon lists, the mesh and the components those steps use. A quad whose matching cell on the
 * paired layer is full is hidden instead of rebuilt.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 单个 1*1 块 农场单位
/// </summary>
public class FarmQuad : MonoBehaviour {
	/// <summary>
	/// 每个顶点的状态
	/// </summary>
	private Vector2[] vertices = new Vector2[12];

	/// <summary>
	/// Visited flag per ring slot, reset at the start of each CalcuTriangle, so a corner taken by
	/// one polygon's walk is not started from or walked into again.
	/// </summary>
	private bool[] hasScanVertices = new bool[12];

	/// <summary>
	/// Scratch list for the crossings found along one edge; only its first and last entries are
	/// kept.
	/// </summary>
	private List<Vector2> tempVertices = new List<Vector2>();
	/// <summary>
	/// Scratch list for the backward half of a polygon walk, reversed before it is appended.
	/// </summary>
	private List<Vector2> tempVertices2 = new List<Vector2>();

	/// <summary>
	/// Up to four polygons, one per starting corner; a list stays empty when its corner is absent
	/// or was already taken by an earlier walk.
	/// </summary>
	private List<Vector2>[] triGroup = new List<Vector2>[4];

	internal bool[] isBorderFill = new bool[4];

	public MeshFilter meshFilter;
	public MeshRenderer meshRenderer;
	public Mesh mesh;
	public MeshCollider meshCollider;
	public BoxCollider boxCollider;
	public NavMeshSourceTag navTag;
	/// <summary>
	/// Static, so every full quad shares it; it is built once, from the quadScale of the first quad
	/// that needs it.
	/// </summary>
	private static Mesh fullRectMesh;

	internal FarmLayer farm;
	internal int x;
	internal int y;

	/// <summary>
	/// Depth of the cliff walls below the top face, which sits at local y = 0.
	/// </summary>
	public const float cliffHeight = 0.5f;

	/// <summary>
	/// Set by ScanVertices when all four corners are filled and no edge has a crossing; other
	/// layers read it through IsTopLayerFull.
	/// </summary>
	public bool isFull;
	private float quadScale;
	private int gridSizePerQuad;
	internal bool needRefresh;

	private int farmIdx;

	private List<Vector3> meshVert = new List<Vector3>();
	private List<int> meshTri = new List<int>();
	private List<Vector3> meshNor = new List<Vector3>();
	private List<Vector2> meshUV = new List<Vector2>();
	/// <summary>
	/// int.MinValue marks that the "Floor" layer has not been looked up yet, so the lookup runs
	/// once per instance.
	/// </summary>
	private int layer = int.MinValue;
	public bool debug = false;

	public void Setup(FarmLayer farm) {
		this.farm = farm;

		// 注意，初始化所有 list，若不初始化，列表 元素为 null
		for (int i = 0; i < triGroup.Length; i++) {
			if (triGroup[i] == null) {
				triGroup[i] = new List<Vector2>();
			}
		}

		meshFilter = GetComponent<MeshFilter>();
		if (!meshFilter) {
			meshFilter = gameObject.AddComponent<MeshFilter>();
		}

		meshRenderer = GetComponent<MeshRenderer>();
		if (!meshRenderer) {
			meshRenderer = gameObject.AddComponent<MeshRenderer>();
		}
		meshRenderer.sharedMaterial = farm.quadMat;

		// Kept across calls, so a repeated Setup reuses the same Mesh object.
		if (mesh == null) {
			mesh = new Mesh();
		}

		// Colliders and the nav tag exist only when farmIdx is 8: missing ones are added there and
		// present ones are destroyed on every other layer, so later code must null-check them.
		navTag = GetComponent<NavMeshSourceTag>();
		meshCollider = GetComponent<MeshCollider>();
		boxCollider = GetComponent<BoxCollider>();

		// 地块碰撞和 运动体寻路只允许在地板上
		if (farm.farmIdx == 8) {
			if (!navTag) {
				navTag = gameObject.AddComponent<NavMeshSourceTag>();
			}
			if (!meshCollider) {
				meshCollider = gameObject.AddComponent<MeshCollider>();
			}
			if (!boxCollider) {
				boxCollider = gameObject.AddComponent<BoxCollider>();
			}
		} else {
			if (navTag) {
				DestroyImmediate(navTag);
			}
			if (meshCollider) {
				DestroyImmediate(meshCollider);
			}
			if (boxCollider) {
				DestroyImmediate(boxCollider);
			}
		}

		if (layer == int.MinValue) {
			layer = LayerMask.NameToLayer("Floor");
		}
		gameObject.layer = layer;
	}

	/// <summary>
	/// 重建 块 的网格
	/// </summary>
	public void Refresh() {
		// 如果最上层是 满格，那么本层 隐藏
		if (IsTopLayerFull()) {
			// Hidden without rescanning, so this quad's ring, isFull and mesh keep the values from
			// its last rebuild.
			gameObject.SetActive(false);
			return;
		}

		// The order matters: CalcuTriangle reads the ring and isFull, RefreshMesh reads the
		// polygons and sets quadState, and RefreshQuadState applies that state.
		ScanVertices();
		CalcuTriangle();
		RefreshMesh();
		RefreshQuadState();
		gameObject.SetActive(true);
	}

	public bool IsTopLayerFull() {
		int i = farm.farmIdx;
		// Pairs layer farmIdx with group layer 7 - farmIdx, e.g. farmIdx 3 reads layers[4];
		// farmIdx 8 and above never hide. The value read is that quad's isFull from its own latest
		// ScanVertices.
		if (i < 8) {
			int topLayerIdx = 8 - i - 1;//-1是因为 这里 层的索引 和 FarmLayer.farmIdx 索引 是反的
			return farm.group.layers[topLayerIdx].quads[x, y].isFull;
		}
		return false;
	}

	/// <summary>
	/// 多边形扫描 - 收集 方块的 12 个顶点
	/// </summary>
	public void ScanVertices() {
		FarmGroup group = farm.group;
		quadScale = group.quadScale;
		gridSizePerQuad = group.gridSizePerQuad;
		byte[,] globalGrid = group.globalGrid;

		// A grid point counts as filled for this layer when its low four bits are at least
		// farmIdx. The quad reads points gridX to gridX + gridSizePerQuad inclusive on both axes,
		// so the global grid needs one more point per axis than quad count times gridSizePerQuad.
		farmIdx = farm.farmIdx;
		int gridX = x * gridSizePerQuad;
		int gridY = y * gridSizePerQuad;
		int i;

		// Negative infinity marks an empty slot. The ring runs counterclockwise in x-y: corners
		// sit at 0 (0,0), 3 (s,0), 6 (s,s) and 9 (0,s), and each corner is followed by the two
		// crossing slots of the next edge.
		for (i = 0; i < vertices.Length; i++) {
			vertices[i] = Vector2.negativeInfinity;
		}

		// 收集 四个角的顶点
		if (GetGridValue(globalGrid[gridX, gridY]) >= farmIdx) {
			vertices[0] = new Vector2(0, 0);
		}
		if (GetGridValue(globalGrid[gridX + gridSizePerQuad, gridY]) >= farmIdx) {
			vertices[3] = new Vector2(quadScale, 0);
		}
		if (GetGridValue(globalGrid[gridX + gridSizePerQuad, gridY + gridSizePerQuad]) >= farmIdx) {
			vertices[6] = new Vector2(quadScale, quadScale);
		}
		if (GetGridValue(globalGrid[gridX, gridY + gridSizePerQuad]) >= farmIdx) {
			vertices[9] = new Vector2(0, quadScale);
		}

		// 收集 四个边内的顶点
		tempVertices.Clear();
		// Bottom edge, scanned in +x. A crossing between points i and i+1 sits at the middle of
		// that gap: with gridSizePerQuad 4 and quadScale 1, a crossing at i = 1 gives x = 1.5 / 4
		// = 0.375.
		for (i = 0; i < gridSizePerQuad; i++) {
			if (IsDiffGrid(globalGrid[gridX + i, gridY], globalGrid[gridX + i + 1, gridY])) {
				tempVertices.Add(new Vector2(((i + 0.5f) / gridSizePerQuad) * quadScale, 0));
			}
		}
		// Slot 1 keeps the crossing nearest corner 0 and slot 2 the one nearest corner 3; with a
		// single crossing both slots hold the same point, and any crossings in between are
		// dropped.
		if (tempVertices.Count >= 1) {
			vertices[1] = tempVertices[0];
			vertices[2] = tempVertices[tempVertices.Count - 1];
		}

		tempVertices.Clear();
		for (i = 0; i < gridSizePerQuad; i++) {
			if (IsDiffGrid(globalGrid[gridX + gridSizePerQuad, gridY + i], globalGrid[gridX + gridSizePerQuad, gridY + i + 1])) {
				tempVertices.Add(new Vector2(quadScale, ((i + 0.5f) / gridSizePerQuad) * quadScale));
			}
		}
		if (tempVertices.Count >= 1) {
			vertices[4] = tempVertices[0];
			vertices[5] = tempVertices[tempVertices.Count - 1];
		}

		tempVertices.Clear();
		// Top and left edges are scanned backwards so that the first crossing found is again the
		// one right after the preceding corner in ring order.
		for (i = gridSizePerQuad; i >= 1; i--) {// 反扫方向
			if (IsDiffGrid(globalGrid[gridX + i, gridY + gridSizePerQuad], globalGrid[gridX + i - 1, gridY + gridSizePerQuad])) {
				tempVertices.Add(new Vector2(((i - 0.5f) / gridSizePerQuad) * quadScale, quadScale));
			}
		}
		if (tempVertices.Count >= 1) {
			vertices[7] = tempVertices[0];
			vertices[8] = tempVertices[tempVertices.Count - 1];
		}

		tempVertices.Clear();
		for (i = gridSizePerQuad; i >= 1; i--) {// 反扫方向
			if (IsDiffGrid(globalGrid[gridX, gridY + i], globalGrid[gridX, gridY + i - 1])) {
				tempVertices.Add(new Vector2(0, ((i - 0.5f) / gridSizePerQuad) * quadScale));
			}
		}
		if (tempVertices.Count >= 1) {
			vertices[10] = tempVertices[0];
			vertices[11] = tempVertices[tempVertices.Count - 1];
		}

		int countCorner = 0;
		int countEdge = 0;
		for (i = 0; i < 4; i++) {
			if (!IsNull(vertices[i * 3])) {
				countCorner++;
			}
			if (!IsNull(vertices[i * 3 + 1])) {
				countEdge++;
			}
			if (!IsNull(vertices[i * 3 + 2])) {
				countEdge++;
			}
		}

		isFull = false;
		// 如果 有 四个角 且 没有边，说明这是 被统一颜色值的 矩形占满的区域
		if (countCorner == 4 && countEdge <= 0) {
			for (i = 0; i < 4; i++) {
				vertices[i * 3 + 1] = Vector2.negativeInfinity;
				vertices[i * 3 + 2] = Vector2.negativeInfinity;
			}
			// A full quad skips triangulation and is drawn with the shared rectangle mesh.
			isFull = true;
		}
	}

	private byte GetGridValue(byte value) {//后4位
		// Keeps the low four bits, so values run 0 to 15 and the upper bits are ignored here, e.g.
		// 0x35 reads as 5.
		return (byte)(value & 0x0f);
	}
	/// <summary>
	/// 两个 二进制 格 是否匹配
	/// </summary>
	private bool IsDiffGrid(byte a, byte b) {
		a = GetGridValue(a);
		b = GetGridValue(b);

		// True only when exactly one side is at or above farmIdx: with farmIdx 3, (2, 5) is a
		// crossing but (4, 5) and (1, 2) are not.
		return a != b &&
			((a >= farmIdx && b < farmIdx) ||
			(b >= farmIdx && a < farmIdx));
	}

	/// <summary>
	/// 三角面切割
	/// </summary>
	private void CalcuTriangle() {
		for (int i = 0; i < hasScanVertices.Length; i++) {
			hasScanVertices[i] = false;
		}
		for (int i = 0; i < triGroup.Length; i++) {
			List<Vector2> list = triGroup[i];
			// A null list means Setup has not run; the method then stops without building any
			// polygon.
			if (list == null) { return; }
			list.Clear();
		}

		// Corners are tried in ring order, and a corner already reached by an earlier walk is
		// skipped, so corners joined by an edge without a crossing end up in one polygon.
		if (!isFull) {
			_CalcuTriangle(triGroup[0], 0);
			_CalcuTriangle(triGroup[1], 3);
			_CalcuTriangle(triGroup[2], 6);
			_CalcuTriangle(triGroup[3], 9);
		}
	}
	/// <summary>
	/// 扫多边形步骤
	/// </summary>
	private void _CalcuTriangle(List<Vector2> list, int idx) {
		// 跳过已经扫描过的顶点
		if (hasScanVertices[idx]) {
			return;
		}

		// 若这个格位没有顶点，则不应该进入循环
		if (IsNull(vertices[idx])) {
			return;
		}

		// 一定会扫描当前顶点
		list.Add(vertices[idx]);
		hasScanVertices[idx] = true;

		// 往前 寻找 能添加的顶点
		for (int i = 0; i < 3; i++) {
			// Forward walk: when the edge after the current corner has no crossing, the boundary
			// follows the whole edge, so the next corner is added and the walk goes on; the first
			// crossing ends it. An edge without a crossing has both corners on the same side, so
			// that next corner is present. Reaching a visited corner also ends the walk.
			int offset = i * 3;
			int curr = ClampIdx(idx + offset);
			int next = ClampIdx(curr + 1);

			if (IsNull(vertices[next])) { // 链接到非法顶点，所以 下一个顶点 是 forwardCurr
				int forwardCurr = ClampIdx(idx + (i + 1) * 3);
				if (hasScanVertices[forwardCurr]) {
					break;
				}
				list.Add(vertices[forwardCurr]);
				hasScanVertices[forwardCurr] = true;
			} else {
				list.Add(vertices[next]);
				hasScanVertices[next] = true;
				break;
			}
		}

		// 往后 寻找 能添加的顶点
		tempVertices2.Clear();
		// The backward walk mirrors the forward one toward lower slots, so next is the crossing on
		// the previous edge nearest the start corner.
		for (int i = 0; i < 3; i++) {
			int offset = i * 3;
			int curr = ClampIdx(idx - offset);
			int next = ClampIdx(curr - 1);

			if (IsNull(vertices[next])) { // 链接到非法顶点，所以 下一个顶点 是 forwardCurr
				int forwardCurr = ClampIdx(idx - (i + 1) * 3);
				if (hasScanVertices[forwardCurr]) {
					break;
				}
				tempVertices2.Add(vertices[forwardCurr]);
				hasScanVertices[forwardCurr] = true;
			} else {
				tempVertices2.Add(vertices[next]);
				hasScanVertices[next] = true;
				break;
			}
		}
		// 后续的点 反向添加
		tempVertices2.Reverse();
		// The list becomes start corner, forward points, then backward points from farthest to
		// nearest, one counterclockwise boundary. Example: only corner 0 filled, quadScale 1,
		// crossings (0.375,0) in slot 1 and (0,0.5) in slot 11 give (0,0), (0.375,0), (0,0.5).
		list.AddRange(tempVertices2);
	}

	private void RefreshMesh() {
		// 重建 Mesh
		meshVert.Clear();
		meshTri.Clear();
		meshUV.Clear();
		meshNor.Clear();
		mesh.Clear();

		if (isFull) {
			// Built from this quad's buffers, which were just cleared, and kept in the static
			// field, so later full quads go straight to setting the state.
			if (fullRectMesh == null) {
				quadScale = farm.group.quadScale;
				List<Vector2> list = new List<Vector2> {
				new Vector2(0                         ,0),
				new Vector2(quadScale                 ,0),
				new Vector2(quadScale                 ,quadScale),
				new Vector2(0                         ,quadScale),
				};
				fullRectMesh = new Mesh();
				fullRectMesh.name = "fullRectMesh";
				int vIdx = 0;
				BuildTopMesh(list, ref vIdx);
				BuildSideMesh(list, ref vIdx);
				fullRectMesh.SetVertices(meshVert);
				fullRectMesh.SetTriangles(meshTri, 0);
				fullRectMesh.SetUVs(0, meshUV);
				fullRectMesh.SetNormals(meshNor);
			}

			// This quad's own mesh stays cleared; RefreshQuadState shows the shared mesh instead.
			quadState = QuadState.full;
			return;
		}

		// One running vertex index across all groups keeps triangle indices pointing into a single
		// combined vertex list; all top faces are added before all walls.
		int _vIdx = 0;
		for (int i = 0; i < triGroup.Length; i++) {
			List<Vector2> list = triGroup[i];
			// Fewer than three points cannot form a face.
			if (list != null && list.Count >= 3) {
				BuildTopMesh(list, ref _vIdx);
			}
		}
		for (int i = 0; i < triGroup.Length; i++) {
			List<Vector2> list = triGroup[i];
			if (list != null && list.Count >= 3) {
				BuildSideMesh(list, ref _vIdx);
			}
		}

		if (meshVert.Count > 0) {
			mesh.SetVertices(meshVert);
			mesh.SetTriangles(meshTri, 0);
			mesh.SetUVs(0, meshUV);
			mesh.SetNormals(meshNor);
			quadState = QuadState.mesh;
		} else {
			// No polygon reached three points, e.g. when no corner is filled.
			quadState = QuadState.empty;
		}
	}

	private void BuildTopMesh(List<Vector2> list, ref int vIdx) {
		foreach (Vector2 v2 in list) {
			// Polygon x-y maps to local x-z at height 0; every top vertex shares one UV and an up
			// normal.
			meshVert.Add(new Vector3(v2.x, 0, v2.y));
			meshUV.Add(new Vector2(0, 3 / 4f));
			meshNor.Add(Vector3.up);
		}

		// 0-1-2 0-2-3 0-3-4 ...
		int count = list.Count - 2;
		// Fan from the first point with the last two indices swapped, so the counterclockwise list
		// winds clockwise seen from above, which Unity treats as front-facing. Five points at vIdx
		// 0 give (0,2,1), (0,3,2), (0,4,3).
		for (int i = 0; i < count; i++) {
			meshTri.Add(vIdx);
			meshTri.Add(vIdx + i + 2);
			meshTri.Add(vIdx + i + 1);
		}

		vIdx += list.Count;
	}

	private void BuildSideMesh(List<Vector2> list, ref int vIdx) {
		for (int i = 0; i < list.Count; i++) {
			Vector2 v2_0;
			Vector2 v2_1;
			v2_0 = list[i];
			// The last point pairs with the first, so a polygon of n points gets n walls, closing
			// edge included.
			if (i < list.Count - 1) {
				v2_1 = list[i + 1];
			} else {
				v2_1 = list[0];
			}

			// 当前边 做两个三角面
			meshVert.Add(new Vector3(v2_0.x, -cliffHeight, v2_0.y));
			meshVert.Add(new Vector3(v2_1.x, -cliffHeight, v2_1.y));
			meshVert.Add(new Vector3(v2_0.x, 0, v2_0.y));
			meshVert.Add(new Vector3(v2_1.x, 0, v2_1.y));

			// Rotating the reversed edge by -90 degrees about y points to the right of the walk,
			// which is outward for a counterclockwise polygon: the edge (0,0) to (1,0) gets the
			// normal (0,0,-1).
			Vector2 xz = v2_0 - v2_1;    // 0-2，1-3 分别公用法线
			Vector3 normal = Quaternion.Euler(0, -90, 0) * new Vector3(xz.x, 0, xz.y);

			meshNor.Add(normal);
			meshNor.Add(normal);
			meshNor.Add(normal);
			meshNor.Add(normal);

			meshUV.Add(new Vector2(0, 0));
			meshUV.Add(new Vector2(0, 0));
			meshUV.Add(new Vector2(1, 1 / 2f));
			meshUV.Add(new Vector2(1, 1 / 2f));

			// 0-2-1 2-3-1
			meshTri.Add(vIdx);
			meshTri.Add(vIdx + 2);
			meshTri.Add(vIdx + 1);

			meshTri.Add(vIdx + 2);
			meshTri.Add(vIdx + 3);
			meshTri.Add(vIdx + 1);

			// Each edge adds four vertices, the first two at -cliffHeight and the last two at the
			// top, and its two triangles wind clockwise seen from outside, so they face along the
			// normal.
			vIdx += 4;
		}
	}

	enum QuadState {
		full,
		mesh,
		empty,
	}
	QuadState quadState;

	void RefreshQuadState() {
		// Must follow RefreshMesh, which sets quadState; colliders and the nav tag exist only on
		// the floor layer, hence the null checks.
		switch (quadState) {
			case QuadState.full:
				meshFilter.mesh = fullRectMesh;
				// Full quads switch to quadMat_gpu; the mesh case switches back to quadMat.
				meshRenderer.sharedMaterial = farm.quadMat_gpu;
				meshRenderer.enabled = true;
				if (boxCollider) {
					boxCollider.enabled = true;
					// The box fills the whole cell down to the cliff depth: quadScale 1 gives
					// center (0.5, -0.25, 0.5) and size (1, 0.5, 1).
					boxCollider.center = new Vector3(quadScale / 2, -cliffHeight / 2, quadScale / 2);
					boxCollider.size = new Vector3(quadScale, cliffHeight, quadScale);

				}
				if (meshCollider) {
					meshCollider.enabled = false;
				}
				if (navTag) {
					navTag.enabled = true;
				}
				break;
			case QuadState.mesh:
				meshFilter.mesh = mesh;
				meshRenderer.sharedMaterial = farm.quadMat;
				meshRenderer.enabled = true;
				if (boxCollider) {
					boxCollider.enabled = false;
					boxCollider.size = Vector3.zero;
				}
				if (meshCollider) {
					meshCollider.enabled = true;
					// Bounds are recalculated before the mesh is handed to the collider.
					mesh.RecalculateBounds();
					meshCollider.sharedMesh = mesh;
				}
				if (navTag) {
					navTag.enabled = true;
				}
				break;
			case QuadState.empty:
				meshFilter.mesh = null;
				meshRenderer.enabled = false;
				if (boxCollider) {
					boxCollider.enabled = false;
					boxCollider.size = Vector3.zero;
				}
				if (meshCollider) {
					meshCollider.enabled = false;
				}
				if (navTag) {
					navTag.enabled = false;
				}
				break;
		}
	}

	private bool IsCorner(Vector2 v) {
		// True when both coordinates lie within 0.01 of 0 or of quadScale, using the quadScale
		// cached by the last scan.
		bool isX = v.x < 0.01f || v.x >= quadScale - 0.01f;
		bool isY = v.y < 0.01f || v.y >= quadScale - 0.01f;
		return isX && isY;
	}

	private void OnDrawGizmos() {
		if (!debug) {
			return;
		}

		// Outline inset by 10% of quadScale: yellow while needRefresh is set, green otherwise.
		if (needRefresh) {
			Gizmos.color = Color.yellow;
		} else {
			Gizmos.color = Color.green;
		}

		// Requires farm, which Setup assigns.
		float quadScale = farm.group.quadScale;
		float quadH = quadScale * 0.1f;// 时间 高度 小一点
		var a = transform.position + new Vector3(quadH, 0, quadH);
		var b = transform.position + new Vector3(quadScale - quadH, 0, quadH);
		var c = transform.position + new Vector3(quadScale - quadH, 0, quadScale - quadH);
		var d = transform.position + new Vector3(quadH, 0, quadScale - quadH);
		Gizmos.DrawLine(a, b);
		Gizmos.DrawLine(b, c);
		Gizmos.DrawLine(c, d);
		Gizmos.DrawLine(d, a);

		Gizmos.color = Color.red;
		// 顶点 1.
		if (vertices != null) {
			// Red spheres mark every filled ring slot.
			foreach (Vector2 v in vertices) {
				if (!IsNull(v)) {
					var p = new Vector3(v.x, 0, v.y);
					Gizmos.DrawSphere(transform.position + p, 0.05f);
				}
			}
		}
		// 顶点 2.
		for (int i = 0; i < triGroup.Length; i++) {
			// Smaller spheres show each polygon's points, colored per group.
			if (i == 0) { Gizmos.color = Color.yellow; }
			if (i == 1) { Gizmos.color = Color.green; }
			if (i == 2) { Gizmos.color = Color.blue; }
			if (i == 3) { Gizmos.color = Color.cyan; }
			List<Vector2> list = triGroup[i];
			if (list != null) {
				foreach (Vector2 v in list) {
					if (!IsNull(v)) {
						var p = new Vector3(v.x, 0, v.y);
						Gizmos.DrawSphere(transform.position + p, 0.02f);
					}
				}
			}
		}
	}

	private int ClampIdx(int idx) {
		// Wraps by one ring length, which covers -12 to 23; callers pass -9 to 18. Examples: -1
		// gives 11, 12 gives 0.
		if (idx < 0) {
			idx += vertices.Length;
		} else if (idx >= vertices.Length) {
			idx -= vertices.Length;
		}
		return idx;
	}
	private bool IsNull(Vector2 v) {
		// Either component at negative infinity marks an empty ring slot, the value ScanVertices
		// writes into every slot first.
		return float.IsNegativeInfinity(v.x) || float.IsNegativeInfinity(v.y);
	}
}
