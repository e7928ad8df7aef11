/// <summary>
/// Holds one star condition: its check type, threshold, pass flag and description. The constructor
/// starts it unchecked with empty text.
/// </summary>
public struct StarCheckData
{
    public string checkType;
    public float conditionValue;
    public bool check;
    public string conditionDesc;

    public StarCheckData(string checkType, float conditionValue)
    {
        this.checkType = checkType;
        this.conditionValue = conditionValue;
        this.check = false;
        this.conditionDesc = string.Empty;
    }
}
