/*
 * Draws the camera's rendered frame through the assigned material as a full-screen pass, also in
 * edit mode, and Start disables the component when there is no usable material or shader.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class AddImageEffectToCamera : MonoBehaviour
{
    public Material material;

    void Start()
    {
        if (null == material || null == material.shader || !material.shader.isSupported)
        {
            enabled = false;
            return;
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, material);
    }
}
