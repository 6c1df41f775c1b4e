/*
 * Builds four 2D box colliders tagged "Border" that frame the main camera's view. Start measures
 * the view's half-width and half-height in world units. InitializeDictionary then creates four
 * empty GameObjects keyed Top, Bottom, Right and Left, and SetupColliders sizes, parents and
 * places them. SetupColliders looks up those four keys by name, so it must run after
 * InitializeDictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class Boundary : MonoBehaviour {
	
	//Vars
	Vector2 screenSize;
	public float zPos;
	Vector3 cameraPosition;
	public float colliderThickness = 3f;
	Dictionary <string, Transform> boxColliders = new Dictionary<string, Transform>();

	void Start () {

		cameraPosition = Camera.main.transform.position;
		// Half the world-space distance between the bottom-left and bottom-right screen corners.
		// For example, an orthographic camera of size 5 at 16:9 gives about 8.89.
		screenSize.x = Vector2.Distance(
			Camera.main.ScreenToWorldPoint(
				new Vector2(0f, 0f)),
			Camera.main.ScreenToWorldPoint(
				new Vector2(Screen.width, 0f))) * .5f;
		screenSize.y = Vector2.Distance(
			Camera.main.ScreenToWorldPoint(
				new Vector2(0, 0)), 
			Camera.main.ScreenToWorldPoint(
				new Vector2(0, Screen.height))) * .5f;
		
		//Setting our colliders
		InitializeDictionary ();
		SetupColliders ();
	}

	// Setting up coliders for our screen
	void SetupColliders() {
		foreach (KeyValuePair <string, Transform> pair in boxColliders) {
			pair.Value.gameObject.AddComponent <BoxCollider2D> ();
			pair.Value.name = pair.Key + "Box2DCollider";
			pair.Value.parent = transform;
			if (pair.Key == "Left" || pair.Key == "Right") {
				// Each side wall is the full view height plus 5 units, so it reaches 2.5 units
				// past each corner.
				pair.Value.localScale = new Vector3 (colliderThickness, screenSize.y * 2f + 5f, colliderThickness);
			} else {
				pair.Value.localScale = new Vector3 (screenSize.x * 2f + 5f, colliderThickness, colliderThickness);
			}
			pair.Value.gameObject.tag = "Border";
		}
		
		// The half-thickness offset puts each wall's inner face on the screen edge. For example,
		// camera x 0, half-width 8.89 and thickness 3 give x 10.39.
		boxColliders["Right"].position = new Vector3 (cameraPosition.x + screenSize.x + boxColliders["Right"].localScale.x * .5f,
			cameraPosition.y, zPos);
		boxColliders["Left"].position = new Vector3 (cameraPosition.x - screenSize.x - boxColliders["Left"].localScale.x * .5f,
			cameraPosition.y, zPos);
		boxColliders["Top"].position = new Vector3 (cameraPosition.x, 
			cameraPosition.y + screenSize.y + boxColliders["Top"].localScale.y * .5f, zPos);
		boxColliders["Bottom"].position = new Vector3 (cameraPosition.x, 
			cameraPosition.y - screenSize.y - boxColliders["Bottom"].localScale.y * .5f, zPos);
	}
	
	// Filling our dictionary
	void InitializeDictionary() {
		Transform colliderTop = new GameObject().transform;
		Transform colliderBottom = new GameObject().transform;
		Transform colliderRight = new GameObject().transform;
		Transform colliderLeft = new GameObject().transform;
		boxColliders.Add ("Top", colliderTop);
		boxColliders.Add ("Bottom", colliderBottom);
		boxColliders.Add ("Right", colliderRight);
		boxColliders.Add ("Left", colliderLeft);
	}
}
