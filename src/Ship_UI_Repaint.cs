/*
 * Runs a ship repaint screen. It copies a manifest's custom colours into a working array and lets
 * the player choose a part (hull deck, hull, rim, side, rig mast, boom, sails) and a colour for
 * it. Each change is previewed on the ship and priced against the starting colours. OnEnable loads
 * the current ship through SetManifest; when premium customisation is on, it also prepares the
 * player's saved custom swatches, the RGB sliders, the brightness gradient and the hue palette.
 * Every pick writes into colors, pushes the array to the ship and reprices. OnRepaint charges gold
 * and stores the colours in the manifest, while OnDisable puts initialColors back if changes are
 * still unpaid.
 */
using System;
using UnityEngine;

[Serializable]
public class Ship_UI_Repaint : MonoBehaviour
{
    public TextMesh titleText;
    public TextMesh typeText;
    public TextMesh priceText;
    public GameObject buttonRepaint;
    public GameObject buttonClose;
    /// <summary>
    /// Preset swatches. Only as many as the current part's material or colour list has are shown,
    /// capped at this array's length, and the rest are hidden through their parent objects.
    /// </summary>
    public Ship_UI_Repaint_Color[] colorButtons;
    public Material[] hullMaterials;
    public Material[] rigMaterials;
    public Color[] sailColors;
    public GameObject[] customizeModeShowItems;
    public GameObject[] customizeModeHideItems;
    /// <summary>
    /// Slot i here is paired with the player's customised colour slot i, both when painting and
    /// when editing.
    /// </summary>
    public Ship_UI_Repaint_Color[] colorCustomizedButtons;
    /// <summary>
    /// Its length sets how many customised colour slots the player keeps, and it supplies the
    /// values for slots that are missing.
    /// </summary>
    public Color[] defaultCustomizedColors;
    public MUI_Slider customizeRSlider;
    public GameObject customizeRColor;
    public MUI_Slider customizeGSlider;
    public GameObject customizeGColor;
    public MUI_Slider customizeBSlider;
    public GameObject customizeBColor;
    public GameObject currCustomButtonSelection;
    public GameObject customizeGradientColor;
    public GameObject customizeGradientMarker;
    public GameObject customizePaletteColor;
    private string startInputName;
    private Manifest m;
    /// <summary>
    /// Paired with currColorIndex: Hull uses 1 to 4, Rig uses 2 or 4, and Sails uses -1.
    /// GetManifestColorIndexFromType turns the pair into a slot in colors.
    /// </summary>
    private RepaintColorType currType;
    private int currColorIndex;
    private int currPrice;
    /// <summary>
    /// Recomputed by UpdatePrice. While it is above zero, OnRepaint can charge and OnDisable
    /// reverts the preview.
    /// </summary>
    private int changedColorsCnt;
    /// <summary>
    /// The player's customised colour slot being edited by the sliders, gradient and palette.
    /// </summary>
    private int currCustomizeIndex;
    /// <summary>
    /// The edited colour scaled so its brightest channel is 1. It is the full-brightness end of the
    /// gradient picker.
    /// </summary>
    private Color currCustomizeFullColorForGradient;
    private Color currCustomizeColorForGradient;
    /// <summary>
    /// Built once on first enable, then reused.
    /// </summary>
    private Texture2D customizePaletteTexture;
    [NonSerialized]
    [HideInInspector]
    public Color[] colors;
    [NonSerialized]
    [HideInInspector]
    public Color[] initialColors;

    public virtual bool IsCustomizeModeEnabled() => Player.special.HasPremiumCustomization();

    public virtual void OnEnable()
    {
        int i;
        i = 0;
        // Runs before SetManifest because SetManifest calls UpdateColorButtons, which reads the
        // player's customised colours in this mode.
        if (IsCustomizeModeEnabled())
            InitPlayerCustomizedColors();
        i = 0;
        for (; i < customizeModeShowItems.Length; i++)
            customizeModeShowItems[i].SetActive(IsCustomizeModeEnabled());
        i = 0;
        for (; i < customizeModeHideItems.Length; i++)
            customizeModeHideItems[i].SetActive(!IsCustomizeModeEnabled());
        SetManifest(ShipControl.GetShip().manifest);
        if (IsCustomizeModeEnabled())
            UpdateCustomizeSliders(true);
        // The texture size depends on the camera and screen at this moment, so it is created once
        // and assigned to the palette material.
        if (!(bool)customizePaletteTexture)
        {
            customizePaletteTexture = CreateCustomizePaletteTexture();
            customizePaletteColor.renderer.material.mainTexture = customizePaletteTexture;
        }
    }

    public virtual void OnDisable()
    {
        // Reverts the unpaid preview on the ship. After a paid repaint the count is zero, so the
        // new colours stay.
        if (changedColorsCnt > 0 && (bool)m.ship && initialColors != null)
            m.ship.SetCustomColors(initialColors);
    }

    public virtual void SetManifest(Manifest mi)
    {
        int i;
        i = 0;
        m = mi;
        if (m == null)
            return;
        ShipControl.SelectShip(m.ship);
        // Copied into a fresh array so that edits do not touch the manifest until OnRepaint.
        // Without custom colours it uses the ship's current colours, or else seven default Color
        // values.
        if (m.customColors != null)
        {
            colors = new Color[m.customColors.Length];
            i = 0;
            for (; i < colors.Length; i++)
            {
                colors[i] = m.customColors[i];
            }
        }
        else if ((bool)m.ship)
            colors = m.ship.GetCustomColors();
        else
            colors = new Color[7];
        // Snapshot with the same length as colors, which UpdatePrice relies on when it compares
        // them slot by slot.
        initialColors = new Color[colors.Length];
        i = 0;
        for (; i < colors.Length; i++)
        {
            initialColors[i] = colors[i];
        }
        currPrice = 0;
        changedColorsCnt = 0;
        titleText.text = m.myName;
        // Every load starts on the hull deck part.
        currType = RepaintColorType.Hull;
        currColorIndex = 1;
        UpdateColorButtons();
        UpdateTypeName();
        UpdatePrice();
    }

    public virtual void UpdateColorButtons()
    {
        int count;
        count = 0;
        if (currType == RepaintColorType.Hull)
            count = hullMaterials.Length;
        else if (currType == RepaintColorType.Rig)
            count = rigMaterials.Length;
        else
            count = sailColors.Length;
        // Prevents indexing past colorButtons when a material or colour list is longer than the
        // number of swatches.
        if (count > colorButtons.Length)
            count = colorButtons.Length;
        int i = 0;
        for (; i < count; i++)
        {
            if (currType == RepaintColorType.Hull)
                colorButtons[i].SetType(currType, hullMaterials[i], currColorIndex, new Color(0, 0, 0), false);
            else if (currType == RepaintColorType.Rig)
                colorButtons[i].SetType(currType, rigMaterials[i], currColorIndex, new Color(0, 0, 0), false);
            else
                colorButtons[i].SetType(currType, null, currColorIndex, sailColors[i], false);
            colorButtons[i].transform.parent.gameObject.SetActive(true);
        }
        // i continues from count, so only the unused swatches are hidden.
        for (; i < colorButtons.Length; i++)
            colorButtons[i].transform.parent.gameObject.SetActive(false);
        if (IsCustomizeModeEnabled())
        {
            i = 0;
            for (; i < colorCustomizedButtons.Length; i++)
                colorCustomizedButtons[i].SetType(currType, null, currColorIndex, Player.GetCustomizedShipColor(i), true);
        }
    }

    public virtual void UpdateTypeName()
    {
        // Hull indices 1 to 4 label deck, hull, rim and side. Rig only labels 2 (mast) and 4
        // (boom), matching the values OnNextColorType and OnPrevColorType produce.
        switch (currType)
        {
            case RepaintColorType.Hull:
                {
                    switch (currColorIndex)
                    {
                        case 1:
                            typeText.text = Trl.Get("tRepaintPartDeck");
                            break;
                        case 2:
                            typeText.text = Trl.Get("tRepaintPartHull");
                            break;
                        case 3:
                            typeText.text = Trl.Get("tRepaintPartRim");
                            break;
                        case 4:
                            typeText.text = Trl.Get("tRepaintPartSide");
                            break;
                    }
                    break;
                }

            case RepaintColorType.Rig:
                {
                    switch (currColorIndex)
                    {
                        case 2:
                            typeText.text = Trl.Get("tRepaintPartMast");
                            break;
                        case 4:
                            typeText.text = Trl.Get("tRepaintPartBoom");
                            break;
                    }
                    break;
                }

            case RepaintColorType.Sails:
                typeText.text = Trl.Get("tRepaintPartSails");
                break;
        }
    }

    public virtual void UpdatePrice()
    {
        changedColorsCnt = 0;
        // Counts the slots that differ from the snapshot. For example, painting the deck and then
        // painting it back counts as zero.
        for (int i = 0; i < colors.Length; i++)
            if (colors[i] != initialColors[i])
                changedColorsCnt++;
        // Customisation mode makes repaints free. With no ship, currPrice keeps its previous
        // value.
        if ((bool)m.ship)
            if (IsCustomizeModeEnabled())
                currPrice = 0;
            else
                currPrice = m.ship.GetRepaintShipPrice(initialColors, colors);
        priceText.text = Trl.Get("tPrice") + ": " + currPrice;
        // The repaint button is enabled only when the player's gold covers the price, including a
        // price of zero.
        buttonRepaint.SendMessage("SetEnabled", Player.GetGold() >= currPrice);
    }

    public virtual void UpdateColorsInShip()
    {
        if ((bool)m.ship)
            m.ship.SetCustomColors(colors);
    }

    /// <summary>
    /// Hull index 1 to 4 maps to slots 0 to 3. For Rig, index 2 maps to slot 4 and any other index
    /// to slot 5. Sails map to slot 6. For example, (Rig, 4) gives 5 and (Hull, 3) gives 2.
    /// </summary>
    public static int GetManifestColorIndexFromType(RepaintColorType type, int colorIndex) => type != RepaintColorType.Hull ? type != RepaintColorType.Rig ? 6 : colorIndex != 2 ? 5 : 4 : colorIndex - 1;

    /// <summary>
    /// Steps through the cycle Hull 1, 2, 3, 4, Rig 2, Rig 4, Sails, then back to Hull 1.
    /// </summary>
    public virtual void OnNextColorType()
    {
        if (currType == RepaintColorType.Hull)
            if (currColorIndex < 4)
                currColorIndex++;
            else
            {
                currType = RepaintColorType.Rig;
                currColorIndex = 2;
            }
        else if (currType == RepaintColorType.Rig)
            if (currColorIndex == 2)
                currColorIndex = 4;
            else
            {
                currType = RepaintColorType.Sails;
                currColorIndex = -1;
            }
        else
        {
            currType = RepaintColorType.Hull;
            currColorIndex = 1;
        }
        UpdateColorButtons();
        UpdateTypeName();
    }

    /// <summary>
    /// Walks the same cycle in reverse: Hull 1 goes to Sails, and Sails goes to Rig 4.
    /// </summary>
    public virtual void OnPrevColorType()
    {
        if (currType == RepaintColorType.Hull)
            if (currColorIndex > 1)
                currColorIndex--;
            else
            {
                currType = RepaintColorType.Sails;
                currColorIndex = -1;
            }
        else if (currType == RepaintColorType.Rig)
            if (currColorIndex == 4)
                currColorIndex = 2;
            else
            {
                currType = RepaintColorType.Hull;
                currColorIndex = 4;
            }
        else
        {
            currType = RepaintColorType.Rig;
            currColorIndex = 4;
        }
        UpdateColorButtons();
        UpdateTypeName();
    }

    public virtual void OnSetColor(GameObject obj)
    {
        // The new colour is read from the clicked swatch's material, including its alpha.
        colors[GetManifestColorIndexFromType(currType, currColorIndex)] = obj.renderer.material.color;
        BroadcastMessage("OnSetSelectedColor");
        UpdateColorsInShip();
        UpdatePrice();
    }

    public virtual void OnSetCustomizedColor(GameObject obj)
    {
        // Only objects carrying a Ship_UI_Repaint_Color change the slot. The swatch refresh,
        // preview and reprice still run for any object.
        if ((bool)obj.GetComponent(typeof(Ship_UI_Repaint_Color)))
        {
            colors[GetManifestColorIndexFromType(currType, currColorIndex)] = obj.renderer.material.color;
        }
        BroadcastMessage("OnSetSelectedColor");
        UpdateColorsInShip();
        UpdatePrice();
    }

    public virtual void OnRepaint()
    {
        // The price is checked again here because gold may have changed since the button state was
        // set.
        if (changedColorsCnt > 0 && Player.GetGold() >= currPrice)
        {
            Player.AddGold(-currPrice);
            m.SetCustomColors(colors);
            Player.RaiseChangesCounter();
            // Cleared before the close click so that OnDisable no longer restores initialColors
            // over the colours just paid for.
            changedColorsCnt = 0;
        }
        buttonClose.SendMessage("Click");
    }

    public virtual void InitPlayerCustomizedColors()
    {
        int i;
        i = 0;
        if (!IsCustomizeModeEnabled())
            return;
        // With no saved colours, every slot takes its default.
        if (Player.customizedShipColors == null)
        {
            Player.customizedShipColors = new Color[defaultCustomizedColors.Length];
            i = 0;
            for (; i < Player.customizedShipColors.Length; i++)
            {
                Player.customizedShipColors[i] = defaultCustomizedColors[i];
            }
        }
        else if (Player.customizedShipColors.Length != defaultCustomizedColors.Length)
        {
            // This local colors hides the field of the same name and holds only the old player
            // array.
            Color[] colors = Player.customizedShipColors;
            Player.customizedShipColors = new Color[defaultCustomizedColors.Length];
            i = 0;
            for (; i < Player.customizedShipColors.Length; i++)
                if (i < colors.Length)
                {
                    Player.customizedShipColors[i] = colors[i];
                }
                else
                {
                    Player.customizedShipColors[i] = defaultCustomizedColors[i];
                }
        }
    }

    public virtual void OnSetCustomColor(GameObject obj)
    {
        // Selects the slot of the clicked customised button and moves the selection frame over it
        // in x and y, keeping its z. If no button matches, the current slot stays and still
        // receives the clicked colour.
        for (int i = 0; i < colorCustomizedButtons.Length; i++)
            if (obj == colorCustomizedButtons[i].gameObject)
            {
                currCustomizeIndex = i;
                Vector3 _position = currCustomButtonSelection.transform.position;
                _position.x = colorCustomizedButtons[i].transform.position.x;
                _position.y = colorCustomizedButtons[i].transform.position.y;
                currCustomButtonSelection.transform.position = _position;
            }
        SetCurrCustomColor(obj.renderer.material.color, true);
    }

    public virtual void SetCurrCustomColor(Color color, bool setGradientTex)
    {
        // Saves into the player's slot first, because UpdateCustomizeSliders and the texture
        // update read the colour back from there.
        Player.SetCustomizedShipColor(currCustomizeIndex, color);
        colorCustomizedButtons[currCustomizeIndex].SetType(currType, null, currColorIndex, color, true);
        UpdateCustomizeSliders(setGradientTex);
        // Keeps the alpha of the part's existing slot, so editing changes only red, green and
        // blue.
        color.a = colors[GetManifestColorIndexFromType(currType, currColorIndex)].a;
        colors[GetManifestColorIndexFromType(currType, currColorIndex)] = color;
        BroadcastMessage("OnSetSelectedColor");
        UpdateColorsInShip();
        UpdatePrice();
    }

    public virtual void UpdateCustomizeSliders(bool setGradientTex)
    {
        if (!IsCustomizeModeEnabled())
            return;
        Color customizedShipColor = Player.GetCustomizedShipColor(currCustomizeIndex);
        customizeRSlider.SetCustomVal(customizedShipColor.r);
        customizeGSlider.SetCustomVal(customizedShipColor.g);
        customizeBSlider.SetCustomVal(customizedShipColor.b);
        // The same handler is set again on each call, so all three sliders route to
        // OnCustomColorSliderChanged.
        customizeRSlider.SetValChangedCallback(new Action<MUI_Slider, float>(OnCustomColorSliderChanged));
        customizeGSlider.SetValChangedCallback(new Action<MUI_Slider, float>(OnCustomColorSliderChanged));
        customizeBSlider.SetValChangedCallback(new Action<MUI_Slider, float>(OnCustomColorSliderChanged));
        UpdateCustomizeSlidersTexture(setGradientTex);
        if (setGradientTex)
        {
            float maxComponent = Mathf.Max(currCustomizeColorForGradient.r, Mathf.Max(currCustomizeColorForGradient.g, currCustomizeColorForGradient.b));
            Vector3 _localPosition = customizeGradientMarker.transform.localPosition;
            // The marker stays centred horizontally, which is the halfway point between white tint
            // and full colour.
            _localPosition.x = 0.5f;
            // The marker height tracks the brightest channel, so the gradient value y equals
            // max(r,g,b). Near-black colours sit at the bottom, local y -0.5.
            if (!(maxComponent <= 0.001f))
                _localPosition.y = -0.5f + maxComponent;
            else
                _localPosition.y = -0.5f;
            customizeGradientMarker.transform.localPosition = _localPosition;
        }
    }

    public virtual void UpdateCustomizeSlidersTexture(bool setGradientTex)
    {
        Color customizedShipColor = Player.GetCustomizedShipColor(currCustomizeIndex);
        // Each track starts at the colour with its own channel at zero and adds that channel along
        // the track. The track therefore previews the colour as that one channel goes from 0 to 1.
        customizeRColor.renderer.material.SetColor("_ColorStart", new Color(0, customizedShipColor.g, customizedShipColor.b));
        customizeRColor.renderer.material.SetColor("_ColorDelta", new Color(1f, 0, 0));
        customizeGColor.renderer.material.SetColor("_ColorStart", new Color(customizedShipColor.r, 0, customizedShipColor.b));
        customizeGColor.renderer.material.SetColor("_ColorDelta", new Color(0, 1f, 0));
        customizeBColor.renderer.material.SetColor("_ColorStart", new Color(customizedShipColor.r, customizedShipColor.g, 0));
        customizeBColor.renderer.material.SetColor("_ColorDelta", new Color(0, 0, 1f));
        // Clicks on the gradient pass false, so the gradient keeps its base colour while the
        // player picks from it.
        if (setGradientTex)
        {
            currCustomizeColorForGradient = customizedShipColor;
            currCustomizeFullColorForGradient = GetFullColorForGradient(customizedShipColor);
            customizeGradientColor.renderer.material.SetColor("_ColorFull", currCustomizeFullColorForGradient);
        }
    }

    public virtual Color GetFullColorForGradient(Color customColor)
    {
        Color ret = customColor;
        float maxComponent = Mathf.Max(ret.r, Mathf.Max(ret.g, ret.b));
        // Divides every component, alpha included, by the largest RGB channel. For example, (0.2,
        // 0.4, 0.1) becomes (0.5, 1, 0.25). Near-black input is returned unchanged to avoid
        // dividing by about zero.
        if (!(maxComponent <= 0.001f))
            ret /= maxComponent;
        return ret;
    }

    public virtual void OnCustomColorSliderChanged(MUI_Slider slider, float val)
    {
        Color customizedShipColor = Player.GetCustomizedShipColor(currCustomizeIndex);
        // Replaces only the channel of the slider that moved. The other two keep the player's
        // saved values.
        if (slider == customizeRSlider)
            customizedShipColor.r = val;
        else if (slider == customizeGSlider)
            customizedShipColor.g = val;
        else if (slider == customizeBSlider)
            customizedShipColor.b = val;
        SetCurrCustomColor(customizedShipColor, true);
    }

    public virtual void OnClickCustomizedGradientColor()
    {
        Vector3 _position = customizeGradientMarker.transform.position;
        _position.x = MUI_Input.hitPointMUI.x;
        _position.y = MUI_Input.hitPointMUI.y;
        customizeGradientMarker.transform.position = _position;
        // Local coordinates on the quad run from -0.5 to 0.5, and shifting by 0.5 gives a 0 to 1
        // range.
        float x = Mathf.Clamp(customizeGradientMarker.transform.localPosition.x + 0.5f, 0, 1f);
        float y = Mathf.Clamp(customizeGradientMarker.transform.localPosition.y + 0.5f, 0, 1f);
        // y scales brightness and x moves from white tint (x = 0) to full colour (x = 1). For
        // example, full (1, 0.5, 0) with x = 0.5 and y = 0.8 gives (0.8, 0.4, 0) + (0, 0.5, 1) ×
        // 0.4, which is (0.8, 0.6, 0.4).
        Color color = currCustomizeFullColorForGradient * y + (new Color(1f, 1f, 1f, 1f) - currCustomizeFullColorForGradient) * y * (1 - x);
        SetCurrCustomColor(color, false);
    }

    public virtual Texture2D CreateCustomizePaletteTexture()
    {
        // The orthographic size is half the view height in world units. For example, scale 2, size
        // 5 and a 1000-pixel screen give 2 / 5 × 1000 / 2 = 200 pixels.
        int width = (int)(customizePaletteColor.transform.lossyScale.x / Camera.main.orthographicSize * Screen.height / 2f);
        int height = (int)(customizePaletteColor.transform.lossyScale.y / Camera.main.orthographicSize * Screen.height / 2f);
        // Rounds up to an even number, so 201 becomes 202.
        width = (width + 1) / 2 * 2;
        height = (height + 1) / 2 * 2;
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
        if (!(bool)texture) return null;
        Color[] px = texture.GetPixels();
        for (int i = 0; i < width; i++)
        {
            int red = 0;
            int green = 0;
            int blue = 0;
            // Splits the width into six hue bands (red to yellow, green, cyan, blue, magenta, back
            // to red), each ramping one channel. Where width is not a multiple of 6, the last
            // columns give band 6 and stay black.
            int band = i / (width / 6);
            if (band == 0)
            {
                red = 255;
                green = (int)(255 * (i / (width / 6f)));
                blue = 0;
            }
            else if (band == 1)
            {
                red = (int)(255 - 255 * ((i - width / 6f) / (width / 6f)));
                green = 255;
                blue = 0;
            }
            else if (band == 2)
            {
                red = 0;
                green = 255;
                blue = (int)(255 * ((i - width / 6f * 2) / (width / 6f)));
            }
            else if (band == 3)
            {
                red = 0;
                green = (int)(255 - 255 * ((i - width / 6f * 3) / (width / 6f)));
                blue = 255;
            }
            else if (band == 4)
            {
                red = (int)(255 * ((i - width / 6f * 4) / (width / 6f)));
                green = 0;
                blue = 255;
            }
            else if (band == 5)
            {
                red = 255;
                green = 0;
                blue = (int)(255 - 255 * ((i - width / 6f * 5) / (width / 6f)));
            }
            Color c = new Color(red / 255f, green / 255f, blue / 255f, 1f);
            for (int j = 0; j < height; j++)
            {
                // Row height - j - 1 is written, so j = 0 fills the top row, because GetPixels
                // counts rows from the bottom.
                int pixel = (height - j - 1) * width + i;
                Color pixelColor = default(Color);
                // The top half fades from white down to the pure hue along a square-root curve,
                // and the bottom half fades linearly to black. For example, with height 100, j =
                // 25 gives val2 = 0.5 and a white weight of 1 - 0.707 = 0.293.
                float val2 = j / (height / 2f);
                if (j >= height / 2) pixelColor = c + (new Color(0, 0, 0, 1f) - c) * (val2 - 1f);
                else pixelColor = c + (new Color(1f, 1f, 1f, 1f) - c) * (1f - Mathf.Sqrt(val2));
                px[pixel] = pixelColor;
            }
        }
        texture.SetPixels(px);
        texture.Apply();
        return texture;
    }

    public virtual void OnClickCustomizedPaletteColor()
    {
        // A temporary child converts the world hit point into the palette's local space and is
        // destroyed right after.
        var dummy = new GameObject();
        dummy.transform.parent = customizePaletteColor.transform;
        dummy.transform.position = MUI_Input.hitPointMUI;
        // The 0.9999 cap keeps (int)(x × width) below width, so GetPixel stays inside the texture.
        // Its y counts from the bottom, like the rows written in CreateCustomizePaletteTexture.
        float x = Mathf.Clamp(dummy.transform.localPosition.x + 0.5f, 0, 0.9999f);
        float y = Mathf.Clamp(dummy.transform.localPosition.y + 0.5f, 0, 0.9999f);
        UnityEngine.Object.Destroy(dummy);
        Color val;
        if ((bool)customizePaletteTexture)
        {
            val = customizePaletteTexture.GetPixel((int)(x * customizePaletteTexture.width), (int)(y * customizePaletteTexture.height));
            // Passes true so the gradient takes the picked hue as its new base.
            SetCurrCustomColor(val, true);
        }
    }
}
