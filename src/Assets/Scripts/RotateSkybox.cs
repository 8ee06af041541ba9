using UnityEngine;

public class RotateSkybox : MonoBehaviour
{
    public float rotationSpeed = 0.1f;
    public float startRotation = 200.0f;

    // Update is called once per frame
    void Update()
    {
        // The angle comes from absolute time: 200 at start, plus 0.1 per second, so it never
        // drifts.
        RenderSettings.skybox.SetFloat("_Rotation", startRotation + Time.time * rotationSpeed);

        // make godrays follow skybox
        RenderSettings.sun.gameObject.transform.Rotate(-Vector3.up * Time.deltaTime * rotationSpeed, Space.World);
    }
}
