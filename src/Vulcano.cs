/*
 * Throws rocks in arcs to random points inside a ring sector around this object, and draws that
 * sector each render. SetData applies placement and firing settings. Update advances tick and
 * either fires a burst every interval0 (pattern 0) or, in pattern 1, one rock per
 * continuousInterval during the first interval0 seconds of each interval0 + interval1 cycle. Each
 * rock flies in a coroutine and then returns to a static pool shared by all instances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Vulcano : MonoBehaviour, IRestart {
	public float rockAmount = 6;

	static Transform rockPoolParent;

	/// <summary>
	/// Shared by every instance; pooled rocks wait under an inactive parent.
	/// </summary>
	static List<GameObject> rockPoolList = new List<GameObject>();

	public GameObject model;
	public float rangeMin = 0;
	public float rangeMax = 0;
	public float angleStart = 0;
	public float angleEnd = 0;
	public float interval0 = 2;
	public float interval1;
	public GameObject firePos;
	public GameObject rockPrefab;
	public int pattern; // 0:平行 1:连续

	public float continuousInterval;
	public float tick;
	public float time = 0;
	public AnimationCurve rockCurve;

	Vector3 originFirePos;

	private void Awake() {
		originFirePos = firePos.transform.localPosition;
	}

	private void Start() {
		Restart();
	}

	public void Restart() {
	}

	public void SetData(TrapData data) {
		transform.position = data.pos;
		model.transform.localRotation = Quaternion.Euler(0,data.rotation,0);
		model.transform.localScale = Vector3.one * data.scale * 0.1f;
		// Scaling from the position captured in Awake keeps repeated SetData calls from
		// compounding.
		firePos.transform.localPosition = originFirePos * data.scale;
		rangeMin = data.radiusMin;
		rangeMax = data.radiusMax;
		angleStart = data.angleMin;
		angleEnd = data.angleMax;
		pattern = data.pattern;
		interval0 = data.interval0;
		interval1 = data.interval1;

		if (pattern == 0) {
			// In pattern 0, an interval0 of zero falls back to 2 seconds and a rockAmount of zero
			// falls back to 6.
			interval0 = Mathf.Approximately(interval0,0) ? 2f : interval0;
			rockAmount = Mathf.Approximately(data.rockAmount,0) ? 6f : data.rockAmount;
		}

		if (pattern == 1) {
			rockAmount = data.rockAmount;
			// Here rockAmount is rocks per second; for example 4 gives an interval of 0.25.
			continuousInterval = 1 / rockAmount;
		}
	}

	private void Update() {
		float oldtick = tick;

		tick += Time.deltaTime;

		if (pattern == 0) {
			if (tick >= interval0) {
				// Subtracting keeps the leftover time, and at most one burst fires per frame.
				tick -= interval0;
				int rockCount = Mathf.RoundToInt(rockAmount); 
				Fire(rockCount);
			}
		} else {
			if (tick <= interval0) {
				// A rock fires when tick crosses a multiple of continuousInterval; with 0.25, tick
				// going from 0.24 to 0.26 gives counts 0 and 1. At most one rock fires per frame.
				int lastCount = Mathf.FloorToInt(oldtick / continuousInterval);
				int currentCount = Mathf.FloorToInt(tick / continuousInterval);
				if (lastCount != currentCount) {
					Fire(1);
				}
			}

			if (tick >= interval0 + interval1) {
				tick -= (interval0 + interval1);
			}
		}
	}

	public GameObject CreateRock() {
		GameObject rock;
		// Pooled rocks go with the pool parent when their scene unloads.
		if (rockPoolParent == null) {
			rockPoolList.Clear();
		}
		if (rockPoolList.Count > 0) {
			// Taking from the end avoids shifting the list.
			int lastIndex = rockPoolList.Count - 1;
			rock = rockPoolList[lastIndex];
			rockPoolList.RemoveAt(lastIndex);
		} else {
			rock = Instantiate(rockPrefab);
		}
		return rock;
	}

	public void RecycleRock(GameObject rock) {
		if (rockPoolParent == null) {
			rockPoolParent = new GameObject("RockPool").transform;
			rockPoolParent.gameObject.SetActive(false);
		}
		rock.transform.SetParent(rockPoolParent);
		rock.SetActive(false);
		rockPoolList.Add(rock);
	}

	private void Fire(int rockCount) {
		for(int i = 0; i < rockCount; i++) {
			GameObject rock = CreateRock();
			
			float angle = Random.Range(angleStart,angleEnd);
			float radius = Random.Range(rangeMin,rangeMax);
			// Angle is in degrees around Y from forward, so 90 points to +X, and radius is in
			// world units.
			Vector3 targetPos = transform.position + Quaternion.Euler(0,angle,0) * Vector3.forward * radius;

			float flyTime = Random.Range(0.4f,0.6f);

			// Reparenting moves the rock out of the inactive pool parent while keeping its world
			// position.
			rock.transform.SetParent(transform,true);
			rock.transform.rotation = Random.rotation;

			StartCoroutine(RockFly(rock,targetPos,flyTime));
		}
	}

	private IEnumerator RockFly(GameObject rock,Vector3 targetPos,float flyTime) {
		// The random delay staggers the rocks within a burst.
		float delay = Random.Range(0f,0.3f);
		yield return new WaitForSeconds(delay);

		float flyTick = 0;
		rock.SetActive(true);
		while (flyTick < flyTime) {
			float progress = flyTick / flyTime;
			// The start follows firePos every frame, and the height adds rockCurve(progress) times
			// 3.
			Vector3 pos = Vector3.Lerp(firePos.transform.position,targetPos,progress);
			pos.y += rockCurve.Evaluate(progress) * 3f;
			rock.transform.position = pos;
			flyTick += Time.deltaTime;

			yield return null;
		}

		// The rock stays visible at its landing spot for 0.2 seconds before it is pooled.
		yield return new WaitForSeconds(0.2f);

		RecycleRock(rock);
	}

	private void OnRenderObject() {
		Vector3 pos = transform.position;
		pos.y = 0;
		// The yellow and green lines mark the start and end angles, and the cyan and blue circles
		// mark the inner and outer radii.
		MyGizmos.DrawLine(transform.position,transform.position + Quaternion.Euler(0,angleStart,0) * Vector3.forward * rangeMax,Color.yellow);
		MyGizmos.DrawLine(transform.position,transform.position + Quaternion.Euler(0,angleEnd,0) * Vector3.forward * rangeMax,Color.green);
		MyGizmos.DrawCircle(transform.position,rangeMin,Color.cyan);
		MyGizmos.DrawCircle(transform.position,rangeMax,Color.blue);
	}
}
