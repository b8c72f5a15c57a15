/*
 * Attack state: on entry it stops destination checks and turns on searching, aiming and the attack
 * flag; on exit it clears only the attack flag.
 */
using UnityEngine;

public class AttackState : MonsterState
{
    public override void Enter()
    {
        currentMonster.checkDestination = false;
        currentMonster.Searching = true;
        currentMonster.allowAiming = true;
        currentMonster.Attack = true;
    }

    public override void Exit()
    {
        currentMonster.Attack = false;
    }

    public override void GetCurrentMonster(Monster monster)
    {
        base.GetCurrentMonster(monster);
    }
}
