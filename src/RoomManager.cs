using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Works out which rooms to load or unload from a layout change, then unloads and loads the scenes
/// one at a time, each step chained to the finish of the one before.
/// </summary>
public class RoomManager
{
    private string sceneToBeLoaded;

    private List<string> m_scenesToBeUnloaded;
    private List<string> m_scenesToBeLoaded;
    
    public void OnEnable()
    {
        EventManager.AddListener<List<string>, List<string>>(EVENT.CHANGE_HOUSE_LAYOUT, ChangeRooms);
    }

    public void OnDisable()
    {
        EventManager.RemoveListener<List<string>, List<string>>(EVENT.CHANGE_HOUSE_LAYOUT, ChangeRooms);
    }
    /// <summary>
    /// Rooms that are already loaded are skipped, and unload names that are not loaded are dropped,
    /// so asking twice for the same layout does no extra work.
    /// </summary>
    public void ChangeRooms(List<string> roomsToBeLoaded, List<string> roomsToBeUnloaded)
    {
        m_scenesToBeUnloaded = new List<string>();
        m_scenesToBeLoaded = new List<string>();
        // The scene count is read once, before any loads or unloads change it.
        int numberOfScenesLoaded = SceneManager.sceneCount;
        for (int i = 0; i < roomsToBeLoaded.Count; i++)
        {
            bool isRoomLoaded = false;
            for(int j = 0; j < numberOfScenesLoaded; j++)
            {
                // if the room we want to load is already loaded, mark it.
                if (SceneManager.GetSceneAt(j).name == roomsToBeLoaded[i])
                {
                    isRoomLoaded = true;
                }
            }
            // otherwise, load the room.
            if (!isRoomLoaded)
            {
                m_scenesToBeLoaded.Add(roomsToBeLoaded[i]);
            }            
        }
        for(int i = 0; i < numberOfScenesLoaded; i++)
        {
            for(int j = 0; j < roomsToBeUnloaded.Count; j++)
            {
                // if loaded scene index matches the unloaded list index, add to queue
                if(SceneManager.GetSceneAt(i).name == roomsToBeUnloaded[j])
                {
                    m_scenesToBeUnloaded.Add(SceneManager.GetSceneAt(i).name);
                }
            }
        }
        
        // call the unload scene
        UnloadScenes();
    }

    /// <summary>
    /// Starts one async unload. When more follow, the next ones are run from the sceneUnloaded
    /// callback.
    /// </summary>
    public void UnloadScenes()
    {
        // if there are no scenes to be unloaded, load the scene instead.
        if (m_scenesToBeUnloaded.Count == 0)
        {
            LoadScenes();
            return;
        }
        // if there is only one scene, we have to run the unload function manually, as OnSceneUnload event will not be called
        if (m_scenesToBeUnloaded.Count > 1)
        {
            // Subscribed only when more than one unload is queued; with a single unload the load
            // is started directly below instead.
            SceneManager.sceneUnloaded += UnloadScenes;
        }


        bool doBreak = false;
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            for (int j = 0; j < m_scenesToBeUnloaded.Count; j++)
            {
                if (SceneManager.GetSceneAt(i).name == m_scenesToBeUnloaded[j])
                {
                    SceneManager.UnloadSceneAsync(SceneManager.GetSceneAt(i));
                    // The loops stop after the first match, so only one unload is in flight at a
                    // time.
                    m_scenesToBeUnloaded.Remove(m_scenesToBeUnloaded[j]);
                    doBreak = true;
                    break;
                }
            }
            if (doBreak)
            {
                break;
            }
        }
        // if there is only one scene, we have to run the load function manually, as OnSceneUnload event will not be called
        if (m_scenesToBeUnloaded.Count == 0)
        {
            LoadScenes();
        }

    }

    /// <summary>
    /// Runs on each sceneUnloaded event. It starts the next queued unload, or unsubscribes and
    /// moves on to loading once the queue is empty.
    /// </summary>
    public void UnloadScenes(Scene unloadedScene)
    {

        if (m_scenesToBeUnloaded.Count == 0)
        {
            SceneManager.sceneUnloaded -= UnloadScenes;
            Debug.Log("Scenes are unloaded!");
            if (m_scenesToBeLoaded != null)
            {
                LoadScenes();
            }            
            return;
        }
        bool doBreak = false;
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            for (int j = 0; j < m_scenesToBeUnloaded.Count; j++)
            {
                if (SceneManager.GetSceneAt(i).name == m_scenesToBeUnloaded[j])
                {
                    SceneManager.UnloadSceneAsync(SceneManager.GetSceneAt(i));
                    m_scenesToBeUnloaded.Remove(m_scenesToBeUnloaded[j]);
                    doBreak = true;
                    break;
                }
            }
            if (doBreak)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Starts one additive load. When more follow, the next ones are run from the sceneLoaded
    /// callback.
    /// </summary>
    public void LoadScenes()
    {
        // dont load anything if we dont have any scenes to load.
        if(m_scenesToBeLoaded.Count == 0)
        {
            return;
        }

        // more than one scene to load, so keep loading from the sceneLoaded event.
        if (m_scenesToBeLoaded.Count > 1)
        {
            SceneManager.sceneLoaded += LoadScenes;
        }

        bool doBreak = false;
        for (int i = 0; i < m_scenesToBeLoaded.Count; i++)
        {
            // Load the next room listed in the Load Room string list
            if (m_scenesToBeLoaded[i] != null)
            {
                // Additive mode keeps the scenes already open while the new room is added beside
                // them.
                SceneManager.LoadSceneAsync(m_scenesToBeLoaded[i], LoadSceneMode.Additive);
                m_scenesToBeLoaded.Remove(m_scenesToBeLoaded[i]);
                doBreak = true;
                break;
            }
            if (doBreak)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Runs on each sceneLoaded event. It starts the next queued load, or unsubscribes once the
    /// queue is empty.
    /// </summary>
    public void LoadScenes(Scene loadedScene, LoadSceneMode loadSceneMode)
    {
        if (m_scenesToBeLoaded.Count == 0)
        {
            SceneManager.sceneLoaded -= LoadScenes;
            return;
        }      
        bool doBreak = false;
        for (int i = 0; i < m_scenesToBeLoaded.Count; i++)
        {
            // Load the next room listed in the Load Room string list
            if(m_scenesToBeLoaded[i] != null)
            {
                SceneManager.LoadSceneAsync(m_scenesToBeLoaded[i], LoadSceneMode.Additive);
                m_scenesToBeLoaded.Remove(m_scenesToBeLoaded[i]);
                doBreak = true;
                break;
            }            
            if (doBreak)
            {
                break;
            }
        }
    }
}
