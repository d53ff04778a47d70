/*
 * Post-process for the camera. Each rendered frame is drawn through a material built on first use
 * from the BrushEffect shader. With no shader, the frame is copied unchanged. The component turns
 * itself off where image effects are unsupported, and the material is destroyed on disable.
 */
using UnityEngine;
	
[ExecuteInEditMode]
public class PP_BrushImage : MonoBehaviour {

	public Shader BrushEffect;
	Material material
	{
		get
		{
			if(material1 == null){
				// Hidden and unsaved, so the runtime material never appears in the scene or gets
				// written to disk.
				material1 = new Material(BrushEffect);
				material1.hideFlags = HideFlags.HideAndDontSave;
			}

			return material1;
		}
	}
	Material material1;


	// Use this for initialization
	void Start () {

		if(!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			return;
		}

		GetComponent<Camera> ().depthTextureMode = DepthTextureMode.Depth;
	}
		
	void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture){
	 
		if (BrushEffect != null){ 
			Graphics.Blit(sourceTexture, destTexture, material);
		}

		else{
			Graphics.Blit(sourceTexture, destTexture);
		}
	}


	void OnDisable () {

		if (material1) {
			DestroyImmediate(material1);
		}		
	}
}
