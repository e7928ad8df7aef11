using UnityEngine;

public class UnityCapture : MonoBehaviour
{
    /// <summary>
    /// Sets the path to persistentDataPath, then appends the file name, giving persistentDataPath followed by
    /// "/pic1.png".
    /// </summary>
    void Awake()
    {
        // 경로
        path = Application.persistentDataPath;
        path += "/pic1.png";
    }

    string path;
}
