/*
 * Base for monster states: empty Enter, Execute and Exit hooks, plus the monster those hooks act
 * on.
 */
using UnityEngine;

public abstract class MonsterState
{
    protected Monster currentMonster;

    public virtual void Enter()
    {

    }

    public virtual void Execute()
    {

    }

    public virtual void Exit()
    {

    }

    public virtual void GetCurrentMonster(Monster monster)
    {
        currentMonster = monster;
    }
}
