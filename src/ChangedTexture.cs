/*
 * Chooses this object's texture or material at start. When a keyboard is available, a
 * keyboard-specific texture or material takes precedence. Otherwise the first localised texture,
 * and failing that the first localised material, whose name suffix after the last underscore
 * matches the current language ignoring case is used; if nothing matches, the renderer is left
 * unchanged.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ChangedTexture : MonoBehaviour
{
    public Texture[] localizedTextures;
    public Material[] localizedMaterials;

    public Texture keyboardAvailableTexture;
    public Material keyboardAvailableMaterial;

    public virtual void Start()
    {
        if (keyboardAvailableTexture != null && Platform.keyboardAvailable)
        {
            GetComponent<Renderer>().material.mainTexture = keyboardAvailableTexture;
        }
        else if (keyboardAvailableMaterial != null && Platform.keyboardAvailable)
            GetComponent<Renderer>().material = keyboardAvailableMaterial;
        else
        {
            int i;
            int underscore;
            string tex_language;
            if (localizedTextures != null && localizedTextures.Length > 0)
            {
                for (i = 0; i < localizedTextures.Length; i++)
                {
                    // For example, a texture named title_de has the suffix de; names without an
                    // underscore are skipped.
                    underscore = localizedTextures[i].name.LastIndexOf("_".ToCharArray()[0]);
                    if (underscore < 0) continue;
                    tex_language = localizedTextures[i].name.Substring(underscore + 1);

                    if (String.Equals(tex_language, Trl.GetLanguage(), StringComparison.OrdinalIgnoreCase))
                    {
                        GetComponent<Renderer>().material.mainTexture = localizedTextures[i];
                        // Returning here means a matching texture takes precedence over the
                        // material list.
                        return;
                    }
                }
            }
            if (localizedMaterials != null && localizedMaterials.Length > 0)
            {
                for (i = 0; i < localizedMaterials.Length; i++)
                {
                    underscore = localizedMaterials[i].name.LastIndexOf("_".ToCharArray()[0]);
                    if (underscore < 0) continue;
                    tex_language = localizedMaterials[i].name.Substring(underscore + 1);

                    if (String.Equals(tex_language, Trl.GetLanguage(), StringComparison.OrdinalIgnoreCase))
                    {
                        GetComponent<Renderer>().material = localizedMaterials[i];
                        break;
                    }
                }
            }
        }
    }
}
