/*
 * Pooled effect driven by a mesh animator: the animator's end of cycle returns the effect to the
 * pool, and each InitData restarts the animation from frame zero.
 */
using UnityEngine;

public class AnimationEffectBase : EffectBase
{
    public BaseMeshAnimator MeshAnim;

    void Awake()
	{
        MeshAnim.IndexAnim.OnEndCycle += () => 
        {
            Free();
        };
	}	


	public override void Reset ()
	{
        MeshAnim.Reset();
	}

    public override void InitData(Vector3 pos)
    {
        base.InitData(pos);
        Reset();
    }

    public override void InitData(IWarObject warObject)
    {
		base.InitData (warObject);
        Reset();
    }
}
