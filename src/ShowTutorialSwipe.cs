/*
 * Spawns a swipe tutorial prefab under the scene's TutorialUIController and gives its
 * TutorialSwipeUI the start object, end object and direction to animate. It can also show a dark
 * overlay. The action never calls Finish, so it runs until the state exits. OnExit or Reset then
 * destroys the instance and hides the overlay.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory ("Shuyan Custom Actions")]
public class ShowTutorialSwipe : FsmStateAction
{
    [RequiredField][HutongGames.PlayMaker.Tooltip("The Tutorial Prefab to show")]
    public GameObject tutorialPrefab;
    [RequiredField][HutongGames.PlayMaker.Tooltip("Swipe start gameobject")]
    public GameObject swipeStartObject;
    [RequiredField][HutongGames.PlayMaker.Tooltip("Swipe end gameobject")]
    public GameObject swipeEndObject;
    public bool isVerticalSwipe;

    private GameObject tutorialPrefabInstance;
    private TutorialUIController tutorialUI;
    public bool showDarkOverlay = true;

    public override void OnEnter()
    {
        tutorialUI = UnityEngine.Object.FindObjectOfType<TutorialUIController>();

        TutorialSwipeUI tutorialSwipeUI = null;
        tutorialPrefabInstance = UnityEngine.Object.Instantiate(tutorialPrefab, Vector3.zero, Quaternion.identity) as GameObject;

        if (tutorialPrefabInstance != null)
        {
            // Parenting only happens when a TutorialUIController exists, as with the overlay call
            // below.
            if (tutorialUI)
                tutorialPrefabInstance.transform.SetParent(tutorialUI.transform);
            // Set after SetParent, which keeps world scale by default, so the prefab shows at its
            // own size.
            tutorialPrefabInstance.transform.localScale = Vector3.one;

            tutorialSwipeUI = tutorialPrefabInstance.GetComponent<TutorialSwipeUI>();

            // A prefab without TutorialSwipeUI is still shown, just not animated.
            if (tutorialSwipeUI)
            {
                // The direction flag is copied over before the animation starts.
                tutorialSwipeUI.isVerticalSwipe = isVerticalSwipe;
                tutorialSwipeUI.StartSwipeAnimation(swipeStartObject, swipeEndObject);
            }
        }

        if (tutorialUI && showDarkOverlay)
            tutorialUI.ShowTutorialOverlay();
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
        if (tutorialPrefabInstance != null)
        {
            UnityEngine.Object.Destroy(tutorialPrefabInstance);
            tutorialPrefabInstance = null;
        }

        if (tutorialUI)
            tutorialUI.HideTutorialOverlay();        
    }
} 
