/*
 * Builds and draws a sky of stars as one mesh of camera-facing quads, or, when importing, hands a
 * CSV catalogue to PACSVField, which creates child PAStarFields that each build their own mesh
 * from the data passed to SetData. At startup the field is built once, unless createOnBuild is
 * set. A repeating timer then tracks how each rendering camera has rotated. Just before each
 * camera draws, that camera's blur vector and the display settings are written into the shared
 * material. A parent holding child fields only copies its display settings down to them on each
 * tick.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// High-performance starfield.
/// Can be used in a auto-generated or CSV import mode.
/// 
/// Using default input values and settings, this component will produce a
/// randomly generated starfield. Star colors are sampled from the color gradient,
/// or white if no gradient is set.
/// 
/// In Import mode the supplied CSV star catalog is loaded through PACSVField,
/// which creates child star fields holding the catalog data.
/// </summary>
public class PAStarField : MonoBehaviour {

	public enum GenerationMode {
		Randomized,
		Import
	}
	public enum TextureMode {
		Procedural,
		Texture
	}
	
	/// <summary>
	/// How to generate the starfield mesh. For procedural generation,
	/// Randomized option will always be used. For CSV generation,
	/// Import mode must be selected.
	/// </summary>
	public GenerationMode mode;
	
	/// <summary>
	/// Procedural generation will generate the star points procedurally
	/// in the fragment shader, while texture mode will use the texture
	/// supplied in the Texture field as the star sprite.
	/// </summary>
	public TextureMode textureMode;
	
	/// <summary>
	/// If texture mode is using a texture, this is the texture to use.
	/// </summary>
	public Texture texture;
	
	/// <summary>
	/// Used for Randomized mode. This gradient is used to control star
	/// color by blending between gradient colors sampled at random.
	/// </summary>
	public Gradient colorGradient;
	
	/// <summary>
	/// If true, does not do a star field refresh on the first frame.
	/// 
	/// This is needed for some circumstances where multiple PAStarFields
	/// are used, so the user can delay the field from being rendered.
	/// </summary>
	public bool createOnBuild;
	
	/// <summary>
	/// A CSV star catalog to import and render.
	/// </summary>
	public TextAsset csvAsset;
	
	/// <summary>
	/// If star fields are imported with too many points, they will be broken up
	/// into more fields (more than one). For ease of use, all commands sent to
	/// this PAStarField will be forwarded to the child field objects.
	/// </summary>
	private PAStarField[] childFields;
	
	// Hidden variables for generating meshes. You shouldn't touch these.
	[HideInInspector][SerializeField] Shader shader;
	[HideInInspector][SerializeField] Material material;
	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;
	private List<CameraGroup> cameraGroups;
	private Vector3[] positionData;
	private Color[] colorData;
	
	// Randomized mode properties
	public int seed = 1234;
	public Vector2 uRange = new Vector2(0f, 1f);
	public Vector2 vRange = new Vector2(0f, 1f);
	/// <summary>
	/// 16250 stars times four vertices is 65000, which stays under the 65535-vertex limit of a mesh
	/// with 16-bit indices; PACSVField splits catalogues at the same count.
	/// </summary>
	const int MAX_STAR_COUNT = 16250;
	public int starCount = MAX_STAR_COUNT;
	public float starSize = 0.01f;
	public Vector2 starSizeRange = new Vector2(0.75f, 1f);
	public float blurriness = 300f;
	public Color colorMultiplier = Color.white;
	public float starContrast = 3f;
	public float twinkliness = 1f;
	
	// Quad specific stuff
	private const float INFINITY = 100000f;
	/// <summary>
	/// Corner order matters: CreateSphereMesh pairs these UVs with vertex indices 0 to 3 of each
	/// quad.
	/// </summary>
	private Vector2[] quadUVs = {new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f)};
	
	private void Reset() {
		shader = Shader.Find("PA/StarField");
	}

	void Start () {
		// With createOnBuild set, Start skips building, but the camera list and the blur timer are
		// still set up.
		if (!createOnBuild) {
			InitializeStarField();
		}
		// OnWillRenderObject uses this list without a null check, so it must exist before the
		// first render.
		cameraGroups = new List<CameraGroup>();
		// Blur is measured from rotation over 0.1 second ticks, not per frame.
		InvokeRepeating("BlurUpdate", 0.1f, 0.1f);
	}
	
	/// <summary>
	/// Sets data for construction the star field CSV object. Used by PACSVField
	/// when creating star field objects. It does not need to be called by the user.
	/// </summary>
	public void SetData(Vector3[] pos, Color[] cols) {
		// PACSVField calls this right after AddComponent, before the child's Start runs, so
		// CreateSphereMesh reads these arrays instead of random positions and colours.
		positionData = pos;
		colorData = cols;
	}
	
	/// <summary>
	/// Initializes the field.
	/// </summary>
	private void InitializeStarField() {
		// Children created by PACSVField keep the default Randomized mode, so they also take this
		// branch and build a mesh from their SetData arrays.
		if (mode == GenerationMode.Randomized) {
			meshFilter = gameObject.GetComponent<MeshFilter>();
			if (!meshFilter) {
				meshFilter = gameObject.AddComponent<MeshFilter>();
			}
			meshFilter.hideFlags = HideFlags.HideInInspector;
			
			meshRenderer = gameObject.GetComponent<MeshRenderer>();
			if (!meshRenderer) {
				meshRenderer = gameObject.AddComponent<MeshRenderer>();
			}
			meshRenderer.hideFlags = HideFlags.HideInInspector;
			if (!shader) {
				shader = Shader.Find("PA/StarField");
			}
			
			// Each build makes a new material from the shader, so every field has its own material
			// for the per-camera settings below.
			meshRenderer.sharedMaterial = new Material(shader);
			meshRenderer.sharedMaterial.hideFlags = HideFlags.HideInInspector;
			
			CreateSphereMesh();
		} else {
			// In Import mode this object draws nothing itself. If the CSV lacks a required column,
			// the call returns null, and BlurUpdate then treats this object as a field without
			// children.
			childFields = PACSVField.CreateStarFieldsFromData(csvAsset.text, starContrast, this.transform);
		}
	}
	
	//Responds to a rendering event, which happens for each camera that can see the renderer.
	private void OnWillRenderObject () {
		// This runs once per camera about to draw the mesh. Destroyed cameras are dropped, and the
		// current camera gets a group on its first render.
		cameraGroups.RemoveAll(delegate(CameraGroup obj) {
			return obj.camera == null;
		});
		CameraGroup currentGroup = cameraGroups.Find(delegate(CameraGroup obj) {
			return obj.camera == Camera.current;
		});
		if (currentGroup == null) {
			currentGroup = new CameraGroup(Camera.current);
			cameraGroups.Add(currentGroup);
		}
		Renderer r = GetComponent<Renderer>();
		if (textureMode == TextureMode.Texture) {
			r.sharedMaterial.EnableKeyword("TEXTURE_ON");
		} else {
			r.sharedMaterial.DisableKeyword("TEXTURE_ON");
		}
		// The shared material is rewritten just before each camera draws, so each camera gets its
		// own blur vector from its group.
		r.sharedMaterial.SetVector("_Blur", currentGroup.lastResult);
		r.sharedMaterial.SetFloat("_ParticleSize", starSize);
		r.sharedMaterial.SetFloat("_Twinkle", twinkliness);
		r.sharedMaterial.SetTexture("_MainTex", texture);
		r.sharedMaterial.SetColor("_Color", colorMultiplier);
	}
	
	/// <summary>
	/// Called repeatedly to do blur updates.
	/// </summary>
	private void BlurUpdate () {
		// A parent copies only these four settings to its children; each child tracks its own
		// cameras.
		if (childFields != null) {
			for (int i = 0; i < childFields.Length; i++) {
				childFields[i].texture = texture;
				childFields[i].starSize = starSize;
				childFields[i].colorMultiplier = colorMultiplier;
				childFields[i].blurriness = blurriness;
			}
		} else if (cameraGroups != null) {
			cameraGroups.RemoveAll(delegate(CameraGroup obj) {
				// Disabled cameras are also dropped; if they render again, they come back with a
				// fresh group.
				return obj.camera == null || !obj.camera.enabled;
			});
			for (int i = 0; i < cameraGroups.Count; i++) {
				UpdateCameraGroup(cameraGroups[i], blurriness);
			}
		}
	}

	/// <summary>
	/// Updates the camera group.
	/// </summary>
	private static void UpdateCameraGroup(CameraGroup group, float blur) {
		// diff is the rotation since the last tick. It is blended halfway with the previous tick's
		// difference, which smooths the result.
		Quaternion diff = group.camera.transform.rotation * Quaternion.Inverse(group.lastRotation);
		Quaternion diff2 = Quaternion.Lerp (diff, group.lastDifference, 0.5f);
		Vector4 result = QuatToAxisAngle(diff2);
		// The angle in w is scaled by half the blur and floored at 1. With blur 300, a 0.01 rad
		// turn gives 1.5, and a 0.002 rad turn gives 0.3, which becomes 1.
		result.w *= blur * 0.5f;
		result.w = Mathf.Max(result.w, 1f);
		group.lastResult = result;
		
		// The unsmoothed diff is stored, so the next tick blends the raw rotations of two ticks.
		group.lastDifference = diff;
		group.lastRotation = group.camera.transform.rotation;
	}
	
	/// <summary>
	/// Creates a star mesh by drawing each star as a quad, where each vertex in the quad has a unique UV
	/// </summary>
	private void CreateSphereMesh() {
		Mesh mesh = new Mesh();
		meshFilter.sharedMesh = mesh;
		List<Vector3> verts = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<Vector2> uv2 = new List<Vector2>();
		List<Color> colors = new List<Color>();
		List<int> indices = new List<int>();
		// The global Random state is saved and restored, so the same seed gives the same sky
		// without changing the random sequence used elsewhere.
		int oldSeed = Random.seed;
		Random.seed = seed;
		// This writes back into starCount. Imported data also limits it to the number of positions
		// given.
		starCount = Mathf.Clamp(starCount, 1, MAX_STAR_COUNT);
		if (positionData != null) {
			starCount = Mathf.Min(starCount, positionData.Length);
		}
		for (int i = 0; i < starCount; i++) {
			Vector3 pos = Vector3.zero;
			Color col = Color.white;
			// uv2.x is a per-star size factor from starSizeRange, and uv2.y is a per-star random
			// value in [0, 1].
			Vector2 starSizes = new Vector2(Random.Range(starSizeRange.x, starSizeRange.y), Random.RandomRange(0f, 1f));
			if (positionData == null) {
				pos = GetRandomVector3(uRange.x, uRange.y, vRange.x, vRange.y);
				col = GetRandomColor();
			} else {
				pos = positionData[i];
				col = colorData[i];
			}
			// All four corners share the star's position; the UVs tell them apart. For the second
			// star, offset is 4 and its indices are 4, 5, 6, 7, 4, 6.
			int offset = verts.Count; // four verts per quad / star
			for (int j = 0; j < 4; j++) { // draw the four corner verts of the quad
				verts.Add(pos);
				colors.Add(col);
				uvs.Add(quadUVs[j]);
				uv2.Add(starSizes);
				indices.Add(offset + j);
			}
			// Add the triangles
			indices.Add(offset);
			indices.Add(offset + 2);
		}
		mesh.vertices = verts.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.uv2 = uv2.ToArray();
		mesh.colors = colors.ToArray();
		mesh.triangles = indices.ToArray();
		// Finally, set the object bounds enormously high so the stars are always drawn
		mesh.bounds = new Bounds(Vector3.zero, INFINITY * Vector3.one);
		Random.seed = oldSeed;
	}
	
	/// <summary>
	/// Gets a random position
	/// </summary>
	private Vector3 GetRandomVector3(float minU = 0f, float maxU = 1f, float minV = 0f, float maxV = 1f) {
		// Taking phi as acos(2u - 1) spreads the points evenly over the unit sphere. uRange limits
		// the band along z (u from 0 to 0.5 gives z from -1 to 0), and vRange limits the angle
		// around z.
		float u = Random.Range(minU, maxU);
		float v = Random.Range(minV, maxV);
	    float theta = 2 * Mathf.PI * v;
	    float phi = Mathf.Acos(2 * u - 1);
	    float x = Mathf.Sin(phi) * Mathf.Cos(theta);
	    float y = Mathf.Sin(phi) * Mathf.Sin(theta);
	    float z = Mathf.Cos(phi);
		return new Vector3(x, y, z);
	}
	
	/// <summary>
	/// Gets a random color from the star color gradient
	/// </summary>
	private Color GetRandomColor() {
		// If no gradient is set, stars are white, and no random number is drawn for their colour.
		if (colorGradient != null) {
			return colorGradient.Evaluate(Random.Range(0f, 1f));
		} else {
			return Color.white;
		}
	}
	
	/// <summary>
	/// Normalizes the quaternion.
	/// </summary>
	private static Quaternion NormalizeQuat(Quaternion rot) {
		// Divides each component by the four-component length, so the result has length 1.
		float mag = Mathf.Sqrt(rot.w * rot.w + rot.x * rot.x + rot.y * rot.y + rot.z * rot.z);
		rot.w = rot.w / mag;
		rot.x = rot.x / mag;
		rot.y = rot.y / mag;
		rot.z = rot.z / mag;
		return rot;
	}
	
	/// <summary>
	/// Converts the quaterntion axis to angle.
	/// </summary>
	private static Vector4 QuatToAxisAngle(Quaternion rot) {
		Vector4 result = new Vector4();
		// Normalizing first keeps w within the range Acos accepts.
		if (rot.w > 1.0d) {
			rot = NormalizeQuat(rot);
		}
		result.w = 2f * Mathf.Acos(rot.w);
		float scale = Mathf.Sqrt(1f - rot.w * rot.w);
		// scale is near zero when the rotation is near identity, and the axis is then undefined,
		// so the y axis is used.
		if(scale < 0.000000001d)
		{
		        result.y = 1f;
		        result.x = result.z = 0f;
		}
		else
		{
		result.x = rot.x / scale;
		result.y = rot.y / scale;
		result.z = rot.z / scale;
		}
		return result;
	}

	/// <summary>
	/// A group of relevant data and state for the PAStarField to modulate blur and stabilize rotation
	/// </summary>
	private class CameraGroup {
		/// <summary>
		/// Holds per-camera state between ticks: the last rotation, the last raw difference and the
		/// last blur vector sent to the shader.
		/// </summary>
		public Camera camera;
		public Quaternion lastRotation;
		public Quaternion lastDifference;
		public Vector4 lastResult;

		// Initializes the camera group.
		public CameraGroup(Camera cam) {
			camera = cam;
			lastRotation = cam.transform.rotation;
			// A rotation times its inverse is identity, so the first blend starts from no motion.
			lastDifference = cam.transform.rotation * Quaternion.Inverse(cam.transform.rotation);
			// Two updates on a still camera fill lastResult with the floor angle of 1, before the
			// first render reads it.
			UpdateCameraGroup(this, 1f);
			UpdateCameraGroup(this, 1f);
		}
	}
}
