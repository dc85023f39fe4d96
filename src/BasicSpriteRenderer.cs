/*
 * Builds a mesh from a Sprite's vertices, triangles and UVs, gives it one vertex color and can
 * mirror it, and shows it through the attached MeshFilter and MeshRenderer, also in edit mode.
 * Reset runs on enable: it creates or clears the mesh and marks it ready. After that, the Color
 * and Sprite setters rebuild the colors or the geometry; before Reset has run they do nothing.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent( typeof( MeshFilter ), typeof( MeshRenderer ) )]
public class BasicSpriteRenderer : MonoBehaviour
{
	public Sprite sprite;
	public Color32 color = UnityEngine.Color.white;
	public bool flipHorizontal;
	public bool flipVertical;
	
	private MeshFilter meshFilter;
	private Mesh mesh;
	private MeshRenderer meshRenderer;
	private bool isready;

	public void Reset()
	{
		if ( meshFilter != null )
			meshFilter.sharedMesh = null;

		meshFilter = GetComponent<MeshFilter>();
		meshRenderer = GetComponent<MeshRenderer>();
		if ( mesh == null )
			mesh = new Mesh { name = name };
		else
			mesh.Clear();
		
		isready = true;
		if ( sprite != null )
		{
			UpdateSprite();
		}
		else
		{
			mesh.Clear();
		}
		meshFilter.sharedMesh = mesh;
	}

	void OnEnable()
	{
		Reset();
	}

	#region Properties

	private void UpdateColor()
	{
		if ( !isready )
			return;
		
		// Takes the count from the current mesh so colors stay matched to its vertices; with no
		// sprite it is zero.
		int vn = mesh.colors32.Length;
		Color32[] colors = new Color32[vn];
		for ( int i = 0; i < vn; i++ )
			colors[i] = color;
		
		mesh.colors32 = colors;
	}

	private void UpdateSprite()
	{
		if ( !isready )
			return;

		mesh.name = sprite.name;
		int vn = sprite.vertices.Length;
		int tn = sprite.triangles.Length;
		Vector3[] vertices = new Vector3[vn];
		Color32[] colors = new Color32[vn];
		int[] triangles = new int[tn];
		for ( int i = 0; i < vn; i++ )
		{
			vertices[i] = sprite.vertices[i];
			if ( flipHorizontal )
				vertices[i].x *= -1;
			
			if ( flipVertical )
				vertices[i].y *= -1;
			
			colors[i] = color;
		}
		for ( int i = 0; i < tn; i++ )
			triangles[i] = sprite.triangles[i];
		
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = sprite.uv;
		mesh.triangles = triangles;
		mesh.colors32 = colors;
		
		// Sets the texture on the shared material, so every renderer using that material changes
		// too.
		meshRenderer.sharedMaterial.mainTexture = sprite.texture;
	}

	public Color32 Color { get { return color; } set { color = value; UpdateColor(); } }
	
	public Sprite Sprite { get { return sprite; } set { sprite = value; UpdateSprite(); } }

	#endregion
}
