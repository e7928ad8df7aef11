/*
 * Holds a user's account record: an id, the device, OS and OS version strings, and the Apple and
 * Google login ids. The constructor copies all six values as given, nulls included.
 */
using System;
using UnityEngine;

[Serializable]
public class UserAccountData
{
    // 기기에서 발급하는 Id   
    public string id;
    public string device;
    public string os;
    public string osVersion;

    // 외부 로그인 Id
    public string appleId;
    public string googleId;

    public UserAccountData() { }
    public UserAccountData(string id, string device, string os, string osVersion, string appleId, string googleId) 
    {
        this.id = id;
        this.device = device;
        this.os = os;
        this.osVersion = osVersion;
        this.appleId = appleId;
        this.googleId = googleId;
    }
}
