/*
 * Teleports a set of enemy combat controllers, by the chosen teleport type or to authored inside
 * points. Enemies that fail are retried every eleventh frame until all succeed. Only enemies that
 * are active, alive and above zero health on entry are queued, by array index. When the queue
 * empties, the action sends the optional event and finishes. A missing enemy array, or missing
 * points for an inside teleport, logs an error and finishes at once.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;
using System.Collections.Generic;

[ActionCategory("Shuyan Custom Actions")]
public class TeleportEnemies : FsmStateAction
{
    public FsmEvent eventToTrigger;
    public EnemyCombatController.TeleportType type;
    [RequiredField]
    public EnemyCombatController[] enemiesToTeleport;
    public Transform[] insideTeleportPoints;
    public bool randomizeForInsideTeleport;

    /// <summary>
    /// Indices into enemiesToTeleport still waiting; each is removed once its teleport succeeds.
    /// </summary>
    private List<int> enemiesList;
    private int frameTimer = 0;
    private bool insideTeleport = false;

    /// <summary>
    /// Holds every valid point in random mode; otherwise holds only the current enemy's single
    /// point.
    /// </summary>
    private List<Vector3> insideTeleportPosList = new List<Vector3>();

    public override void OnEnter()
    {
        if (type == EnemyCombatController.TeleportType.TeleportInside)
            insideTeleport = true;

        // An inside teleport needs at least one point, while other types need only enemies.
        if (enemiesToTeleport == null || enemiesToTeleport.Length == 0 || (insideTeleport==true && (insideTeleportPoints==null || insideTeleportPoints.Length==0)))
        {
            Debug.LogError("enemies to teleport or teleport points are not assigned");
            Finish();
            return;
        }

        enemiesList = new List<int>();
        for (int i = 0; i < enemiesToTeleport.Length; ++i)
        {
            EnemyCombatController ec = enemiesToTeleport[i];
            if (ec != null && ec.gameObject.activeInHierarchy && !ec.isDead() && ec.GetCurrentHealth() > 0)
            {
                enemiesList.Add(i);
            }
        }

        // In random mode, all non-null point positions go to each enemy's Teleport call together.
        if (insideTeleport && randomizeForInsideTeleport)
        {
            for (int i = 0; i < insideTeleportPoints.Length; ++i)
            {
                if (insideTeleportPoints[i] != null)
                    insideTeleportPosList.Add(insideTeleportPoints[i].position);
            }
        }

        // The first attempt happens right away; only failures wait for OnUpdate.
        frameTimer = 0;
        if (Teleport())
        {
            if (eventToTrigger != null) 
            {
                Fsm.Event(eventToTrigger);
            }
            Finish();
        }
    }

    public override void OnUpdate()
    {
        ++frameTimer;
        // Retries need frameTimer to exceed 10, so they run on every eleventh update.
        if (frameTimer > 10)
        {
            frameTimer = 0;
            bool success = Teleport();
            if (success)
            {
                if (eventToTrigger != null) Fsm.Event(eventToTrigger);
                Finish();
            }
        }
    }

    private bool Teleport()
    {
        int i = 0;
        int j = 0;
        while (i < enemiesList.Count)
        {
            // Without random mode each enemy gets the point at its own index, wrapping around, so one
            // retried later does not land on a point already taken; null points are skipped and the
            // previous list is reused.
            if (insideTeleport) j = enemiesList[i] % insideTeleportPoints.Length;
            if (insideTeleport && j < insideTeleportPoints.Length && insideTeleportPoints[j] != null && !randomizeForInsideTeleport)
            {
                insideTeleportPosList.Clear();
                insideTeleportPosList.Add(insideTeleportPoints[j].position);

                ++j;
                if (j >= insideTeleportPoints.Length)
                    j = 0;
            }

            int enemyIdx = enemiesList[i];
            bool success = true;

            // An enemy that became null or died since entry counts as done and leaves the queue.
            if (enemiesToTeleport[enemyIdx] != null && !(enemiesToTeleport[enemyIdx].isDead() || enemiesToTeleport[enemyIdx].GetCurrentHealth() <= 0))
            {
                success = enemiesToTeleport[enemyIdx].Teleport(type, insideTeleportPosList);
            }

            if (success)
            {
                // Removal shifts the next index into slot i, so i advances only on failure.
                enemiesList.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
        // True means every queued enemy has teleported or dropped out.
        if (enemiesList.Count == 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
