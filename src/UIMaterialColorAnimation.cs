/*
 * Writes the serialized color into the renderer's own material instance every frame, using a
 * property ID resolved once in Awake.
 */
using UnityEngine;

public class UIMaterialColorAnimation : MonoBehaviour {	Material material;

	[SerializeField]
	Renderer targetRenderer = null;
	[SerializeField]
	Color color;
	[SerializeField]
	string colorPropertyName;

	int colorPropertyID;

	void Awake () {

		material = targetRenderer.material;
		colorPropertyID = Shader.PropertyToID (colorPropertyName);

	}
	

	void Update() {
		material.SetColor (colorPropertyID, color);
	}

	
}
