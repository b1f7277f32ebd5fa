/*
 * Provides a plain record for one particle vertex, a generic last-in-first-out pool of reusable
 * objects, and a scene-wide component that keeps the data of a visit. Callers hand objects back
 * with Release and take them again with Get. StartVisit stores its data and sets the flag before
 * the game scene starts loading, so code in that scene can read both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class ParticleVertex
{
	
	public ParticleVertex(Vector3 startPosition,Vector2 uv, Vector3 direction, float speed, float startTime)
	{
		this.startPosition = startPosition;
		this.direction = direction;
		this.startTime = startTime;
		this.speed = speed;
		this.uv = uv;
	}
	
	
	/// <summary>
	/// Gets or sets the start position.
	/// </summary>
	/// <value>
	/// The start position.
	/// </value>
	public Vector3 startPosition
	{
		get ; set ;
	}
	
	/// <summary>
	/// Gets or sets the direction.
	/// </summary>
	/// <value>
	/// The direction.
	/// </value>
	public Vector3 direction
	{
		get; set;
		
	}
	
	/// <summary>
	/// Gets or sets the uv.
	/// </summary>
	/// <value>
	/// The uv.
	/// </value>
	public Vector2 uv
	{
		get ; set ;
	}
	
	/// <summary>
	/// Gets or sets the start time.
	/// </summary>
	/// <value>
	/// The start time.
	/// </value>
	public float startTime
	{
		get ; set
		;
	}
	
	/// <summary>
	/// Gets or sets the speed.
	/// </summary>
	/// <value>
	/// The speed.
	/// </value>
	public float speed
	{
		get; set ;
	}
}


public class PoolResource <T> 
{
	private List<T> list;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="PoolResource`1"/> class.
	/// </summary>
	public PoolResource ()
	{
		list = new List<T> ();
	}

    #region Public Methods
	/// <summary>
	/// Gets this instance.
	/// </summary>
	/// <returns>
	/// The get.
	/// </returns>
	public T Get()
	{

		if (list.Count < 1)
		{
			// An empty pool hands out default(T), which is null for reference types, so callers
			// must check for it and create a new object themselves.
			return default(T);
		}

		T obj = list [list.Count-1];
		list.RemoveAt (list.Count-1);
		return obj;
	}
	
	
	/// <summary>
	/// Releases the specified object.
	/// </summary>
	/// <param name='obj'>
	/// Object.
	/// </param>
	public T Release(T obj)
	{
		// There is no check for duplicates: releasing the same object twice stores it twice, and
		// two later Get calls would return the same instance.
		list.Add (obj);
		return obj;
	}
	
	/// <summary>
	/// Gets the length.
	/// </summary>
	/// <returns>
	/// The length.
	/// </returns>
	public int GetLength()
	{
		return list.Count;
	}


    #endregion
}

public class VisitManager : SingletonMonoBehaviour<VisitManager>
{
    #region Public fields
    public bool isVisiting = false;

    public VisitData visitData;

    #endregion

    #region Public Methods
    public void StartVisit(VisitData data)
    {
        visitData = data;

        isVisiting = true;
        LoadingCanvas.Instance.StartLoadingScene("GameScene", false, false);
    }


    #endregion
}
