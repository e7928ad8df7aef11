/*
 * Lets JsonUtility read and write top-level JSON arrays by nesting the list under the "data" field
 * of Wrapper.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public static class JsonHelper
{
    //내부 배열을 갖는 for Json함수
    public static List<T> FromJson<T>(string json)
    {
        StringBuilder stringBuilder = new StringBuilder();

        // A bare array such as [1,2] becomes {"data":[1,2]}, the shape Wrapper maps onto.
        stringBuilder.Append("{\"data\":").Append(json).Append("}");

        json = stringBuilder.ToString();
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);

        return wrapper.data;
    }

    public static string ToJson<T>(List<T> dataList)
    {
        Wrapper<T> wrapper = new Wrapper<T>();

        wrapper.data = dataList;

        return JsonUtility.ToJson(wrapper);
    }

    /// <summary>
    /// With prettyPrint false the output matches the one-argument overload.
    /// </summary>
    public static string ToJson<T>(List<T> dataList, bool prettyPrint = false)
    {
        Wrapper<T> wrapper = new Wrapper<T>();

        wrapper.data = dataList;

        return JsonUtility.ToJson(wrapper, prettyPrint);
    }

    [System.Serializable]
    public class Wrapper<T>
    {
        public List<T> data;
    }
}
