/*
 * Moves a flag between four BasicAnimation groups: normal, going down, down and going up. Each
 * public method enables the group that follows it. attemptAmount counts stays in the current
 * state, so a change gets more likely over time.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

public class FlagHandler : MonoBehaviour
{
    public BasicAnimation[] normalAnimations;
    public BasicAnimation[] goingDownAnimation;
    public BasicAnimation[] downAnimations;
    public BasicAnimation[] goingUpAnimations;

    private int attemptAmount;

    public void LowerDone()
    {
        // Reset so that each new stay at the bottom starts again at a 15% chance.
        attemptAmount = 0;
        EnableAnimationGroup(downAnimations, true);
    }

    private void EnableAnimationGroup(BasicAnimation[] animGroup, bool isEnabled)
    {
        for (int index = 0; index < animGroup.Length; index++)
        {
            animGroup[index].enabled = isEnabled;
        }
    }

    public void LowDone()
    {
        attemptAmount ++;
        // Random.Range(0, 100) returns 0 to 99. The chance to leave is 15% on the first try and
        // 30% on the second. From the seventh try (105) it is certain.
        if (UnityEngine.Random.Range(0, 100) < attemptAmount * 15)
        {
            EnableAnimationGroup(goingUpAnimations, true);
        } else {
            EnableAnimationGroup(downAnimations, true);
        }
    }

    public void UppingDone()
    {
        attemptAmount = 0;
        EnableAnimationGroup(normalAnimations, true);
    }

    public void UpDone()
    {
        attemptAmount ++;
        if (UnityEngine.Random.Range(0, 100) < attemptAmount * 15)
        {
            EnableAnimationGroup(goingDownAnimation, true);
        } else {
            EnableAnimationGroup(normalAnimations, true);
        }
    }
}
