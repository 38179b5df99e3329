/*
 * Runs the rendered image of this camera through a brightness material, and SetBrightness updates
 * that material's value.
 */
using UnityEngine;

public class PostProcessBrightnessControl : MonoBehaviour {
    public Material brightnessPostProcessMaterial;
    public float brightness = 1f;

    public void SetBrightness(float value) {
        brightness = value;
        // Only this call writes the value to the material, so editing the field directly has no
        // visible effect.
        brightnessPostProcessMaterial.SetFloat("_Brightness", brightness);
    }

    void OnRenderImage(RenderTexture src, RenderTexture dst) {
        Graphics.Blit(src, dst, brightnessPostProcessMaterial);
    }

}
