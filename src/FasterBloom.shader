Shader "Custom/Other/FasterBloom"
{
	Properties
	{
		_MainTex ("Source", 2D) = "white" {}
		_Mask ("Mask", 2D) = "white" {}
		_BloomTex ("Bloom", 2D) = "black" {}
		_Color ("Color", Color) = (1, 1, 1, 0)
		_Intensity ("Intensity", Range(0, 1)) = 0.1
	}

	CGINCLUDE
	#include "UnityCG.cginc"

	sampler2D _MainTex;
	sampler2D _Mask;
	sampler2D _BloomTex;
	fixed4 _Color;
	float _Intensity;

	// Pass 0: the source weighted by the mask, the colour and the intensity, into the half-size texture.
	fixed4 fragBloom (v2f_img i) : SV_Target
	{
		return tex2D(_MainTex, i.uv) * tex2D(_Mask, i.uv) * _Color * _Intensity;
	}

	// Pass 1: the source plus the bloom.
	fixed4 fragCombine (v2f_img i) : SV_Target
	{
		return tex2D(_MainTex, i.uv) + tex2D(_BloomTex, i.uv);
	}
	ENDCG

	SubShader
	{
		ZTest Always Cull Off ZWrite Off

		Pass
		{
			CGPROGRAM
			#pragma vertex vert_img
			#pragma fragment fragBloom
			ENDCG
		}

		Pass
		{
			CGPROGRAM
			#pragma vertex vert_img
			#pragma fragment fragCombine
			ENDCG
		}
	}
	Fallback Off
}
