/*
 * Draws a modal window with a title, an optional close X and a scrolling column of buttons, which
 * the ScrollViewer lays out through the RenderButtons callback. Button names and actions are
 * parallel lists matched by index. Pressing a button runs its action and then deactivates the
 * dialog. Deactivation only raises flushButtons, and the next Update clears both lists. Init
 * re-links the layout rect parents and fetches styles from DialogManager's skin each time the
 * dialog is activated.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultibuttonDialog : MonoBehaviour, IDialogRenderer {

  public ARRect overlayARRect;
  public ARRect dialogARRect;
  public ARRect titleARRect;
  public ARRect buttonARRect;
  public ARRect cancelXARRect;
  
  private GUIStyle overlayStyle;
  private GUIStyle dialogStyle;
  private GUIStyle titleStyle;
  private GUIStyle cancelXStyle;

  /// <summary>
  /// The space added after each button, in GUILayout units.
  /// </summary>
  public float rowSpacing = 5f;

  public ScrollViewer viewer;
  public List<string> buttonNames = new List<string>();
  /// <summary>
  /// Matched to buttonNames by index; this list can be shorter than the names.
  /// </summary>
  private List<System.Action> buttonActions = new List<System.Action>();

  /// <summary>
  /// Set by setActive(false) and consumed by Update. Init resets it, so showing the dialog again
  /// before that Update keeps the new lists.
  /// </summary>
  private bool flushButtons;
  private bool dialogActive;
  private int  depth;
  private string title;
  private bool displayCancelX;
  
  public int getDialogId() 
  {
    return 244;
  }
  
  public bool isActive() 
  {
    return dialogActive;
  }

  public void setActive(bool active) 
  {
    dialogActive = active;
    if (active) 
    { 
      Init();
    }
    else 
    {
      flushButtons = true;
    }
  }
  
  public int getDepth() 
  {
    return depth;
  }

  public void setDepth(int depth) 
  {
    this.depth = depth;
  }

  public string getTitle()
  {
    return title;
  }

  public void setTitle(string title)
  {
    this.title = title;
  }

  public void setDisplayCancelX(bool displayCancelX) 
  {
    this.displayCancelX = displayCancelX;
  }

  public void setButtonNames(string[] names)
  {
    // Copies the array into a new list, so later changes to the caller's array do not affect it; a
    // null array throws.
    this.buttonNames= new List<string>(names);
  }

  public void setButtonActions(System.Action[] actions)
  {
    this.buttonActions = new List<System.Action>(actions);
  }

  void Awake()
  {
    // Subscribed once, in Awake, so the viewer must already be assigned at that point.
    viewer.onRenderList += RenderButtons;
  }

  private void Init() 
  {
    // The parent chain is overlay, then dialog, then the title, scroll area and close X; the
    // scroll view and button rects hang off the scroll area.
    dialogARRect.parent         = overlayARRect;
    titleARRect.parent          = dialogARRect;
    viewer.scrollARRect.parent  = dialogARRect;
    viewer.scrollViewARRect.parent = viewer.scrollARRect;
    buttonARRect.parent         = viewer.scrollARRect;
    cancelXARRect.parent        = dialogARRect;
    
    overlayStyle   = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
    dialogStyle    = DialogManager.Instance.dialogSkin.FindStyle("Dialog");
    titleStyle     = DialogManager.Instance.dialogSkin.FindStyle("Title");
    cancelXStyle   = DialogManager.Instance.dialogSkin.FindStyle("CancelXButton");

    // Cancels any flush still pending from a recent hide.
    flushButtons = false;
  }
  
  public void Draw() 
  {
    GUI.depth = getDepth();
    
    GUI.Window(getDialogId(), overlayARRect.GetRectAR(), MultiButtonWindow, string.Empty, overlayStyle);
    
  }

  private void MultiButtonWindow(int id) 
  {
    Rect dialogRect = dialogARRect.GetRectAR();

    GUI.BeginGroup(dialogRect, string.Empty, dialogStyle);
    {
      GUI.Label(titleARRect.GetRectAR(), title, titleStyle);
      
      if (displayCancelX) 
      {
        if (GUI.Button(cancelXARRect.GetRectAR(), string.Empty, cancelXStyle)) 
        {
          // The close X only deactivates the dialog; no button action runs.
          setActive(false);
        }
      }

      viewer.Render();
      
    }
    GUI.EndGroup();
  }
  
  private void RenderButtons()
  {
	// Only the height of this rect is used; each button takes it as a fixed height.
	Rect buttonRect = buttonARRect.GetRectAR();
    GUILayout.BeginVertical(GUILayout.MaxWidth(viewer.scrollViewARRect.GetRectAR().width));
    { 
      // The flexible spaces above and below the buttons center the column vertically.
      GUILayout.FlexibleSpace();
      
      int nButtons = buttonNames.Count;
      for (int i = 0; i < nButtons; i++) 
      {
        string  name     = buttonNames[i];
        System.Action delegAction = null;
        // With three names and two actions, the third button gets a null action and only closes
        // the dialog.
        if (i < buttonActions.Count)
          delegAction = buttonActions[i];

        if (GUILayout.Button(name, 
		                     GUILayout.MaxWidth(viewer.scrollViewARRect.GetRectAR().width), 
		                     GUILayout.Height(buttonRect.height))) 
        {
          if (delegAction != null) 
          {
            delegAction();
          }
		  // This only sets flushButtons, so the lists are not changed while this loop still walks
		  // them.
		  setActive(false);
        }
        
        GUILayout.Space(rowSpacing);
      }
      
      GUILayout.FlexibleSpace();
    }
    GUILayout.EndVertical();
  }

  void Update() 
  {
    // The viewer is advanced every frame, even while the dialog is inactive.
    viewer.Update();

    if (flushButtons)
    {
      // Clearing happens here, outside OnGUI, after a hide has been requested.
      buttonNames.Clear();
      buttonActions.Clear();
      flushButtons = false;
    }

  }

  public void showDialog(Dictionary<string, object> data) {

  }
}
