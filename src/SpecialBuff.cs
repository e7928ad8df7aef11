/*
 * Base class for battle buff buttons. Each use spends one owned item or, without one, 30 gems,
 * then records the use and starts a 10-second cooldown shown by the sprite fill. The disabled
 * button collider doubles as the cooldown flag: Update counts down only while it is off, and
 * ReadyBuff turns it back on. Subclasses call base.UseBuffAction and act only when canUse is true.
 */
using Renvanex;
using System.Collections.Generic;
using UnityEngine;

public class SpecialBuff : MonoBehaviour
{
    int buffCount;
    int needDia;
    int cooldown;
    float curCooldown;
    float prevCooldown;
    protected bool canUse;
    public GameObject diaSprite;
    public BoxCollider buttonCollider;
    
    public UISprite buffSprite;
    public UILabel cooldownLabel;
    public UILabel valueLabel;
    public string buffId;

    protected virtual void Awake()
    {
        // 버프아이템 보유개수를 받는다.
        List<UserBuffData> tempList = GameData.userDataInfo.userBuffDataList;
        UserBuffData userBuffData;
        // The first entry matching buffId wins. With no match buffCount stays 0, so every use
        // costs gems.
        for (int i = 0; i < tempList.Count; ++i)
        {
            if (tempList[i].id == buffId)
            {
                userBuffData = tempList[i];
                buffCount = userBuffData.cnt;
                return;
            }
        }
    }

    protected virtual void Start()
    {
        // Cost and cooldown are set here, after Awake has loaded buffCount, and ReadyBuff then
        // shows the ready state.
        needDia = 30;
        cooldown = 10;
        curCooldown = 0;
        prevCooldown = 0;

        buttonCollider.enabled = false;
        ReadyBuff();
    }

    public virtual void UseBuffAction()
    {
        if (buffCount > 0)
        {
            --buffCount;
            canUse = true;
        }
        else
        {
            if (GameData.userDataInfo.userResourceData.gem >= needDia)
            {
                GameData.userDataInfo.userResourceData.gem -= needDia;
                canUse = true;
            }
            else
            {
                // Without items or enough gems, nothing is recorded and no cooldown starts.
                canUse = false;
                return;
            }

        }

        // 버프 사용 체크함. (서버)
        BuffDataManager.Instance.AddBuffUseData(buffId, 1);
        BattleDataMessage.AddMissionData("m_b_useBuffitem", 1);
        // UseBuffCount is static and shared by all buffs, so the third use of any buff hides the
        // whole buff panel.
        BattleSceneManager.UseBuffCount++;
        if (BattleSceneManager.UseBuffCount >= 3)
        {
            BattleUIMaster.Instance.buffRoot.gameObject.SetActive(false);
        }
        CooldownStart();
    }

    void CooldownStart()
    {
        buttonCollider.enabled = false;
        buffSprite.fillAmount = 1;
        valueLabel.gameObject.SetActive(false);
        diaSprite.SetActive(false);
        curCooldown = cooldown;
        prevCooldown = cooldown;
    }

    void ReadyBuff()
    {
        valueLabel.gameObject.SetActive(true);
        cooldownLabel.gameObject.SetActive(false);
        buttonCollider.enabled = true;
        // Owned items show their count over an empty fill; otherwise the gem icon shows with a
        // cost of 30 and a full fill.
        if (buffCount > 0)
        {
            buffSprite.fillAmount = 0;
            diaSprite.SetActive(false);
            valueLabel.text = string.Format("x{0}", buffCount.ToString());
        }
        else
        {
            buffSprite.fillAmount = 1;
            diaSprite.SetActive(true);
            valueLabel.text = string.Format("x{0}", needDia.ToString());
        }
    }

    protected virtual void Update()
    {
        if (buttonCollider.enabled)
        {
            return;
        }
        curCooldown -= Time.deltaTime;
        // The fill drains from 1 to 0 because 0.1 is 1 / cooldown; for example, 4 s left gives
        // 0.4.
        buffSprite.fillAmount = curCooldown * 0.1f;

        // 쿨다운 끝
        if (curCooldown <= 0)
        {
            ReadyBuff();
        }
    }
}
