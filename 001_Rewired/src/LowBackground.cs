/*
 * On Awake, sets the y position to 45 above minus half the pixel-perfect camera's reference
 * height. For example, a reference height of 360 gives a y of -135.
 */
using UnityEngine;
using UnityEngine.U2D;

public class Lowbackground : MonoBehaviour
{
    void Awake()
    {
        transform.position = new Vector3(transform.position.x, -Camera.main.GetComponent<PixelPerfectCamera>().refResolutionY / 2 + 45, transform.position.z);
    }
}
