/*
 * Puts a FacialController into a pain, anger or smirk expression with an authored duration and
 * intensity. The controller comes from Shuyan, from the current tournament enemy, or from the one
 * set in the inspector.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class SetFacialExpression : FsmStateAction
{
    public enum eCharacter
    {
        CUSTOM,
        SHUYAN,
        TOURNAMENT_ENEMY
    }
    public enum eExpression
    {
        PAIN,
        ANGER,
        SMIRK
    }
    public eCharacter AffectType;
    [RequiredField]
    public FacialController character;
    public eExpression expression;
    public float expressionTime = 1;
    public int expressionIntensity = 80;

    public override void OnEnter()
    {
        // CUSTOM keeps the assigned character, while the other two types overwrite it each time
        // the state is entered.
        if (AffectType == eCharacter.SHUYAN)
        {
            character = GameManager.Instance.Shuyan.GetComponent<FacialController>();
        }
        else if (AffectType == eCharacter.TOURNAMENT_ENEMY)
        {
            character = TournamentModeManager.Instance.GetCurrentEnemy().GetComponent<FacialController>();
        }

        // With no controller the action does not finish, so the state stays active.
        if (character)
        {
            switch (expression)
            {
                case eExpression.PAIN:
                    // ShowPain takes the time first and a fixed 1.5 last, while SetAngry and
                    // SetSmirk take the intensity first, a fixed 0.7, then the time.
                    character.ShowPain(expressionTime, expressionIntensity, 1.5f);
                    break;
                case eExpression.ANGER:
                    character.SetAngry(expressionIntensity, 0.7f, expressionTime);
                    break;
                case eExpression.SMIRK:
                    character.SetSmirk(expressionIntensity, 0.7f, expressionTime);
                    break;
            }

            Finish();
        }
    }
}
