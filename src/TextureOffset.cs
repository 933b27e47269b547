using UnityEngine;

/// <summary>
/// Scrolls the main texture of the renderer's last material over time.
/// </summary>
public class TextureOffset : MonoBehaviour
{
	public float OfsetXSpeed = 0.5f;
	public float OfsetYSpeed = 0.5f;
	public Renderer ObjectRenderer;
	private int MatCount;

	// Use this for initialization
	void Start()
	{
		ObjectRenderer = GetComponent<Renderer>();
		// Counted once at Start; materials added later are not scrolled.
		MatCount = ObjectRenderer.materials.Length;
	}

	// Update is called once per frame
	void Update()
	{
		if (MatCount > 0)
		{
			// Offset grows with Time.time without bound; at 0.5 per second it reaches 5 after 10
			// seconds.
			ObjectRenderer.materials[MatCount-1].mainTextureOffset = new Vector2(Time.time * OfsetXSpeed, Time.time * OfsetYSpeed);
		}
	}
}
