/*
 * Idle state: entering makes the monster searching and idle; leaving clears only the idle flag.
 */
using UnityEngine;

public class IdleState : MonsterState
{
    public override void Enter()
    {
        currentMonster.Searching = true;
        currentMonster.Idle = true;
    }

    public override void Exit()
    {
        currentMonster.Idle = false;
    }

    public override void GetCurrentMonster(Monster monster)
    {
        base.GetCurrentMonster(monster);
    }
}
