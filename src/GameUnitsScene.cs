/*
 * Test scene driver. It loads local static data on Awake, then treats inspector booleans as
 * one-shot triggers. These set a level, play an animation, or send ControlledUnit to the next of
 * points, wrapping back to the first.
 */
using UnityEngine;

public class GameUnitsScene : MonoBehaviour
{
	public GameObject[] points;
	
	public Unit ControlledUnit;
	private int pointIndex = 0;
	
	public bool testRun = false;
	public bool testLevel = false;
	public bool testAnim = false;
	public int Level;
	public EUnitAnimationType Anim;
	public bool useRun = false;
	
	void Awake()
	{
		StaticData.Instance.useLocalStatic = true;
		StaticData.Instance.CreateDataNode();
		StaticData.Instance.ParseDataFromNode();
	}
	
	void Update()
	{
		if(testLevel)
		{
			testLevel = false;
			// UseAnotherLevel makes UnitLevel return Level, so Level+1 is always higher and
			// UpdateLevel rebuilds the animator.
			ControlledUnit.UnitData.UseAnotherLevel(Level);
			ControlledUnit.UpdateLevel(Level+1);
		}
		if(testAnim)
		{
			testAnim = false;
			ControlledUnit.MeshAnimatorComponent.SetAnimation(Anim,true);
		}
		if(testRun)
		{
			testRun = false;
			ControlledUnit.MoveToPoint(points[pointIndex].transform.position,0);
			pointIndex++;
			if(pointIndex> points.Length-1)
				pointIndex = 0;
		}
		if(useRun && ControlledUnit.MeshAnimatorComponent.AnimationTypeCurrent == EUnitAnimationType.Idle)
			testRun = true;
	}
}
