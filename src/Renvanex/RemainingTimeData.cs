using System;
using UnityEngine;

namespace Renvanex
{
    /// <summary>
    /// Serializable so Unity can fill the public fields.
    /// </summary>
    [System.Serializable]
    public class RemainingTimeData
    {
        public int index;//남은 카운트
        public int timeValue;//남은 시간
    }
}
