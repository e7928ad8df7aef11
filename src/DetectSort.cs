/*
 * Compares two candidate targets by their x offset from a reference object, for use in sorting.
 */
using UnityEngine;

public static class DetectSort
{
    // 공격 대상 우선순위 정하기
    #region 공격대상 비교 조건식
    public static int CompareCondition(GameObject my, GameObject enemy1, GameObject enemy2)
    {
        // Example: my at x=5, enemies at x=2 and x=4 give d1=3 and d2=1, so the result is 1 and
        // enemy2 orders first.
        float d1 = my.transform.position.x - enemy1.transform.position.x;
        float d2 = my.transform.position.x - enemy2.transform.position.x;

        // Returns 0 on a tie.
        if (d1 > d2)
            return 1;

        if (d1 < d2)
            return -1;

        return 0;
    }
    #endregion
}
