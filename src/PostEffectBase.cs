using UnityEngine;

public class PostEffectBase : MonoBehaviour {

	public Shader shader;

	private Material mMaterial;

	protected Material material{

		get{
			// Created lazily from shader; a null shader at first access fails here.
			if(mMaterial == null){
				mMaterial = new Material (shader);
				mMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return mMaterial;
		}
	}
	
	// Use this for initialization
	protected virtual void Start () {
		//first check if System supports image effect
		if (!SystemInfo.supportsImageEffects) {
			enabled = false;
			return;
		}
		
		//check if our effect shader is supported
		if (!shader || !shader.isSupported)
			enabled = false;
	}

	protected virtual void OnDisable(){

		if (mMaterial) {
			// The material is hidden and not saved, so it must be destroyed by hand.
			DestroyImmediate(mMaterial);
		}
	}
}
