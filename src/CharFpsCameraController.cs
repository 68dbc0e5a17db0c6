/*
 * Applies mouse or stick look to the owning player. RotateX turns the transform around Y by the
 * input times sensitivity. RotateY accumulates pitch, clamps it to the GameVariables limits and
 * writes it as a negated X Euler angle. On peers that do not own the player the component disables
 * itself, and on the object named "PlayerCamera" it also switches off every child camera, so only
 * the local player's view renders.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/FpsCameraController")]

public class CharFpsCameraController : MonoBehaviour
{
    public float sensitivityX;
    public float sensitivityY;

    float minimumY;
    float maximumY;

    float rotationY;

    void Start()
    {
        if (networkView.isMine)
        {
            minimumY = GameVariables.minimumY;
            maximumY = GameVariables.maximumY;

            sensitivityX = GameVariables.sensitivity;
            sensitivityY = GameVariables.sensitivity;

            rotationY = 0;
        }

        else
        {
            if (this.name == "PlayerCamera")
            {
                Camera[] cameras = GetComponentsInChildren<Camera>();

                foreach (Camera c in cameras)
                {
                    c.enabled = false;
                }
            }

            enabled = false;
        }
    }

    public void RotateX(float xAxis)
    {

        transform.Rotate(0, xAxis * sensitivityX, 0);

    }

    public void RotateY(float yAxis)
    {
        // Pitch is accumulated in its own field and clamped before it is written, so the limits
        // apply to the running total rather than to transform angles that wrap between 0 and 360.
        rotationY += yAxis * sensitivityY;
        rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

        transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
    }
}
