/*
 * Runs the canvas menus and note viewer through EventManager events. Opening a UI activates a
 * named canvas child, sets the cursor lock for it and centers its button labels; closing hides
 * every child. Pointer events on an element toggle a highlight, or slide its label and show an
 * arrow. A mouse down toggles a checkbox or runs the named button's action for the current
 * GameManager state. Note events copy a model's mesh and material into the viewer and fill its
 * title and body, while Update eases the model toward noteRotation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;
using FMODUnity;

public class UIManager : Singleton<UIManager>
{
    /* --- DEVELOPMENT VARIABLES --- */
    public Texture2D cursor;

    public Icon[] InventoryIcons;

    private Transform canvas;
    private Transform mouseOverArrow;
    private Transform renderObject;

    /// <summary>
    /// Target yaw for the note model: 180 or 0. The Rotate button swaps it, and closing the UI
    /// resets it to 180.
    /// </summary>
    private float noteRotation = 180f;

    private void OnEnable()
    {
        EventManager.AddListener<GameObject>(EVENT.SET_UI_NOTE_RENDER_OBJECT, OnSetNoteObject);
        EventManager.AddListener<string>(EVENT.OPEN_UI, OnOpenUI);
        EventManager.AddListener(EVENT.CLOSE_UI, OnCloseUI);
        EventManager.AddListener<INTERACTION, RectTransform>(EVENT.INTERACT_UI, OnInteractUI);
        EventManager.AddListener<NoteData>(EVENT.LOAD_NOTE_DATA, GetNoteData);
    }

    private void Start()
    {
        /* --- DEVELOPMENT ONLY --- */
        Cursor.SetCursor(cursor, Vector2.zero, CursorMode.ForceSoftware);
        canvas = transform.Find("Canvas");
        mouseOverArrow = canvas.Find("MouseoverArrow");
        // The canvas must hold MouseoverArrow and NoteView/NoteRender/RenderObject, or these
        // lookups come back null.
        renderObject = canvas.Find("NoteView").Find("NoteRender").Find("RenderObject");


        // Walks every descendant, not just direct children. Each Button gets one
        // InteractableUIElement, and any that already has one is skipped.
        void AddScriptRecursive(Transform root)
        {
            foreach (Transform child in root)
            {
                if (child.GetComponent<Button>() && !child.GetComponent<InteractableUIElement>())
                {
                    child.gameObject.AddComponent<InteractableUIElement>();
                }
                AddScriptRecursive(child);
            }
        }
        AddScriptRecursive(transform);
    }

    private void Update()
    {
        // Moves 10% of the remaining angle each frame: from 0 toward 180 that is 18, then 34.2.
        renderObject.localEulerAngles = Vector3.up * Mathf.Lerp(renderObject.localEulerAngles.y, noteRotation, 0.1f);
    }

    private void OnSetNoteObject(GameObject newRenderObject)
    {
        // Copies the mesh and material from the given object, so RenderObject shows that model.
        renderObject.GetComponent<MeshFilter>().mesh = newRenderObject.GetComponent<MeshFilter>().mesh;
        renderObject.GetComponent<MeshRenderer>().material = newRenderObject.GetComponent<MeshRenderer>().material;
    }

    private void OnOpenUI(string name)
    {
        // Transform.Find with a plain name looks only at the canvas's direct children.
        Transform UI = canvas.Find(name);
        if (UI == null)
        {
            Debug.LogError($"Attempt to open a non-existent UI \"{name}\", possible spelling error.");
            return;
        }
        
        UI.gameObject.SetActive(true);

        // Only these three names lock and hide the cursor.
        if (name == "HUD" || name == "CUTSCENE" || name == "DeathScreen")
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        else // the UIs where you use the cursor to interact with a UI element
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        Transform buttonList = UI.Find("Buttons");
        // Each button's Text child is moved to the button's center, undoing any hover offset left
        // from before.
        if (buttonList)
        {
            foreach (RectTransform button in buttonList)
            {
                Transform buttonText = button.Find("Text");
                if (buttonText)
                {
                    // Rect transform reference: https://forum.unity.com/threads/finding-the-corners-of-a-recttransform-in-world-space.253772/
                    Vector3[] worldCorners = new Vector3[4];
                    button.GetWorldCorners(worldCorners);
                    // Corners come in the order bottom-left, top-left, top-right, bottom-right, so
                    // averaging 0 and 2 gives the center.
                    Vector3 buttonMiddle = (worldCorners[0] + worldCorners[2]) / 2;
                    buttonText.position = buttonMiddle;
                }
            }
        }
    }

    private void OnCloseUI()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // Every canvas child is hidden, MouseoverArrow included.
        foreach (Transform UI in canvas)
        {
            UI.gameObject.SetActive(false);
        }

        // Reset so the next note opens at the 180 facing.
        noteRotation = 180f;
    }

    private void OnInteractUI(INTERACTION interaction, RectTransform element)
    {
        Transform highlight = element.Find("Highlight");
        Transform buttonText = element.Find("Text");

        // An element with a Highlight child only toggles the highlight. Only elements without one
        // get the label slide and the arrow.
        if (highlight)
        {
            switch (interaction)
            {
                case INTERACTION.MOUSE_ENTER:
                    highlight.gameObject.SetActive(true);
                    break;
                case INTERACTION.MOUSE_EXIT:
                    highlight.gameObject.SetActive(false);
                    break;
            }
        }
        else if (buttonText)
        {
            Vector3[] worldCorners = new Vector3[4];
            element.GetWorldCorners(worldCorners);
            Vector3 buttonMiddle = (worldCorners[0] + worldCorners[2]) / 2;
            // Corners 0 and 1 form the left edge, so this is its midpoint, where the arrow goes.
            Vector3 leftEdgeMiddle = (worldCorners[0] + worldCorners[1]) / 2;

            switch (interaction)
            {   
                case INTERACTION.MOUSE_ENTER:
                case INTERACTION.MOUSE_UP:
                    // Hover and release slide the label 16 units right and place the arrow at the
                    // left edge. Leaving and pressing return the label to center and hide the
                    // arrow.
                    buttonText.position = buttonMiddle + Vector3.right * 16f;
                    mouseOverArrow.gameObject.SetActive(true);
                    mouseOverArrow.position = leftEdgeMiddle;
                    break;
                case INTERACTION.MOUSE_EXIT:
                case INTERACTION.MOUSE_DOWN:
                    buttonText.position = buttonMiddle;
                    mouseOverArrow.gameObject.SetActive(false);
                    break;
            }
        }

        // This runs after the visual change, so a press both recenters the label and acts.
        if (interaction == INTERACTION.MOUSE_DOWN)
        {
            Transform checkbox = element.Find("Checkbox");
            if (checkbox) // check if the element is a checkbox
            {
                GameObject checkMark = checkbox.Find("Checkmark").gameObject;
                // Flips the check mark from its current active state.
                checkMark.SetActive(!checkMark.activeInHierarchy);
            }
            else // else, the element is a button
            {
                // A button name's action depends on the game state, so a name such as Options can
                // be reused across menus.
                switch (Singleton<GameManager>.Instance.GameState)
                {
                    case GAME_STATE.MAIN_MENU:
                        switch (element.name)
                        {
                            case "Play":
                            case "NewGame":
                                EventManager.TriggerEvent(EVENT.CHANGE_GAMESTATE, GAME_STATE.NEW_GAME);
                                break;
                            case "Credits":
                                // Closing first hides the current panel before the next one opens.
                                EventManager.TriggerEvent(EVENT.CLOSE_UI);
                                EventManager.TriggerEvent(EVENT.OPEN_UI, "Credits");
                                break;
                            case "Options":
                            case "Cancel":
                                EventManager.TriggerEvent(EVENT.CLOSE_UI);
                                EventManager.TriggerEvent(EVENT.OPEN_UI, "Options");
                                break;
                            case "Gameplay":
                                // These panels open on top without closing anything, so the menu
                                // below stays shown.
                                EventManager.TriggerEvent(EVENT.OPEN_UI, "GameplaySettings");
                                break;
                            case "Exit":
                                EventManager.TriggerEvent(EVENT.OPEN_UI, "ConfirmExit");
                                break;
                            case "ConfirmYes":
                                print("Application.Quit");
                                Application.Quit();
                                break;
                            case "ConfirmNo":
                            case "Back":
                                // ConfirmNo and Back close everything and reopen the menu, which
                                // also hides the exit prompt.
                                EventManager.TriggerEvent(EVENT.CLOSE_UI);
                                EventManager.TriggerEvent(EVENT.OPEN_UI, "MainMenu");
                                break;
                            default:
                                // Any unmatched name only logs a warning; each state has this same
                                // fallback.
                                Debug.LogWarning($"The \"{element.name}\" button has no functionality");
                                break;
                        }
                        break;
                    case GAME_STATE.PAUSE_MENU:
                        switch (element.name)
                        {
                            case "Resume":
                                // Resume and QuitToMainMenu only raise a state change and touch no
                                // panel here.
                                EventManager.TriggerEvent(EVENT.CHANGE_GAMESTATE, GAME_STATE.MAIN_GAME);
                                break;
                            case "Options":
                            case "Cancel":
                                EventManager.TriggerEvent(EVENT.CLOSE_UI);
                                EventManager.TriggerEvent(EVENT.OPEN_UI, "Options");
                                break;
                            case "QuitToMainMenu":
                                EventManager.TriggerEvent(EVENT.CHANGE_GAMESTATE, GAME_STATE.MAIN_MENU);
                                break;
                            case "Exit":
                                EventManager.TriggerEvent(EVENT.OPEN_UI, "ConfirmExit");
                                break;
                            case "ConfirmYes":
                                print("Application.Quit");
                                Application.Quit();
                                break;
                            case "ConfirmNo":
                            case "Back":
                                EventManager.TriggerEvent(EVENT.CLOSE_UI);
                                EventManager.TriggerEvent(EVENT.OPEN_UI, "PauseMenu");
                                break;
                            case "Gameplay":
                                EventManager.TriggerEvent(EVENT.OPEN_UI, "GameplaySettings");
                                break;
                            default:
                                Debug.LogWarning($"The \"{element.name}\" button has no functionality");
                                break;
                        }
                        break;
                    case GAME_STATE.NOTE_VIEW:
                        switch (element.name)
                        {
                            case "Rotate":
                                // Swaps between the two facing targets; Update then turns the
                                // model smoothly.
                                if(noteRotation == 0f)
                                {
                                    noteRotation = 180f;
                                }
                                else
                                {
                                    noteRotation = 0f;
                                }
                                break;
                            case "Close":
                                EventManager.TriggerEvent(EVENT.CHANGE_GAMESTATE, GAME_STATE.MAIN_GAME);
                                break;
                            default:
                                Debug.LogWarning($"The \"{element.name}\" button has no functionality");
                                break;
                        }
                        break;
                    default:
                        Debug.LogWarning($"The game state \"{Singleton<GameManager>.Instance.GameState.ToString()}\" has no button functionality");
                        break;
                }
            }
        }
    }

    void GetNoteData(NoteData noteData)
    {
        // Looks up NoteView's Title and Body text objects on each call and fills them with the
        // note's Name and TextEng.
        Transform Title = canvas.Find("NoteView").Find("Title").Find("Text");
        Transform Body = canvas.Find("NoteView").Find("Body").Find("Text");

        Title.GetComponent<Text>().text = noteData.Name;
        Body.GetComponent<Text>().text = noteData.TextEng;
    }
}
