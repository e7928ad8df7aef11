using UnityEngine;

public class UnityCapture : MonoBehaviour
{
    /// <summary>
    /// Appends the file name to the initializer's value, giving persistentDataPath followed by
    /// "/pic1.png".
    /// </summary>
    void Awake()
    {
        // 경로
        path += "/pic1.png";
    }

    string path = Application.persistentDataPath;
}
