using System;
using UnityEngine;

namespace Renvanex
{
    /// <summary>
    /// Serializable so Unity can fill the public fields.
    /// </summary>
    [System.Serializable]
    public class RewardResourceData
    {
        public string resourceType;//GEM, COIN
        public int changeAmount;//변경 수치
        public int currentAmount;//현재 수치
    }
}
