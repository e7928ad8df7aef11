/// <summary>
/// Holds a skill's name and description as public fields.
/// </summary>
public class Skill
{
    public string skillName;
    public string skillDesc;

    public Skill(string skillName, string skillDesc)
    {
        this.skillName = skillName;
        this.skillDesc = skillDesc;
    }

}
