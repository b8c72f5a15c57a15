/*
 * When the player enters this trigger, it either sets a parameter on an audio instance held by the
 * AudioManager or asks for an event to be played. Both requests go out through the EventManager.
 * It then deactivates its own GameObject, so it fires once until re-enabled.
 */
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class AudioEventTrigger : MonoBehaviour
{
    [EventRef]
    public string audioEventToPlay;

    public bool IsOneShot;
    public bool setAudioParameter;

    [ConditionalHide("setAudioParameter", true)]
    public string parameterEventName;

    [ConditionalHide("setAudioParameter", true)]
    public string audioParameter;

    public float audioParameterValue;

    /// <summary>
    /// Taken from AudioManager.audioInstances by key. If no key equals parameterEventName, it keeps
    /// whatever it last held, which is a default instance on first use.
    /// </summary>
    EventInstance eventInstance;

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            if (setAudioParameter)
            {
                // Linear scan of every entry. A later matching key would overwrite an earlier one.
                foreach (KeyValuePair<string, EventInstance> audioInstance in Singleton<AudioManager>.Instance.audioInstances)
                {
                    if (audioInstance.Key == parameterEventName)
                    {
                        eventInstance = audioInstance.Value;
                    }
                }
                EventManager.TriggerEvent<EventInstance, string, float>
                (EVENT.SET_AUDIO_PARAMETER, eventInstance, audioParameter, audioParameterValue);
            }
            else
            {
                EventManager.TriggerEvent<string, bool> (EVENT.PLAY_AUDIO, audioEventToPlay, IsOneShot);
            }
            // With the object inactive, no further OnTriggerEnter calls arrive.
            this.gameObject.SetActive(false);
        }
    }
}
