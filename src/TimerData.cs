using UnityEngine;

/// <summary>
/// The times are kept as strings, so whatever reads them has to parse them in the same format they
/// were written in.
/// </summary>
[System.Serializable]
public class TimerData
{
    public string timerId;          // 타이머 id
    public string startTime;        // 측정 시작 시간
    public string endTime;          // 측정 종료 시간
    /// <summary>
    /// Stored on its own field, apart from startTime and endTime.
    /// </summary>
    public int executeTime;         // 측정 수행 시간

    public TimerData() {}

    public TimerData(string timerId, string startTime, string endTime, int executeTime) 
    {
        this.timerId = timerId;
        this.startTime = startTime;
        this.endTime = endTime;
        this.executeTime = executeTime;
    }
}
