/*
 * Applies a two-pass bloom. Pass 0 renders the source into a half-resolution temporary texture,
 * and pass 1 combines it with the source into the destination. Colour, intensity and mask are set
 * on the material each frame; without a shader the frame is copied unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FasterBloom : PostEffectBase {

	public Texture2D mask;
	
	public Color mainColor = new Color (1.0f, 1.0f, 1.0f, 0.0f);

	[Range(0.0f, 1.0f)]
	public float intensity = 0.1f;


	void OnEnable ()
	{
		shader = Shader.Find ("Custom/Other/FasterBloom");
	}
	
	void OnRenderImage(RenderTexture sourceTex, RenderTexture destTex){
		
		if(shader != null){

			int width = sourceTex.width / 2;
			int height = sourceTex.height / 2;

			RenderTexture bloomTex = RenderTexture.GetTemporary (width, height, 0);
			
			material.SetColor ("_Color", mainColor);
			
			material.SetFloat ("_Intensity", this.intensity);
			
			material.SetTexture ("_Mask", this.mask);


			
			// Render the scene
			
			Graphics.Blit(sourceTex, bloomTex, material, 0);
			
			// Bound only after pass 0 has filled it, so pass 1 samples this frame's bloom.
			material.SetTexture ("_BloomTex", bloomTex);
			
			// Render the white glow
			
			Graphics.Blit(sourceTex, destTex, material, 1);

			RenderTexture.ReleaseTemporary (bloomTex);

		}else{
			
			Graphics.Blit(sourceTex, destTex);
			
		}
		
	}
}
