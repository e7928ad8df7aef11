/*
 * Unit that throws IrisCard projectiles, one per active card. After StartCombat records the start
 * time, DetectAction adds a card whenever the elapsed time passes 12 seconds times the current
 * count, up to four. Each new card sets the shared damage effect's damageBounsPersent to the card
 * count and records mission data. Attack then fires once from every active card, and only the
 * first of those projectiles carries the effect.
 */
using UnityEngine;

/// <summary>
/// Iris
/// </summary>
public class Iris : Unit
{
    public Transform[] cardPos;
    public Transform[] cards;

    private int cardAddCount;
    private float startTime;
    private float cardAddTime = 12f;

    private DamageEffect irisDamageEffect;

    protected override void OtherInit()
    {
        base.OtherInit();
        irisDamageEffect = new DamageEffect();
        attack = new ProjectileAttack("IrisCard", irisDamageEffect);
    }

    protected override void DetectAction()
    {
        base.DetectAction();
        if (cardAddCount < 4)
        {
            // With cardAddTime at 12, the first card comes on the first check after the start,
            // then the next ones at 12, 24 and 36 seconds.
            if (Time.time > startTime + cardAddTime * cardAddCount)
            {
                AddCard();
            }
        }
    }

    protected override void OtherUpdate()
    {
        base.OtherUpdate();
        for (int i = 0; i < cards.Length; i++)
        {
            if (cards[i].gameObject.activeSelf)
            {
                // Only z is synced to the unit, and only for cards that are active.
                cards[i].position = new Vector3(cards[i].position.x, cards[i].position.y, myTr.position.z);
            }
        }
    }

    public override void StartCombat()
    {
        base.StartCombat();
        startTime = Time.time;
    }

    private void AddCard()
    {
        cardAddCount++;
        // The bonus equals the card count, 1 through 4.
        irisDamageEffect.damageBounsPersent = cardAddCount;
        switch (cardAddCount)
        {
            case 1:
                cards[0].gameObject.SetActive(true);
                break;
            case 2:
                cards[1].gameObject.SetActive(true);
                break;
            case 3:
                cards[2].gameObject.SetActive(true);
                cards[2].SetParent(cardPos[2]);
                cards[2].localPosition = Vector2.zero;
                break;
            case 4:
                cards[3].gameObject.SetActive(true);
                cards[2].SetParent(cardPos[3]);
                cards[2].localPosition = Vector2.zero;
                break;
            default:
                break;
        }
        BattleDataMessage.AddMissionData("m_b_unitskill_" + entityID, 1);
    }

    protected override void Attack()
    {
        if (!string.IsNullOrEmpty(attackEventSound))
        {
            SoundManager.Instance.EffectSoundPlay(attackEventSound);
        }
        ProjectileAttack projectileAttack = (ProjectileAttack)attack;
        // With no cards yet, cardAddCount is 0 and this attack fires nothing.
        for (int i = 0; i < cardAddCount; i++)
        {
            projectileAttack.SetFirePos(cards[i]);
            // Only the first card's projectile applies irisDamageEffect; the rest fire with the
            // effect voided.
            if (i > 0)
            {
                projectileAttack.SetVoidEffect(true);
            }
            else
            {
                projectileAttack.SetVoidEffect(false);
            }
            attack.Attack(this, targetEntity);
        }
    }

    protected override void DeadState()
    {
        base.DeadState();
        // Hides every card once the unit enters its dead state.
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i].gameObject.SetActive(false);
        }
    }
}
