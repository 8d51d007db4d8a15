using UnityEngine;

public class SimpleInfiniteParallax : MonoBehaviour {
	public Transform parent;
	public float depth;
	public GameObject layerSprite;

	Vector2 size; // bounds size of our sprite layer

	Vector2 center; // center of our camera

	GameObject obj1;
	GameObject obj2;

	Vector2 obj1p;
	Vector2 obj2p;

	// Use this for initialization
	void Awake() {
		size = layerSprite.GetComponent<Renderer>().bounds.size;
		center = new Vector2(parent.transform.position.x, parent.transform.position.y);

		obj1 = layerSprite;
		// The copy is parented to this object, not to the sprite's parent, and is placed in
		// LateUpdate.
		obj2 = Instantiate(layerSprite);
		obj2.transform.SetParent(transform);

		obj1p = layerSprite.transform.position;
		obj2p = layerSprite.transform.position;
	}

	// Called once per frame, after all Update calls
	void LateUpdate () {
		// The layer follows the parent at fraction depth, snapped by whole widths to stay centred.
		// With depth 0.5, width 10 and x 28: 14 + round(1.4)*10 = 24.
		center.x = parallax(parent.transform.position.x, depth, size.x);

		obj1p.x = center.x + size.x / 2;
		// A Vector2 assigned to position sets z to 0.
		obj1.transform.position = obj1p;

		obj2p.x = center.x - size.x / 2;
		obj2.transform.position = obj2p;
	}

	float parallax(float px, float d, float w) {
		return d * px +  Mathf.Round(px * (1 - d) / w) * w;
	}
}
