/// <summary>
/// Base timed effect on an Entity. Each BuffUpdate call lowers the duration by one, and the buff
/// removes itself from the entity's Buffs when the duration reaches zero or the entity is dead.
/// Subclasses override apply, remove, Clone and EqualsBuff; the base EqualsBuff matches on base
/// duration alone.
/// </summary>
public class Buff
{
    protected float baseDuration;
    protected float duration; //버프의 지속시간 설정
    public float BaseDuration { set { baseDuration = value; } }

    public Buff(float duration)
    {
        this.baseDuration = duration;
        this.duration = baseDuration;
    }


    public virtual void BuffApply(Entity entity)
    {
        //pass
    }

    public virtual void BuffUpdate(Entity entity)
    {
        // A negative duration is never counted down, so such a buff only goes when something else
        // removes it.
        if (duration < 0)
            return;
        // Example: a duration of 10 reaches 0 on the tenth update, and the buff is removed then.
        duration -= 1.0f;
        if (duration <= 0 || entity.state == StateType.Dead)
        {
            BuffRemove(entity);
        }
    }

    public virtual void BuffRemove(Entity entity)
    {
        if (entity != null)
            entity.buffs.RemoveBuff(this);
    }

    public virtual bool TargetCheck(Entity entity)
    {
        return true;
    }

    public virtual Buff Clone()
    {
        return new Buff(baseDuration);
    }

    public virtual bool EqualsBuff(Buff otherBuff)
    {
        if (baseDuration == otherBuff.baseDuration)
        {
            return true;
        }
        return false;
    }
}
