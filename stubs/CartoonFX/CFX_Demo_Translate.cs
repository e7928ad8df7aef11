// Stand-in for Cartoon FX's demo mover (CFX_Demo_Translate): a component the effect scripts only switch off.
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour { }
