using System;

[Serializable]
public class ChatData
{
    public string id;
    public string name;
    public int level;
    public string chat;
    /// <summary>
    /// Stored as text, not a DateTime, so no format is checked here.
    /// </summary>
    public string sendTime;

    public ChatData() { }

    public ChatData(string id, string name, int level, string chat, string sendTime)
    {
        this.id = id;
        this.name = name;
        this.level = level;
        this.chat = chat;
        this.sendTime = sendTime;
    }
}
