/*
 * Switches a material between a glow shader, which is tinted and masked, and a normal shader.
 */
using System;
using UnityEngine;

[Serializable]
public class CEffectGlow 
{
	[SerializeField]
	private Shader GlowShader;
	[SerializeField]
	private Shader NormalShader;
	[SerializeField]
	private Texture MaskTexture;

	public bool IsGlowActive;
	private Color _glowColor;
	private Material _mat;

	public void ApplyGlowEffect (string maskPath, Material mat, Color color)
	{
		// Drops everything up to and including the first "@", so "a@b" becomes "b"; with no "@",
		// IndexOf gives -1 and the path stays whole.
		maskPath = maskPath.Remove(0, maskPath.IndexOf("@") + 1);

		_mat = mat;
		IsGlowActive = true;
		_glowColor = color;
		Texture mask = ScriptableSingleton<UnitsSettings>.Instance.GetMask(maskPath);

		if (_mat.shader != GlowShader)
		{
			_mat.shader = GlowShader;
		}
		_mat.SetColor ("_Color", _glowColor);
		_mat.SetTexture ("_MaskTex", mask);
	}

	public void RemoveGlowEffect (Material mat)
	{
		IsGlowActive = false;
		if (mat.shader != NormalShader)
		{
			if (NormalShader == null)
			{
				// An unassigned normal shader falls back to "Unlit/Transparent", which is then
				// kept for later calls.
				NormalShader = Shader.Find ("Unlit/Transparent");
			}
			mat.shader = NormalShader;
		}
	}
}
