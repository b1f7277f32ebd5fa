/*
 * Plays sounds loaded from Resources by path: one-shot effects on temporary objects under the
 * camera, looping background music on the camera's own AudioSource, and looping ambience on a
 * child named AmbientAudioObj. Effect volume and music volume are kept in CustomPlayerPrefs and
 * fall back to defaults when unset. A static list of effect paths with their end times limits how
 * many copies of the same effect play at once, and every check first purges entries whose end time
 * has passed. All members are static, so this state is shared across the whole game.
 */
using UnityEngine;
using System.Collections.Generic;

public class SFXManager : MonoBehaviour
{

    //private struct for sfxEfectData
    struct sfxEfectdata
    {
        public string name;
        /// <summary>
        /// Holds the absolute game time at which the effect ends (Time.time at start plus clip
        /// length), not a duration.
        /// </summary>
        public float EffectTime;

        public sfxEfectdata(string _name, float _EffectTime)
        {
            name = _name;
            EffectTime = _EffectTime;
        }
    };

    //list of sfxEfect
    static List<sfxEfectdata> sfxEfectstarted = new List<sfxEfectdata>();

    /// <summary>
    /// Check if Effectname playing
    /// </summary>
    /// <param name="name">Name SFXEffect</param>
    /// <param name="maxCounterEffect">max number of effect</param>
    static bool isEffectLimitReached(string name, int maxCounterEffect)
    {
        // Finished entries are purged before counting; removeFinishedEffect drops only one per
        // call, so the loop repeats until none is left.
        while (removeFinishedEffect())
        {
        }
        int counteredEffect = 0;
        foreach (sfxEfectdata obj in sfxEfectstarted)
        {
            if (name == obj.name)
            {
                counteredEffect++;
            }
        }
        // With the limit of 2 used by PlaySFX, two live entries for the same path make this true,
        // and the third request is not played.
        return (counteredEffect >= maxCounterEffect);
    }

    /// <summary>
    /// Set Name Effect Timer;
    /// </summary>
    /// <param name="name">name WAVName</param>
    /// <param name="EffectTime">time Length</param>
    static void SetEffectPlaying(string name, float EffectTime)
    {
        float startTime = Time.time;
        sfxEfectstarted.Add(new sfxEfectdata(name, startTime + EffectTime));
        while (removeFinishedEffect())
        {
        }
    }

    /// <summary>
    /// Проверяет, нет ли в списке уже отыгранных эффектов;
    /// </summary>
    /// <returns>
    /// true если есть отыгранные эффекты
    /// </returns>
    static bool removeFinishedEffect()
    {
        // Returns right after one Remove because changing the list during foreach would break the
        // enumerator on its next step; callers loop until this returns false.
        foreach (sfxEfectdata obj in sfxEfectstarted)
        {
            float time = Time.time;
            if (time > obj.EffectTime)
            {
                sfxEfectstarted.Remove(obj);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Получить громкость Музыки фона;
    /// </summary>
    /// <returns>
    /// Уровень громкости;
    /// </returns>
    public static float GetMusicVolume()
	{
		if (CustomPlayerPrefs.HasKey("SFXMusicVolume"))
		{
			return CustomPlayerPrefs.GetFloat("SFXMusicVolume");
		}
		// Used until SetMusicVolume has stored a value; GetVolume falls back to 1 in the same way.
		return 0.6f;
	}

    /// <summary>
    /// Получить громкость звуков;
    /// </summary>
    /// <returns>
    /// Уровень громкости;
    /// </returns>
    public static float GetVolume()
	{
		if (CustomPlayerPrefs.HasKey("SFXVolume"))
		{
			return CustomPlayerPrefs.GetFloat("SFXVolume");
		}
		return 1f;
	}

    /// <summary>
    /// Устанавливает громкость Music;
    /// </summary>
    /// <param name="volume">
    /// Уровень громкости;
    /// </param>
    public static void SetMusicVolume(float volume)
	{
		CustomPlayerPrefs.SetFloat("SFXMusicVolume", volume);
		// Applies at once only to AudioSources on camera objects, which is where PlayBGM plays;
		// the ambient child keeps its volume until the next PlayAMB call.
		SetBGMvolume(volume);
	}

    /// <summary>
    /// Устанавливает громкость SFX;
    /// </summary>
    /// <param name="volume">
    /// Уровень громкости;
    /// </param>
    public static void SetVolume(float volume)
	{
		// Only stored; effects already playing keep their volume, and the next PlaySFX reads the
		// new value.
		CustomPlayerPrefs.SetFloat("SFXVolume", volume);
	}

    /// <summary>
    /// Функция проигрывания Effects
    /// </summary>
    /// <param name="nameResources">name Effects</param>
    public static void PlaySFX(string[] nameResources)
    {
        float volume = GetVolume();
        int randomIndex = 0;

        if (nameResources.Length == 0)
        {
            Debug.LogError("No sound to play!");
            return;
        }

        do
        {
            // Random.value can return 1, which gives an index equal to Length, so the loop draws
            // again in that case. With 3 names, 0.5 gives index 1 and 1.0 gives 3, which is
            // retried.
            randomIndex = (int)(nameResources.Length * Random.value);
        }
        while (randomIndex == nameResources.Length);

        string clipPath = nameResources[randomIndex];
        AudioClip sfx = (AudioClip)Resources.Load(clipPath, typeof(AudioClip));
        if (sfx == null)
        {
            Debug.LogWarning("Missing sound file:" + clipPath + "Not found");
        }
        int maxCounterEffect = 2; // Максимальное количество 1 ефекта;
        // A missing clip was only logged above and is skipped here, as is a path that already has
        // the maximum number of live copies.
        if ((sfx != null) && (!isEffectLimitReached(clipPath, maxCounterEffect)))
        {
            GameObject g = new GameObject();
            g.name = "PlaySFX: " + sfx.name;

            GameObject perentCamera = CameraManager.getCamera();
            if (perentCamera != null)
            {
                g.transform.position = perentCamera.transform.position;
                // Parented to the camera so the sound follows the camera while it moves.
                g.transform.parent = perentCamera.transform;
            }
            else 
            {
                Log.Error("SFXManager CameraObject = null");
                return;
            }
            
            g.AddComponent<AudioSource>();

            AudioSource audioSource = g.GetComponent<AudioSource>();
            audioSource.volume = volume;
            audioSource.clip = sfx;
            audioSource.Play();

            // Registered with the clip length so the limit counts this copy until it ends; the
            // object is destroyed after the same time.
            SetEffectPlaying(clipPath, sfx.length);

            Destroy(g, sfx.length);
        }
        
    }

    public static void PlayAMB(string musicName)
    {
        AudioClip music = (AudioClip)Resources.Load(musicName, typeof(AudioClip));
        if (music != null)
        {
            GameObject cameraObj = CameraManager.getCamera();
            if (cameraObj != null)
            {
                // An ambient object left by an earlier call is reused, so this method creates at
                // most one such child per camera.
                Transform soundObjOld = cameraObj.transform.Find("AmbientAudioObj");
                GameObject soundObj = null;

                if (soundObjOld != null)
                {
                    soundObj = soundObjOld.gameObject;
                }
                if (soundObj == null)
                {
                    soundObj = new GameObject();
                    soundObj.AddComponent<AudioSource>();
                    soundObj.name = "AmbientAudioObj";
                    soundObj.transform.position = new Vector3(cameraObj.transform.position.x, cameraObj.transform.position.y, cameraObj.transform.position.z);
                    soundObj.transform.SetParent(cameraObj.transform);
                }
                if (soundObj != null)
                {
                    if (soundObj.GetComponent<AudioSource>() == null)
                    {
                        soundObj.AddComponent<AudioSource>();
                    }
                    AudioSource ActiveSource = soundObj.GetComponent<AudioSource>();
                    ActiveSource.volume = GetMusicVolume();

                    // Only a different clip restarts playback; calling again with the same path
                    // keeps the loop running where it is and just updates the volume.
                    if (ActiveSource.clip != music)
                    {
                        ActiveSource.Stop();
                        ActiveSource.clip = music;
                        ActiveSource.loop = true;
                        ActiveSource.Play();
                    }
                }
            }
            else
            {
                // Without a camera, any ambience on all cameras is stopped.
                StopAMB();
                Log.Error("SFXManager CameraObject = null");
            }
        }
        else
        {
            Debug.LogWarning("AudioClip " + musicName + " Not Found");
        }
    }

    public static void PlayBGM(string musicName)
	{
		AudioClip music = (AudioClip)Resources.Load(musicName, typeof(AudioClip));
        if (music != null)
        {
            GameObject cameraObj = CameraManager.getCamera();
            if (cameraObj != null)
            {
                // Music plays on the camera's own AudioSource, separate from the ambient child, so
                // music and ambience can run together.
                if (cameraObj.GetComponent<AudioSource>() == null)
                {
                    cameraObj.AddComponent<AudioSource>();
                }
                AudioSource ActiveSource = cameraObj.GetComponent<AudioSource>();
                ActiveSource.volume = GetMusicVolume();

                if (ActiveSource.clip != music)
                {
                    ActiveSource.Stop();
                    ActiveSource.clip = music;
                    ActiveSource.loop = true;
                    ActiveSource.Play();
                }
            }
            else
            {
                StopBGM();
                Log.Error("SFXManager CameraObject = null");
            }
               
	    }
		else
		{
			Debug.LogWarning("AudioClip " + musicName + " Not Found");
		}
	}
	
	public static void StopBGM()
	{	
		Camera[] cameras = (Camera[]) GameObject.FindObjectsOfType(typeof(Camera));
		
		foreach ( Camera camera in cameras )
		{
            if (camera.gameObject != null && camera.gameObject.GetComponent<AudioSource>() != null)
            {
                camera.gameObject.GetComponent<AudioSource>().Stop();
                // Clearing the clip makes the next PlayBGM with any path, including the previous
                // one, pass the clip check and start playing again.
                camera.gameObject.GetComponent<AudioSource>().clip = null;
            }
        }
	}

    public static void StopAMB()
    {
        Camera[] cameras = (Camera[])GameObject.FindObjectsOfType(typeof(Camera));

        foreach (Camera camera in cameras)
        {
            if (camera.gameObject != null)
            {
                Transform soundObjOld = camera.gameObject.transform.Find("AmbientAudioObj");
                GameObject soundObj = null;

                if (soundObjOld != null)
                {
                    soundObj = soundObjOld.gameObject;
                }

                if (soundObj != null && soundObj.GetComponent<AudioSource>() != null)
                {
                    soundObj.GetComponent<AudioSource>().Stop();
                    // Cleared for the same reason as in StopBGM, so PlayAMB with the previous path
                    // starts it again.
                    soundObj.GetComponent<AudioSource>().clip = null;
                }
            }
        }
    }

    public static void SetBGMvolume(float volume)
    {
        Camera[] cameras = (Camera[])GameObject.FindObjectsOfType(typeof(Camera));
        foreach (Camera camera in cameras)
        {
            if (camera.gameObject != null && camera.gameObject.GetComponent<AudioSource>() != null)
            {
                // Changes every AudioSource found on a camera object itself; effect and ambient
                // sources on its children are untouched.
                camera.gameObject.GetComponent<AudioSource>().volume = volume;
            }
        }
    }
}
