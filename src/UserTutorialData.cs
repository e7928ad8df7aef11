/*
 * Records whether one tutorial id has progressed; both constructor arguments are optional, so new
 * UserTutorialData() also works and sets progressedValue to false.
 */
using System;
using UnityEngine;

[Serializable]
public class UserTutorialData
{
    public string tutorialId;
    public bool progressedValue;

    public UserTutorialData(string _tutorialId = "", bool _progressValue = false) 
    {
        this.tutorialId = _tutorialId;
        this.progressedValue = _progressValue;
    }
}
