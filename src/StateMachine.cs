/*
 * Switches a monster between states: the old state exits before the new one receives the monster
 * and enters, so flags cleared on exit never override flags set on entry.
 */
using UnityEngine;

public class StateMachine
{
    public Monster monster;

    public MonsterState CurrentState;
    public MonsterState PreviousState;

    public void SetState(MonsterState newState, Monster monster)
    {
        if (CurrentState != null)
        {
            CurrentState.Exit();
        }

        PreviousState = CurrentState;
        CurrentState = newState;

        this.monster = monster;
        CurrentState.GetCurrentMonster(monster);
        CurrentState.Enter();
    }
}
