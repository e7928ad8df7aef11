using System;

[Serializable]
public class NoticeData
{
    public int noticeId;
    /// <summary>
    /// Stored as text, not a DateTime, so no format is checked.
    /// </summary>
    public string getTime;
    public string title;
    public string contents;

    public NoticeData()
    {

    }

    public NoticeData(int noticeId, string getTime, string title, string contents)
    {
        this.noticeId = noticeId;
        this.getTime = getTime;
        this.title = title;
        this.contents = contents;
    }
}
