/*
 * PlayMaker action that drives a timed damage effect on an enemy through the object health bar
 * that displays it. On entry it picks Start, Stop or Hide: Start shows the bar and starts damage
 * at damagePerSecond on the enemy behind the bar, Stop halts that damage, and Hide stops it and
 * then hides the bar. The action finishes in the same frame.
 */
using UnityEngine;

using HutongGames.PlayMaker;

[ActionCategory("Shuyan Custom Actions")]
public class GanbataarSpellTimer : FsmStateAction
{
    // Properties
    public enum SpellTimerAction
    {
        Start,
        Stop,
        Hide
    }
    public SpellTimerAction spellTimerAction;
    [RequiredField]
    public ObjectHealthBarUI healthBarToUse;
    public float damagePerSecond = 0f;

    public GanbataarSpellTimer()
    {
        // Empty Constructor
    }

    public override void OnEnter()
    {
        // Nothing happens unless both the health bar and the object it shows health for are set.
        if (healthBarToUse != null && healthBarToUse.objectToShowHealthFor != null)
        {
            switch (spellTimerAction)
            {
                case SpellTimerAction.Start:
                    {
                        StartTimer();
                    }
                    break;
                case SpellTimerAction.Stop:
                    {
                        StopTimer();
                    }
                    break;
                case SpellTimerAction.Hide:
                    {
                        HideTimer();
                    }
                    break;
                default:
                    // Do Nothing
                    break;

            }

        }
        Finish();

    }

    void StartTimer()
    {
        healthBarToUse.Show();

        // The bar's target is cast to EnemyCombatController to reach its Enemy, which applies the
        // damage.
        EnemyCombatController enemy = healthBarToUse.objectToShowHealthFor as EnemyCombatController;

        enemy.Enemy.StartGanbataarSpellDamage(damagePerSecond);
    }

    void StopTimer()
    {

        EnemyCombatController enemy = healthBarToUse.objectToShowHealthFor as EnemyCombatController;

        enemy.Enemy.StopGanbataarSpellDamage();

    }

    void HideTimer()
    {
        // Stopping first means that hiding the bar also ends the damage.
        StopTimer();
        healthBarToUse.Hide();
    }
}
