using UnityEngine;

/// <summary>
/// One snow height a cell, 0 to 0xff; world coordinates are centred on the ground.
/// </summary>
public class Ground : MonoBehaviour {
	public int width;
	public int height;
	private int[] heights;

	void Start() {
		heights = new int[width*height];
		for(int i=0; i<heights.Length; i++) {
			heights[i] = 0xff;
		}
	}

	public void SetHeight(int x, int y, int value) {
		x += width/2;
		y += height/2;
		if(x >= 0 && x < width && y >= 0 && y < height) {
			heights[x + y*width] = value;
		}
	}

	public void UpdateMeshHeight() {
		Vector3[] vertices = new Vector3[width*height];
		for(int x=0; x<width; x++) {
			for(int y=0; y<height; y++) {
				vertices[x + y*width] = new Vector3(x - width/2, heights[x + y*width]/255f, y - height/2);
			}
		}
		GetComponent<MeshFilter>().mesh.vertices = vertices;
	}
}
