// Replaces NGUI's widgets: UIWidget and the UISprite, UITexture and UIProgressBar built on it.
// A widget is a rectangle of width x height UI units centred on its transform; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int depth;
	public int width = 100;
	public int height = 100;
	public Color color = Color.white;

	// The rect's four corners in world space: bottom-left, top-left, top-right, bottom-right.
	public Vector3[] worldCorners
	{
		get
		{
			float x = width * 0.5f, y = height * 0.5f;
			Transform t = transform;
			return new Vector3[] {
				t.TransformPoint(new Vector3(-x, -y, 0f)), t.TransformPoint(new Vector3(-x, y, 0f)),
				t.TransformPoint(new Vector3(x, y, 0f)), t.TransformPoint(new Vector3(x, -y, 0f)) };
		}
	}
}

public class UISprite : UIWidget
{
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Shader shader;
}

public class UIProgressBar : MonoBehaviour
{
	[SerializeField] float mValue = 1f;

	// Kept within 0..1.
	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}

public class UIButton : MonoBehaviour
{
}

// An atlas is only looked up as a component of a loaded prefab.
public class UIAtlas : MonoBehaviour
{
}
