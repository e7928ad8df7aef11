/*
 * Holds references to the special buffs and four buttons; its only method writes the given buff
 * index to the debug log.
 */
using UnityEngine;

public class SpecialBuffManager : MonoBehaviour
{
    public SpecialBuff[] specialBuffs;

    public UIButton buff1Btn;
    public UIButton buff2Btn;
    public UIButton buff3Btn;
    public UIButton buff4Btn;

    public void SpecialBuffActionA(int buffIndex)
    {
        Debug.Log("SpecialBuff Use :" + buffIndex);
    }
}
