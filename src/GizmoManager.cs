/*
 * Draws lines queued in the static list with GL immediate mode after the camera renders, then
 * empties the list for the next frame. Show starts from PlayerPrefs on desktop players and off on
 * every other platform, the editor included; F1 toggles and saves it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GizmoManager : MonoBehaviour {

	public struct GizmoLine {
		public Vector3 a;
		public Vector3 b;
		public Color color;

		public GizmoLine(Vector3 a, Vector3 b, Color color) {
			this.a = a;
			this.b = b;
			this.color = color;
		}
	}

	internal static List<GizmoLine> lines = new List<GizmoLine>();
	public Material material;

	public bool showGizmos = true;

	public static bool Show {
		get;set;
	}

	void Awake() {
		switch(Application.platform) {
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.WindowsPlayer:
			Show = PlayerPrefs.GetInt("ShowGizmos", 1) == 1;
			break;
			default:
			Show = false;
			break;
		}
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.F1)) {
			Show = !Show;
			PlayerPrefs.SetInt("ShowGizmos", Show ? 1 : 0);
		}
	}

	void OnPostRender() {
		material.SetPass(0);

		GL.Begin(GL.LINES);

		for (int i = 0; i < lines.Count; i++) {
			GL.Color(lines[i].color);
			GL.Vertex(lines[i].a);
			GL.Vertex(lines[i].b);
		}

		GL.End();

		// Cleared after drawing, so each queued line shows for one frame.
		lines.Clear();
	}
}
