/*
 * Roam state: entry turns on destination checks, searching and roaming, then asks the monster for
 * a destination; exit clears only roaming.
 */
using UnityEngine;

public class RoamState : MonsterState
{
    public override void Enter()
    {
        currentMonster.checkDestination = true;
        currentMonster.Searching = true;
        currentMonster.Roam = true;

        currentMonster.SetDestination(true);
    }

    public override void Exit()
    {
        currentMonster.Roam = false;
    }

    public override void GetCurrentMonster(Monster monster)
    {
        base.GetCurrentMonster(monster);
    }
}
