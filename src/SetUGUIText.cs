/*
 * Writes a string into the Text component of the target GameObject, either once or, with
 * EveryFrame set, on every update.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using UnityEngine.UI;

[ActionCategory("UGUI")]
[HutongGames.PlayMaker.Tooltip("Set new Unity Text")]
public class SetUGUIText : FsmStateAction
{
    [RequiredField]
    [CheckForComponent(typeof(Text))]
    public FsmOwnerDefault TargetObject;

    public FsmString Text;

    public bool EveryFrame;

    public override void OnEnter()
    {
        SetTextComponent();

        // With EveryFrame set, the action never finishes and OnUpdate reapplies the text.
        if (!EveryFrame)
        {
            Finish();
        }
    }

    public override void OnUpdate()
    {
        SetTextComponent();
    }

    private void SetTextComponent()
    {
        GameObject go = TargetObject.GameObject.Value;
        if (go != null)
        {
            Text textComponent = go.GetComponent<Text>();
            // A null or empty string leaves the current text unchanged rather than clearing it.
            if (textComponent != null && !string.IsNullOrEmpty(Text.Value))
            {
                textComponent.text = Text.Value;
            }
        }
    }
}
