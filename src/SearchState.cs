/*
 * Search state: entry turns on destination checks, searching and the search flag; exit clears only
 * the search flag, and Execute does nothing.
 */
using UnityEngine;

public class SearchState : MonsterState
{
    public override void Enter()
    {
        currentMonster.checkDestination = true;
        currentMonster.Searching = true;
        currentMonster.Search = true;
    }

    public override void Execute()
    {
        
    }

    public override void Exit()
    {
        currentMonster.Search = false;
    }

    public override void GetCurrentMonster(Monster monster)
    {
        base.GetCurrentMonster(monster);
    }
}
