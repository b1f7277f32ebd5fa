/*
 * Pooled effect that fades by writing an opacity curve into its material's "_Opacity" each frame.
 */
using UnityEngine;

public class EffectBaseOpacity : EffectBase
{
	[SerializeField]
	protected Material _materialTemplate;
	[SerializeField]
	protected Texture _textureTemplate;
	[SerializeField]
	protected MeshRenderer _meshRender;
	[SerializeField]
	protected AnimationCurve _curveOpacity;
	[SerializeField]
	protected float _animationSpeed = 3.5f;
	protected bool _materialsInited;
	protected float _currtime;

	protected virtual void InitMaterialParts()
	{
		// The flag survives pool reuse, so the template material is cloned once per instance; the
		// texture field is cleared afterwards.
		_materialsInited = true;
		Material newMaterial = new Material(_materialTemplate);
		newMaterial.mainTexture = _textureTemplate;
		_meshRender.material = newMaterial;
		_textureTemplate = null;
	}

	public virtual void InitEffect()
	{
		_currtime = 0;
		if (!_materialsInited)
		{
			InitMaterialParts();
		}
	}

	protected virtual void OpacityUpdate(float val)
	{
		float v = _curveOpacity.Evaluate(val);
		_meshRender.material.SetFloat("_Opacity", v);
	}

	void Update()
	{
		_currtime += Time.deltaTime;
		// _animationSpeed acts as a duration: at 1.75 seconds with a value of 3.5, the curve is
		// sampled at 0.5.
		OpacityUpdate(_currtime / _animationSpeed);
	}
}
