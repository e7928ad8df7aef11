// Stand-in for the RotaryHeart SerializableDictionary plugin: a Dictionary that Unity could serialize, and its inspector attribute.
using System;
using System.Collections.Generic;

namespace RotaryHeart.Lib.SerializableDictionary
{
    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue> { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class DrawKeyAsPropertyAttribute : Attribute { }
}
