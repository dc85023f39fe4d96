using UnityEngine;

// This is just an example of dynamically creating a plane mesh.
// Your mesh can have any geometry you want it to have.
[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class BasicTextureRenderer : MonoBehaviour
{
	private MeshRenderer meshRenderer;
	private MeshFilter meshFilter;
	private Mesh mesh;
	private Material material;
	public Texture2D texture;
	public Shader shader;
	public float width = 1f;
	public float height = 1f;

	/// <summary>
	/// Reset is also Unity's editor Reset message, and OnEnable calls it too, so it must tolerate
	/// running many times; each run drops the old mesh and material before building new ones.
	/// </summary>
	public void Reset()
	{
		// Clear previously created mesh
		if (meshFilter != null)
		{
			meshFilter.sharedMesh = null;
		}

		// Grab the mesh renderer that's on the same object as this script.
		meshRenderer = GetComponent<MeshRenderer>();

		// Delete previously created mesh and the material created with it
		if (mesh != null)
		{
			// Destroy is deferred and is used in play mode; edit mode needs DestroyImmediate.
			if (Application.isPlaying)
			{
				Destroy(mesh);
				Destroy(material);
			}
			else
			{
				DestroyImmediate(mesh);
				DestroyImmediate(material);
			}
		}

		// Grab the mesh filter that's on the same object as this script.
		meshFilter = GetComponent<MeshFilter>();

		// If we have an image loaded, create mesh and assign material
		if (texture != null && shader != null)
		{
			// Create a new simple plane mesh of the given width and height.
			mesh = newMesh(width, height);

			// Create a new material that we'll use on the mesh.
			material = new Material(shader);
			meshRenderer.material = material;
			// Reading meshRenderer.material makes a per-renderer instance, so the texture goes
			// only on this object's material.
			meshRenderer.material.mainTexture = texture;
		}

		// And finally assign the mesh to the mesh filter.
		meshFilter.sharedMesh = mesh;
	}

	/// <summary>
	/// The quad is centred on the origin in the XY plane; width 2 and height 1 put its corners at
	/// (±1, ±0.5, 0).
	/// </summary>
	private static Mesh newMesh( float w, float h )
	{
		Mesh m = new Mesh();

		// 4 vertices. One in each corner of our plane.
		Vector3[] p = new[]
		{
			new Vector3(w *  0.5f,  h *  0.5f, 0f ),
			new Vector3(w *  0.5f,  h * -0.5f, 0f ),
			new Vector3(w * -0.5f,  h *  0.5f, 0f ),
			new Vector3(w * -0.5f,  h * -0.5f, 0f )
		};

		// A simple plane consists of two triangles,
		// and you have to specify them in clockwise order.
		int[] t = new[] { 0, 1, 2, 2, 1, 3 };

		// Each vertex gets a specific uv coordinate assigned to it.
		// Uv coordinates are specified in a range from 0.0 to 1.0,
		// where (0.0, 0.0) is the bottom left corner and (1.0, 1.0) is the upper right corner.
		Vector2[] uv = new[]
		{
			new Vector2(1,1),
			new Vector2(1,0),
			new Vector2(0,1),
			new Vector2(0,0)
		};

		m.vertices = p;
		m.uv = uv;
		// Triangles are assigned after vertices because Unity checks their indices against the
		// current vertex count.
		m.triangles = t;
		m.RecalculateNormals();
		return m;
	}

	private void OnEnable()
	{
		Reset();
	}
}
