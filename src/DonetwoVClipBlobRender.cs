/*
 * Shows one frame of a video clip on a quad that faces the camera. Each LateUpdate counts
 * FrameTime down and advances FrameNum, wrapping at the end. When the frame changes, it swaps the
 * mesh's shared material texture for the bitmap resolved through LevelLoader. It then scales the
 * quad so its longer side equals Size. LevelLoader must be set before Start for the first frame to
 * show.
 */
using UnityEngine;
using donetwo;

public class DonetwoVClipBlobRender : MonoBehaviour
{
	public int VClipIndex = 0;
	public LevelLoader LevelLoader;

	public int FrameNum = 0;
	
	public float FrameTime;
	
	public float Size = 1.0f;
	
	int textureWidth;
	int textureHeight;
	
	private void UpdateTexture()
	{
		int bmIndex = LevelLoader.m_tableData.vClipInfos[VClipIndex].FrameIndices[FrameNum];
		
		var res = LevelLoader.ResolveTextureResourceObject( bmIndex );
		
		textureWidth = res.m_rgbaTexture.width;
		textureHeight = res.m_rgbaTexture.height;
		
		// find first thing with a material going...
		Material mat = null;
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		if( meshRenderer != null ) {
			mat = meshRenderer.sharedMaterial;
		}

		if( mat != null ) {
			mat.mainTexture = res.m_rgbaTexture;
		}
	}
	
	void Start()
	{
		// actually need LevelLoader first, or it won't work...
		if( LevelLoader != null ) {
			UpdateTexture();
		}
	}
	
	void LateUpdate()
	{
		if( LevelLoader == null ) {
			return;
		}
		
		float frameTime = LevelLoader.m_tableData.vClipInfos[VClipIndex].FrameTime;
		int numFrames = LevelLoader.m_tableData.vClipInfos[VClipIndex].NumFrames;
		
		FrameTime -= Time.deltaTime;
		
		bool texChange = false;
		
		// Catches up when several frames elapse at once: with frameTime 0.1 and FrameTime at -0.25
		// it advances three frames and leaves 0.05.
		while( FrameTime < 0.0f ) {
			texChange = true;

			FrameTime += frameTime;
			++FrameNum;
			
			if( FrameNum >= numFrames ) {
				FrameNum = 0;
			}
		}
		
		if( texChange ) {
			UpdateTexture();
		}
		
		transform.LookAt( Camera.main.transform.position, Vector3.up );
		
		Vector3 scale;
		
		// Keeps the texture's aspect ratio: a 64x32 texture at Size 2 gives scale (2, 1, 1).
		if( textureWidth > textureHeight ) {
			// x is wider
			float x = Size;
			float y = Size * ( (float)textureHeight / (float)textureWidth );
			
			scale = new Vector3( x, y, 1.0f );
		} else {
			// y is wider
			float x = Size * ( (float)textureWidth / (float)textureHeight );
			float y = Size;
			
			scale = new Vector3( x, y, 1.0f );
		}
		
		transform.localScale = scale;
	}
	
}
