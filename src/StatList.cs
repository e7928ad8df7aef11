/*
 * Holds one Stat per StatType index, all created in the constructor, so both stats and the
 * read-only indexer return a live Stat.
 */
using UnityEngine;

public class StatList
{
    public Stat[] stats = new Stat[StatType.Count];

    public StatList()
    {
        stats = new Stat[StatType.Count];
        for (int i = 0; i < StatType.Count; i++)
        {
            stats[i] = new Stat();
        }
    }
    public Stat this[int index]
    {
        get
        {
            return stats[index];
        }
        private set
        {
            stats[index] = value;
        }
    }
}
