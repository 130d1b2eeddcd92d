/*
 * Lets the game render at a reduced resolution. When the slider is below 1 and the screen is
 * taller than 480 pixels, the camera draws into a smaller RenderTexture, which a quad sized to the
 * screen aspect displays through the material; otherwise the camera renders straight to the screen
 * and the quad is hidden. Change rebuilds only when the slider differs from the cached static
 * value and reports whether it did.
 */
using UnityEngine;

[System.Serializable]
public class ChangeResolution : MonoBehaviour
{
    [System.NonSerialized]
    private static RenderTexture renderTexture;
    public Material material;
    [System.NonSerialized]
    public static float resolution = -1;
    public GameObject quad;
    public Camera cam;
    [System.NonSerialized]
    public static ChangeResolution instance;

    public virtual void OnEnable()
    {
        instance = this;
        // Clearing the cache forces Change to apply the current setting on every enable.
        resolution = -1;
        Change();
    }

    public static bool Change()
    {
        // Relies on instance, so OnEnable must have run before this is called from elsewhere.
        if (MUI_data.GetFloat(eSlider.slResolution) != resolution)
        {
            resolution = MUI_data.GetFloat(eSlider.slResolution);
            if (!(resolution >= 1) && Screen.height>480)
            {
                if (renderTexture)
                {
                    renderTexture.Release();
                    Destroy(renderTexture);
                }
                // Maps the slider to half to full size: slider 0 gives 0.5, so a 1920x1080 screen
                // renders at 960x540.
                float scale = 0.5f * (1 + resolution);
                renderTexture = new RenderTexture((int)(Screen.width * scale), (int)(Screen.height * scale), 24);
                instance.material.SetTexture("_MainTex", renderTexture);
                instance.cam.targetTexture = renderTexture;
                instance.cam.clearFlags = CameraClearFlags.SolidColor;
                instance.quad.SetActive(true);
                Vector3 quadScale = instance.quad.transform.localScale;
                quadScale.y = 10;
                instance.quad.transform.localScale = quadScale;
                quadScale = instance.quad.transform.localScale;
                quadScale.x = 10f * Screen.width / Screen.height;
                instance.quad.transform.localScale = quadScale;
            }
            else
            {
                instance.cam.targetTexture = null;
                instance.cam.clearFlags = CameraClearFlags.Depth;
                instance.quad.SetActive(false);
                if (renderTexture)
                {
                    renderTexture.Release();
                    Destroy(renderTexture);
                }
            }
            return true;
        }
        return false;
    }

    public static string GetResolutionText()
    {
        int sw = Screen.width;
        int sh = Screen.height;
        // Uses the same condition and scale as Change, so the text matches the texture size.
        float scale = !(resolution >= 1) && Screen.height > 480 ? 0.5f * (1 + resolution) : 1;

        sw = (int)(sw * scale);
        sh = (int)(sh * scale);
        return "" + sw + "x" + sh;
    }
}
