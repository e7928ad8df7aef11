using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a click animation at each tap, offset from the pointer, and hides it 0.5 s after the
/// latest tap.
/// </summary>
public class MouseButton : MonoBehaviour
{
    public Camera clickCamera;
    public Animator click;

    private IEnumerator waite;

    void Start()
    {
        click.gameObject.SetActive(false);
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (waite != null)
            {
                // Cancel the running timer so a rapid second tap gets its own full 0.5 s before
                // hiding.
                StopCoroutine(waite);
            }

            waite = Waite();
            StartCoroutine(waite);

            click.gameObject.SetActive(true);
            click.CrossFade("Click", 0);

            // z 10 places the world point 10 units in front of the camera.
            Vector3 mousePosi = clickCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10f));
            mousePosi.x += 0.38f;
            mousePosi.y -= 0.5f;

            click.transform.position = mousePosi;
        }
    }

    IEnumerator Waite()
    {
        yield return new WaitForSeconds(0.5f);

        click.gameObject.SetActive(false);
    }
}
