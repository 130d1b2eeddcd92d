using UnityEngine;

[System.Serializable]
public class ChooseFlag : MonoBehaviour
{
    public Renderer flag;
    public GameObject[] flags;


    public virtual void OnEnable()
    {
        flag.material = Party.GetFlagMaterial(eParty.player);

        // Flags 1-7 map to parties 22-28, as in SetFlag, and each shows only once that pirate is
        // no longer alive. Later flags show when the player holds that pirate flag.
        for (int c = 1; c < 8; c++) flags[c].SetActive(!Party.IsPirateAlive((eParty)(21 + c)));
        for (int c = 8; c < flags.Length; c++) flags[c].SetActive(Player.pirateFlags.HasFlag(21 + c));
    }

    /// <summary>
    /// Index 0 stays 0; other button indices map to party numbers from 22 up.
    /// </summary>
    public virtual void SetFlag(int i) {
        if(i>0)
            i += 21;
        Player.SetMyFlag(i); Flag.updateFlags = true;
        flag.material = Party.GetFlagMaterial(eParty.player);
    }

    public virtual void UpdateFlags() { Flag.updateFlags = true; }

}
