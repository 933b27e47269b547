/*
 * Spawns a tutorial icon from a prefab under the scene's TutorialUIController and can darken the
 * screen. The icon goes either to a fixed canvas position or follows a target object every frame.
 * Offsets are scaled by the canvas's vertical scale so authored pixel values keep their size on
 * scaled canvases. With no target the action finishes at once, but the icon stays until the state
 * exits. Exit or reset destroys the icon and hides the overlay.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory ("Shuyan Custom Actions"),HutongGames.PlayMaker.Tooltip("Shows Tutorial Manager Icons")]
public class ShowTutorialIcon : FsmStateAction
{
    [RequiredField][HutongGames.PlayMaker.Tooltip("The Tutorial Prefab to show")]public GameObject TutorialIconPrefab;
    [HutongGames.PlayMaker.Tooltip("The position on the screen in Pixels or the offset if TargetObject is set")]public Vector2 PositionOrOffset;
    [HutongGames.PlayMaker.Tooltip("Target Game Object to center icon around")]public GameObject TargetObject;
    
    private GameObject iconObject;
    private bool isTargetUIObject;
    private TutorialUIController uiController;
    public bool showDarkOverlay = true;

    /// <summary>
    /// Starts at 1, so offsets stay unscaled when no canvas RectTransform is found.
    /// </summary>
    private float offsetMultiplier = 1;

    public override void OnEnter()
    {
        // A scene may have no TutorialUIController; the icon is only parented when one is
        // found.
        uiController = UnityEngine.Object.FindObjectOfType<TutorialUIController>();

        // instantiate the icon at pos 0,0 and child it to the uiController
        iconObject = UnityEngine.Object.Instantiate(TutorialIconPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        if (uiController)
            iconObject.transform.SetParent(uiController.transform);
        // Set after SetParent, which keeps world scale by default, so the icon shows at its prefab
        // size.
        iconObject.transform.localScale = Vector3.one;

        if (uiController && showDarkOverlay)
            uiController.ShowTutorialOverlay();

        if (uiController && uiController.canvasRectTransform)
        {
            // Example: a canvas scale of 0.5 turns an offset of (100, 40) into (50, 20).
            offsetMultiplier = uiController.canvasRectTransform.localScale.y;
        }
        
        // position it where the user wants
        if (TargetObject == null)
        {
            iconObject.transform.localPosition = PositionOrOffset * offsetMultiplier;
            Finish();
        }
        else
        {
            // A RectTransform marks a UI target, whose position is used directly; other targets
            // are projected through the main camera.
            if (TargetObject.GetComponent<RectTransform>() != null)
            {   // it is a ui object
                isTargetUIObject = true;
            }
            else
            {   // it is a non UI object
                isTargetUIObject = false;
            }
           
            CenterAroundTargetObject();
        }
    }

    public override void OnUpdate()
    {
        if (TargetObject != null)
        {
            CenterAroundTargetObject();
        }
    }

    public override void OnExit()
    {
        CleanUp();
    }

    public override void Reset()
    {
        CleanUp();
    }

    private void CleanUp()
    {
        // The null check and reset let both OnExit and Reset run this without a second Destroy.
        if (iconObject != null)
        {
            UnityEngine.Object.Destroy(iconObject);
            iconObject = null;
        }

        if (uiController)
            uiController.HideTutorialOverlay();        
    }

    private void CenterAroundTargetObject()
    {
        if (isTargetUIObject)
        {
            iconObject.transform.position = TargetObject.transform.position + new Vector3(PositionOrOffset.x, PositionOrOffset.y, 0) * offsetMultiplier;
        }
        else
        {
            // Converting to Vector2 drops the screen depth, so only x and y place the icon.
            Vector2 screenPoint = Camera.main.WorldToScreenPoint(TargetObject.transform.position);
            iconObject.transform.position = screenPoint + PositionOrOffset * offsetMultiplier;
        }
    }
} 
