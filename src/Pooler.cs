/*
 * Keeps inactive copies of a prefab to hand out and take back. Each pooler joins a static list in
 * Awake and gets a frame offset from the running poolCounter. Initialize waits that many frames,
 * then instantiates totalAmount copies, amountPerFrame per frame. The static isReleaseAll is
 * worked out again whenever a pooler finishes or is destroyed, and is true only when every listed
 * pooler is initialized. GetGameObject makes a new copy when the pool gives back null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Pooler is intented to generate assets that can be reused so that they do not have to be instantiated and
/// destoyed
/// </summary>

    public class Pooler : MonoBehaviour
    {
        #region Accessors

        public bool IsInitialized
        {
            get { return isInitialized; }
            private set
            {
                isInitialized = value;
                // Only a change to true checks all listed poolers. Setting it to false leaves
                // isReleaseAll as it was.
                if (value == true)
                {
                    isReleaseAll = true;
                    for (int i = 0; i < poolers.Count; i++)
                    {
                        if (poolers[i].IsInitialized == false)
                        {
                            isReleaseAll = false;
                            break;
                        }
                    }
                }
            }
        }
        public static bool isReleaseAll { get; private set; }

        #endregion

        #region Fields

        /// <summary>
        /// The prefab to store
        /// </summary>
        public GameObject prefab;
        /// <summary>
        /// The total amount of prefab to store from the begining
        /// </summary>
        public int totalAmount;
        /// <summary>
        /// The amount of prefab to make per frame
        /// </summary>
        public int amountPerFrame;

        private PoolResource<GameObject> pool;

        /// <summary>
        /// Running total of frames claimed by earlier poolers, which spreads their start-up over
        /// different frames.
        /// </summary>
        private static int poolCounter;
        private int poolID;
        private bool isInitialized;
        private bool isInitializing;
        private static List<Pooler> poolers;

        private GameObject lastGO;

        public static int GetPollersCount()
        {
            if (poolers == null)
                return 0;

            return poolers.Count;
        }

        #endregion

        #region Methods

        void Awake()
        {
            if (poolers == null)
                poolers = new List<Pooler>();

            poolers.Add(this);            
            
            isReleaseAll = false;
            poolID = poolCounter;
            // Example: totalAmount 20 with amountPerFrame 5 adds 4, so the next pooler waits 4
            // more frames before it starts.
            poolCounter += totalAmount / amountPerFrame;

            pool = new PoolResource<GameObject>();

            // With totalAmount 0, no coroutine starts, and Start marks the pooler initialized
            // straight away.
            if (totalAmount > 0)
            {
                StartCoroutine(Initialize());
            }
        }

        void Start()
        {
            // StartCoroutine runs Initialize up to its first yield during Awake, so isInitializing
            // is already true here whenever a fill is under way.
            if (!isInitializing)
            {
                IsInitialized = true;
            }
        }

        void OnDestroy()
        {
            // Removing a pooler can make the remaining set fully initialized, so the flag is
            // worked out again.
            poolers.Remove(this);
            isReleaseAll = true;
            for (int i = 0; i < poolers.Count; i++)
            {
                if (poolers[i].IsInitialized == false)
                {
                    isReleaseAll = false;
                    break;
                }
            }
        }

        void OnLevelWasLoaded(int level)
        {
            // Loading a level resets the offsets, so poolers created there start counting from
            // frame 0.
            poolCounter = 0;
        }

        /// <summary>
        /// Create the prefab as many times as needed and deactivate them
        /// </summary>
        IEnumerator Initialize()
        {
            isInitializing = true;

            for (int i = 0; i < poolID; i++)
            {
                yield return null;
            }
            
            for (int i = 0; i < totalAmount; i++)
            {
                // A yield also happens at i = 0. With 20 copies at 5 per frame, yields come at 0,
                // 5, 10 and 15.
                if (i % amountPerFrame == 0)
                {
                    yield return null;
                }

                pool.Release(InitializeElement());
            }

            IsInitialized = true;
            isInitializing = false;
        }

        GameObject InitializeElement()
        {
            GameObject go = Instantiate(prefab);
            // Copies stay inactive until GetGameObject hands them out.
            if (go.activeSelf)
            {
                go.SetActive(false);
            }
            return go;
        }

        public Component GetComponentPoolObject(Type type)
        {
            return GetGameObject().GetComponent(type);
        }

        /// <summary>
        /// Similar to GetComponent, but this will also look in all children
        /// </summary>
        public Component GetComponentInChildrenPoolObject(Type type)
        {
            return GetGameObject().GetComponentInChildren(type);
        }

        public GameObject GetGameObject()
        {
            GameObject go = pool.Get();
            // A null from the pool is met by instantiating a new copy, so the pool grows on
            // demand.
            if (go == null)
            {
                go = InitializeElement();
            }
            go.SetActive(true);
            lastGO = go;
            return go;
        }

        public GameObject GetGameObject(Vector3 posToSet)
        {
            GameObject go = pool.Get();
            if (go == null)
            {
                go = InitializeElement();
            }
            // Position is set before activation, so the object turns on at its target spot.
            go.transform.position = posToSet;
            go.SetActive(true);
            lastGO = go;
            return go;
        }

        public void Release(GameObject go)
        {
            // Deactivated before it goes back, which keeps every stored copy inactive.
            go.SetActive(false);
            pool.Release(go);
        }

        public void AddNewElementToPool()
        {
            pool.Release(InitializeElement());
        }

        public int GetLength()
        {
            return pool.GetLength();
        }

        public void InitializeElements(int totalAmount, int amountPerFrame)
        {
            
            // Overrides the inspector amounts and starts another fill. That fill waits on the
            // poolID set in Awake and adds to the copies already in the pool.
            this.totalAmount = totalAmount;            
            this.amountPerFrame = amountPerFrame;
            InitializeElements();
        }

        public void InitializeElements()
        {
            StartCoroutine(Initialize());
        }

        #endregion
    }
