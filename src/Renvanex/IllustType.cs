namespace Renvanex
{
    /// <summary>
    /// Kind of main illustration, the first value of CharacterData.illust: 1 Spine, 2 texture.
    /// </summary>
    public enum IllustType
    {
        SPINE = 1,
        TEXTURE = 2
    }
}
