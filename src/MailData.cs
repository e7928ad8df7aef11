using System;

/// <summary>
/// One mail carries a single reward of one type, id and count; sendTime is text, not a DateTime.
/// </summary>
[Serializable]
public class MailData
{
    public int mailId;
    public REWARD_TYPE rewardType;
    public string rewardId;
    public int rewardCnt;
    public string sendTime;
    public string title;
    public string contents;
    public string sender;

    public MailData() { }

    public MailData(int mailId, REWARD_TYPE rewardType, string rewardId, int rewardCnt, string sendTime, string title, string contents, string sender)
    {
        this.mailId = mailId;
        this.rewardType = rewardType;
        this.rewardId = rewardId;
        this.rewardCnt = rewardCnt;
        this.sendTime = sendTime;
        this.title = title;
        this.contents = contents;
        this.sender = sender;
    }
}
