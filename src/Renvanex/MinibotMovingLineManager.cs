/*
 * Stores minibot paths set in the inspector; the serializable wrapper lets Unity serialize an
 * array of MovingPoint lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Renvanex
{
    public class MinibotMovingLineManager : MonoBehaviour
    {
        [System.Serializable]
        public class MinirobotMovingLineData
        {
            public List<MovingPoint> minirobotMovingLine;
        }

        public MinirobotMovingLineData[] minirobotMovingLineData;
    }
}
