/*
 * Editor-creatable asset that holds UserData profiles as one serialized list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "UserDataList.asset", menuName = "Data/UserDataList")]
public class UserDataList : ScriptableObject
{
    public List<UserData> list;
}
