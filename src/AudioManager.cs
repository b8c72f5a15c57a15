/*
 * Plays FMOD events requested through EventManager messages, either as 2D sounds or placed at a
 * world position. Each instance that is not a one-shot is kept in audioInstances so it can later
 * be stopped, have parameters set, or be read directly by other classes. One-shot instances are
 * started and released at once. Update halves the volume of every stored instance while the pause
 * menu is open and restores it once time runs normally again.
 */
using System.Collections.Generic;
using UnityEngine;

using FMODUnity;
using FMOD.Studio;

public class AudioManager : Singleton<AudioManager>
{
    /// <summary>
    /// Keyed by the text after the final '/' of the event path, so two paths ending in the same
    /// name share one entry.
    /// </summary>
    public Dictionary<string, EventInstance> audioInstances = new Dictionary<string, EventInstance>();

    /// <summary>
    /// Set once the stored instances have been turned down for the pause, so Update changes volumes
    /// only on the transition and not every frame.
    /// </summary>
    private bool isPaused;

    private void OnEnable()
    {
        EventManager.AddListener<string, bool>(EVENT.PLAY_AUDIO, OnPlayAudio);
        EventManager.AddListener<string, Vector3, bool>(EVENT.PLAY_3D_AUDIO, OnPlayAudio);
        EventManager.AddListener<string>(EVENT.STOP_AUDIO, OnStopAudio);
        EventManager.AddListener<EventInstance, string, float>(EVENT.SET_AUDIO_PARAMETER, OnSetAudioParameter);
    }

    void OnDisable()
    {
        EventManager.RemoveListener<string, bool>(EVENT.PLAY_AUDIO, OnPlayAudio);
        EventManager.RemoveListener<string, Vector3, bool>(EVENT.PLAY_3D_AUDIO, OnPlayAudio);
        EventManager.RemoveListener<string>(EVENT.STOP_AUDIO, OnStopAudio);
        EventManager.RemoveListener<EventInstance, string, float>(EVENT.SET_AUDIO_PARAMETER, OnSetAudioParameter);
    }

    private void Update()
    {
        // Turning down needs a time scale other than 1 and the pause-menu game state, while the
        // restore branch below checks only that the time scale is back to 1.
        if(Time.timeScale != 1 && !isPaused && Singleton<GameManager>.Instance.GameState == GAME_STATE.PAUSE_MENU)
        {
            foreach (KeyValuePair<string, EventInstance> audioInstance in audioInstances)
            {
                audioInstance.Value.setVolume(0.5f);
                isPaused = true;
            }
        }
        else if(Time.timeScale == 1 && isPaused)
        {
            foreach (KeyValuePair<string, EventInstance> audioInstance in audioInstances)
            {
                audioInstance.Value.setVolume(1f);
                isPaused = false;
            }
        }
    }

    void OnPlayAudio(string eventPath, bool isOneShot)
    {
        if (eventPath != null)
        {
            EventInstance eventInstance = FMODUnity.RuntimeManager.CreateInstance(eventPath);
            // For "event:/SFX/Monsters/Ghost Lady/FADING_AWAY" the key becomes "FADING_AWAY"; with
            // no slash, LastIndexOf returns -1 and the whole path becomes the key.
            int lastIndex = eventPath.LastIndexOf("/");
            string fileName = eventPath.Substring(lastIndex + 1);

            if (isOneShot == false)
            {
                // A duplicate key replaces the stored instance, which is stopped and released first.
                if (audioInstances.ContainsKey(fileName) == false)
                {
                    audioInstances.Add(fileName, eventInstance);
                }
                else
                {
                    audioInstances[fileName].stop(STOP_MODE.ALLOWFADEOUT);
                    audioInstances[fileName].release();
                    audioInstances[fileName] = eventInstance;
                }
            }

            eventInstance.start();

            if (isOneShot == true)
            {
                // Released right after start, so FMOD frees it when playback ends; it is never
                // stored, so it cannot be stopped by name.
                eventInstance.release();
            }
        }
    }

    void OnPlayAudio(string eventPath, Vector3 position, bool isOneShot)
    {
        if (eventPath != null)
        {
            EventInstance eventInstance = FMODUnity.RuntimeManager.CreateInstance(eventPath);
            eventInstance.set3DAttributes(RuntimeUtils.To3DAttributes(position));
            int lastIndex = eventPath.LastIndexOf("/");
            string fileName = eventPath.Substring(lastIndex + 1);

            if (isOneShot == false)
            {
                if (audioInstances.ContainsKey(fileName) == false)
                {
                    audioInstances.Add(fileName, eventInstance);
                }
                else
                {
                    audioInstances[fileName].stop(STOP_MODE.ALLOWFADEOUT);
                    audioInstances[fileName].release();
                    audioInstances[fileName] = eventInstance;
                }
            }

            eventInstance.start();

            if (isOneShot == true)
            {
                eventInstance.release();
            }
        }
    }

    void OnStopAudio(string eventPath)
    {
        // Compared against the short key, so callers must pass the name after the last slash
        // rather than the full event path.
        foreach (KeyValuePair<string, EventInstance> audioInstance in audioInstances)
        {
            if (audioInstance.Key == eventPath)
            {
                audioInstance.Value.stop(STOP_MODE.ALLOWFADEOUT);
                audioInstance.Value.release();
                audioInstances.Remove(eventPath);
                break;
            }
        }
    }

    void OnSetAudioParameter(EventInstance eventInstance, string name, float value)
    {
        // "Volume" sets the instance volume, and "setTimelinePosition" seeks with the value
        // truncated to an int of milliseconds; any other name is passed on as an FMOD event
        // parameter.
        if(name == "Volume")
        {
            eventInstance.setVolume(value);
            return;
        }

        if(name == "setTimelinePosition")
        {
            eventInstance.setTimelinePosition((int)value);
            return;
        }

        eventInstance.setParameterValue(name, value);
    }
}
