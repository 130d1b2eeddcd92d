/*
 * Holds the single-player game state as static fields of Player and moves it between memory, a
 * semicolon-separated save string kept in ObscuredPrefs, and the ships spawned in the scene. Init
 * builds the helper objects and either parses the stored string (LoadFromString, then
 * PostLoadProcess) or sets up a new game. GetSaveString writes the same fields back in the same
 * order, and the Save paths store it only at chosen moments such as arriving in a base or town.
 * Trips, missions and victories change area, time, gold, experience and reputation, while the
 * manifest array lists every ship and building and drives spawning. Multiplayer and open-world
 * sessions use the same statics, and BackFromMulti reloads the stored save to discard session
 * changes before re-applying rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Boo.Lang.Runtime;

[Serializable]
public partial class Player : MonoBehaviour
{
    /// <summary>
    /// Written as field 0 of every save string. LoadFromString returns false for any save whose
    /// first field differs, and Init then starts a new game, so changing this value makes every
    /// existing save unreadable.
    /// </summary>
    private static int saveVersion = 3;

    /// <summary>
    /// Current money, held in an ObscuredInt. AddGold clamps it at zero. It is the second field of
    /// the save string, which is the field AddRewardFromMainMenu patches in place.
    /// </summary>
    [NonSerialized] public static ObscuredInt gold;
    /// <summary>
    /// Current location id. The code treats ranges differently: ids up to 99 are what Victory
    /// records as captured bases and IsAreaBanned checks; 100 to 199 need smuggler reputation in
    /// CanSailTo; anything above 199 blocks ClaimDailyReward; 201 to 999 are reset when a save
    /// loads; and 1000 and up are checked against hiddenTowns.
    /// </summary>
    [NonSerialized] public static int area;
    [NonSerialized] public static int day;
    [NonSerialized] public static int hour;
    /// <summary>
    /// Bumped by RaiseChangesCounter whenever saved state changes. It is written as field 5 and
    /// zeroed by StartTrip on each trip.
    /// </summary>
    [NonSerialized] public static int pseudominute;
    [NonSerialized] public static int maxMap;
    /// <summary>
    /// Six values from 0 to 100, indexed by the eParty values below 6. Parties past that index use
    /// the separate reputationX fields. GetReputation divides by 100, and ClearReputation resets an
    /// entry to 50.
    /// </summary>
    [NonSerialized] public static int[] reputation;
    /// <summary>
    /// Every ship and building the player owns, one Manifest each. Adding or removing allocates a
    /// new array, so a reference to the old array goes stale after AddManifest, RemoveManifest or
    /// PostLoadProcess.
    /// </summary>
    [NonSerialized] public static Manifest[] manifest;
    /// <summary>
    /// Mission slots. AddMission fills null gaps first and removals null a slot, so readers must
    /// skip null entries.
    /// </summary>
    [NonSerialized] public static Mission[] mis;
    /// <summary>
    /// Progress counter compared in several gates. Trip encounters need more than 18. Base areas
    /// from 3 up are banned below 28. Arrival clears missions only above 6. RemoveMission does
    /// nothing at 6, and RemoveAllMissions does nothing at 0.
    /// </summary>
    [NonSerialized] public static int task = 0;
    [NonSerialized] public static int subTask = 0;
    [NonSerialized] public static ObscuredInt experience;
    [NonSerialized] public static ObscuredInt skillPoints; // ilosc zdobytych, niewydanych w grze skillpointow
    [NonSerialized] public static Upgrade upgrade;
    /// <summary>
    /// Ids of conquered towns, or null when there are none. Victory appends to it through AddTown
    /// after a town attack succeeds.
    /// </summary>
    [NonSerialized] public static int[] towns;
    [NonSerialized] public static Special special;
    /// <summary>
    /// Ids of uncovered towns, or null when there are none. Its length is what TownsFound reports.
    /// </summary>
    [NonSerialized] public static int[] hiddenTowns;
    [NonSerialized] public static int reputationSmuggler;
    [NonSerialized] public static int reputationFerry;
    [NonSerialized] public static int reputationCaptain;
    /// <summary>
    /// Flat pairs of a ship type id and an unlock percent, e.g. [101, 30, 281, 60], or null when no
    /// plans are held.
    /// </summary>
    [NonSerialized] public static int[] shipPlans;
    /// <summary>
    /// Treasure island id paired with currTreasureIslandTownId; both are 0 while no map is active.
    /// StartMission checks them against the map once after a load.
    /// </summary>
    [NonSerialized] public static int currTreasureIslandId;
    [NonSerialized] public static int currTreasureIslandTownId;
    [NonSerialized] public static Upgrade pirateFlags;
    [NonSerialized] public static int reputationHaiti;
    [NonSerialized] public static int reputationPortugal;
    [NonSerialized] public static int reputationUSA;
    [NonSerialized] public static int reputationColombia;
    [NonSerialized] public static int reputationVenezuela;
    [NonSerialized] public static int reputationMexico;
    [NonSerialized] public static int reputationPanama;
    [NonSerialized] public static int reputationDominican;
    /// <summary>
    /// Colors stored in the save as ints through Manifest.ColorToInt. SetCustomizedShipColor only
    /// edits slots that already exist, so the array length comes from the loaded save.
    /// </summary>
    [NonSerialized] public static Color[] customizedShipColors;

    /// <summary>
    /// List of banned multiplayer user id's (64bit, but stored as 32bit uint because only we checking collisions here)
    /// </summary>
    [NonSerialized] public static uint[] netBannedPlayersIDs;

    /// <summary>
    /// Name of banned user on the time when was banned (userid can change, so we need name to ensure)
    /// </summary>
    [NonSerialized] public static string[] netBannedPlayersNames;

    /// <summary>
    /// Set when a ban list changes and cleared when the lists are written. BackFromMulti uses it to
    /// carry ban edits across the save reload that otherwise discards session changes.
    /// </summary>
    [NonSerialized] public static bool netBannedPlayersChanged;
    [NonSerialized] public static int lastPaymentDay;
    /// <summary>
    /// The activeShip flag of each manifest, by array index, captured before a multiplayer match.
    /// EndMultiMission restores it.
    /// </summary>
    [NonSerialized] public static bool[] lastActiveShip;
    /// <summary>
    /// Raw damage gathered during a mission. ProcessMissionDamage compresses it before it becomes
    /// experience.
    /// </summary>
    [NonSerialized] public static int missionDamage;
    /// <summary>
    /// Extra experience from captures. A victory adds it to missionDamage and then clears it.
    /// </summary>
    [NonSerialized] public static int captureExp;
    [NonSerialized] public static Location nextLocation;
    [NonSerialized] public static eParty nextLocationParty;
    [NonSerialized] public static Player inst;
    [NonSerialized] public static bool initialized;
    [NonSerialized] public static Vector3 currSpawnShipsStartPos;
    [NonSerialized] public static Vector3 currSpawnShipBookPos;
    [NonSerialized] public static int areaBeforeMulti;
    /// <summary>
    /// One-off encounter mission placed between two locations. GetMission checks it before the
    /// stored missions, and StartTrip clears it on every trip.
    /// </summary>
    [NonSerialized] public static Mission tmpMission;
    [NonSerialized] public static Job job;
    [NonSerialized] public static bool isSailing;
    [NonSerialized] public static bool canShowAdsInCurrentTrip;
    /// <summary>
    /// Gold granted from the main menu while no save exists. Init adds it to a new game's starting
    /// gold and then zeroes it.
    /// </summary>
    [NonSerialized] public static int addInitGold;
    [NonSerialized] public static bool attackingEnemyBase;
    [NonSerialized] public static bool attackTown;
    /// <summary>
    /// Manifests removed during a multiplayer session. BackFromMulti uses their uids to copy cargo
    /// onto the manifests it reloads.
    /// </summary>
    [NonSerialized] public static List<Manifest> manifestsRemovedInMultiplayer;
    [NonSerialized] public static int[] usedFreeBonusItems;
    [NonSerialized] public static bool openWorld;
    /// <summary>
    /// Set by LoadFromString once treasure-island ids are read, so the next StartMission validates
    /// them exactly once.
    /// </summary>
    [NonSerialized] public static bool checkLoadedTreasureIslandId;
    [NonSerialized] public static bool shipBookMode;
    /// <summary>
    /// The ship that was selected before ship-book mode, or the newly spawned real ship hidden
    /// during it. It is reselected when the mode ends.
    /// </summary>
    [NonSerialized] public static Ship shipBeforeBookMode;

    /// <summary>
    /// Spacing in world units between spawned ships: the plain values apply at sea, the port values
    /// in a base or town. maxspawninrow ships fill one line before the next line starts.
    /// </summary>
    [NonSerialized] public static int spawnspread = 50;
    [NonSerialized] public static int spawnspreadX = 90;
    [NonSerialized] public static int spawnspreadport = 30;
    [NonSerialized] public static int spawnspreadportX = 90;
    [NonSerialized] public static int maxspawninrow = 6;
    [NonSerialized] public static int defReputationCaptain = 25;
    [NonSerialized] public static eParty homeParty = eParty.freelancer;
    /// <summary>
    /// Highest captured base area. The value -2 means none: it makes IsInBase false for every base,
    /// and IsAreaBanned bans every id up to 99.
    /// </summary>
    [NonSerialized] public static int maxBaseArea = -2;
    [NonSerialized] public static string netName = string.Empty;
    [NonSerialized] public static ObscuredInt level = 1;
    [NonSerialized] public static eParty party = eParty.player;
    /// <summary>
    /// Next multiplayer id handed to a spawned ship. It is reset to 1 before each match spawn.
    /// </summary>
    [NonSerialized] public static int nextMultiplayerID = 1;
    /// <summary>
    /// Set from nextLocation on each StartTrip, together with cheapCargo.
    /// </summary>
    [NonSerialized] public static eCargo expensiveCargo = eCargo.num;
    [NonSerialized] public static eCargo cheapCargo = eCargo.num;
    /// <summary>
    /// Save fields after the last one this parser knows. They are kept verbatim and appended back
    /// by GetSaveString, so they survive a load and save cycle.
    /// </summary>
    [NonSerialized] public static string unknownRestOfSave = string.Empty;
    [NonSerialized] public static string saveGameName = "SaveGame";
    [NonSerialized] public static string saveGameNameSteamEnc = "SaveGame2";
    /// <summary>
    /// Area where the last shop transaction earned reputation, or -1 for none. It stops repeated
    /// gains in the same area.
    /// </summary>
    [NonSerialized] public static int lastshopTransactionArea = -1;


    public static void SetHomeParty(eParty p)
    {
        homeParty = p;
    }

    /// <summary>
    /// Check if real date is changed and maybe claim new daily reward.
    /// </summary>
    public static void ClaimDailyReward()
    {
        if (area > 199) return; // don't claim if already sailing, because this reward will be lost if player will be captured
        DailyReward.Load();
        bool claimedReward = false;
        // DailyReward.Load fills the pending amounts. Any nonzero amount triggers a claim, and
        // Clear then empties them so the same reward cannot be granted twice.
        if (DailyReward.rewardGold > 0 || DailyReward.rewardSkillPoint > 0 || DailyReward.rewardRepairKit > 0)
        {
            AddGold(DailyReward.rewardGold);
            AddSkillPoints(DailyReward.rewardSkillPoint);
            special.AddRepairKit(DailyReward.rewardRepairKit);
            DailyReward.Clear();
            claimedReward = true;
        }
        // StoreGameSave is used here instead of Save, so the reward is persisted even outside a
        // base or town. The cloud controller's send time is then reset.
        if (claimedReward)
        {
            RaiseChangesCounter();
            StoreGameSave(GetSaveString());
            CloudSave_Controller.ResetLastSendTime();
        }
    }

    /// <summary>
    /// On repeat calls it only resets crew and anti-cheat and claims the daily reward. The first
    /// call builds the job, upgrade, flag, reputation and special objects that LoadFromString
    /// fills, then either loads the stored save or starts a new game. StartTrip and
    /// StartMissionMulti force a full reset by clearing initialized before calling it.
    /// </summary>
    public static void Init()
    {
        CrewManager.Reset();
        AntiCheat.Initialize();
        isSailing = false;

        // Returning here keeps the current state. The code below runs again only after
        // ClearAllMembers, ClearSavegame or a caller sets initialized to false.
        if (initialized)
        {
            ClaimDailyReward();
            return;
        }

        job = new Job();
        upgrade = new Upgrade();
        upgrade.Init();
        pirateFlags = new Upgrade();
        pirateFlags.Init();
        party = eParty.player;
        homeParty = eParty.freelancer;
        Party.SetPlayer(eParty.player);
        subTask = 0;

        reputation = new int[6];
        for (int i = 0; i < reputation.Length; i++)
            reputation[i] = 50;
        // Index 2 starts at Reputation.merchant scaled to 0–100 plus 2. GetReputation for that
        // party therefore returns just above the merchant threshold, which already sets the port
        // fee multiplier to 0 in GetTownFeeForCurrentFleet.
        reputation[2] = (int)(2 + 100 * Reputation.merchant);

        reputationHaiti = 50;
        reputationPortugal = 50;
        reputationUSA = 50;
        reputationColombia = 50;
        reputationVenezuela = 50;
        reputationMexico = 50;
        reputationPanama = 50;
        reputationDominican = 50;
        reputationSmuggler = 0;
        reputationFerry = 0;
        reputationCaptain = defReputationCaptain;
        shipPlans = null;
        currTreasureIslandId = 0;
        currTreasureIslandTownId = 0;
        checkLoadedTreasureIslandId = false;
        customizedShipColors = null;
        netBannedPlayersIDs = null;
        netBannedPlayersNames = null;
        netBannedPlayersChanged = false;

        initialized = true;
        // special must exist before Load, because LoadFromString hands one field to
        // special.LoadFromString.
        special = new Special();
        special.Init();

        // Load returns false when there is no save, when the save is empty or when the version
        // differs, and the new-game branch then runs. A mandatory field that fails int.Parse
        // throws instead of returning false.
        if (Load())
        {
            ClaimDailyReward();
            GameDate.Init();
        }
        else
        { // START NEW GAME (not loaded)
            special.SetGameRulesVersion(1); // new games gets new rules
            // Starting gold is 10 plus any reward queued by AddRewardFromMainMenu; a queued 50
            // gives 60.
            SetGold(10);
            AddGold(addInitGold);
            addInitGold = 0;

            // A new game starts in area 267, the same area GenerateFirstMission uses for its cargo
            // mission.
            area = 267;
            day = 0;
            hour = 9;
            pseudominute = 0;

            GameDate.Init();

            maxBaseArea = -2;
            maxMap = 0;
            task = 0;
            experience = 0;
            skillPoints = 0;
            level = 1;
            lastPaymentDay = 0;

            nextMultiplayerID = 1;

            // Starting from an empty array gives AddManifest something to copy, so AddShip(101)
            // leaves exactly one ship.
            manifest = new Manifest[0];
            Manifest m = AddShip(101);
            m.myName = Trl.Get("tFirstSloopName");

            ClaimDailyReward();

            GenerateFirstMission();
        }
    }

    /// <summary>
    /// Builds a ship manifest of type j with an empty hold and appends it. It is marked active so
    /// that SpawnShips at sea includes it.
    /// </summary>
    public static Manifest AddShip(int j)
    {
        Manifest ma = new Manifest();
        ma.Init(eManifest.ship, j);
        ma.hold.Clear();
        ma.activeShip = true;
        AddManifest(ma);
        return ma;
    }

    public static void OnImportedCloudSave()
    {
        ClearAllMembers();
    }

    /// <summary>
    /// Puts every static back to its pre-Init value and clears initialized, so the next Init
    /// rebuilds and reloads. upgrade, special, reputation and manifest become null, so nothing that
    /// reads them may run before Init.
    /// </summary>
    public static void ClearAllMembers()
    {
        homeParty = eParty.player;
        gold = 0;
        area = 0;
        day = 0;
        hour = 0;
        pseudominute = 0;
        maxBaseArea = -2;
        maxMap = 0;

        reputation = null;

        netName = string.Empty;
        manifest = null;

        mis = null;

        task = 0;
        subTask = 0;
        experience = 0;
        skillPoints = 0;
        level = 1;

        upgrade = null;
        pirateFlags = null;

        towns = null;
        hiddenTowns = null;

        special = null;
        shipPlans = null;
        reputationFerry = 0;
        reputationSmuggler = 0;
        reputationHaiti = 50;
        reputationPortugal = 50;
        reputationUSA = 50;
        reputationColombia = 50;
        reputationVenezuela = 50;
        reputationMexico = 50;
        reputationPanama = 50;
        reputationDominican = 50;
        reputationCaptain = defReputationCaptain;
        unknownRestOfSave = String.Empty;
        usedFreeBonusItems = null;
        customizedShipColors = null;
        netBannedPlayersIDs = null;
        netBannedPlayersNames = null;
        netBannedPlayersChanged = false;

        party = eParty.player;
        lastPaymentDay = 0;

        lastActiveShip = null;
        missionDamage = 0;
        captureExp = 0;

        nextLocation = null;
        nextLocationParty = eParty.player;

        inst = null;
        initialized = false;

        currSpawnShipsStartPos = Vector3.zero;
        currSpawnShipBookPos = Vector3.zero;

        nextMultiplayerID = 1;
        areaBeforeMulti = 0;

        tmpMission = null;
        job = null;

        isSailing = false;
        canShowAdsInCurrentTrip = false;

        addInitGold = 0;

        attackingEnemyBase = false;
        attackTown = false;
    }

    public static bool HaveGameSave()
    {
        return ObscuredPrefs.HasKey(saveGameName);
    }

    public static string LoadGameSave()
    {
        return ObscuredPrefs.GetString(saveGameName);
    }

    /// <summary>
    /// Nodraw - store changed game save
    /// </summary>
    public static void StoreGameSave(string gameSave)
    {
        ObscuredPrefs.SetString(saveGameName, gameSave);
        ObscuredPrefs.Save();
    }

    /// <summary>
    /// Besides removing the key, this resets the cloud send time and asks the cloud controller to
    /// send the deletion.
    /// </summary>
    public static void DeleteGameSave()
    {
        ObscuredPrefs.DeleteKey(saveGameName);
        CloudSave_Controller.ResetLastSendTime();
        CloudSave_Controller.Instance.TrySendDeletedSave();
    }

    /// <summary>
    /// Wipes the in-memory state and then the stored save, so the next Init finds no save and takes
    /// the new-game branch.
    /// </summary>
    public static void ClearSavegame()
    {
        Debug.Log("ClearSavegame()");

        initialized = false;
        manifest = null;
        ClearAllMembers();
        DeleteGameSave();
    }

    /// <summary>
    /// Goes through Save, so the purchase reaches local storage only in a base, town or town
    /// attack; the cloud send is attempted either way.
    /// </summary>
    public static void SaveAfterBoughtPaidSku()
    {
        RaiseChangesCounter();
        Save();
        CloudSave_Controller.ResetLastSendTime();
        CloudSave_Controller.Instance.TrySendChangedLocalSave();
    }

    /// <summary>
    /// Save when entering poker shop. (Eg. avoid cheating what was possible with ruletka)
    /// </summary>
    public static void SaveInPoker()
    {
        // Skips Save's location check and stores immediately.
        StoreGameSave(GetSaveString());
        Debug.Log("Player.SaveInPoker Success");
    }

    public static void SaveOnExitToMainMenu()
    {
        Save();
        canShowAdsInCurrentTrip = false;
        CloudSave_Controller.ResetLastSendTime();
    }

    /// <summary>
    /// Stores only when IsInBaseOrTown holds or a town attack is running. At sea, in open world or
    /// in multiplayer the call does nothing, so state in those places is not written.
    /// </summary>
    private static void Save()
    {
        if (IsInBaseOrTown() || attackTown)
            StoreGameSave(GetSaveString());
    }

    /// <summary>
    /// Stores without any location check. It is used after the multiplayer shop, after ban-list
    /// changes and at the end of BackFromMulti.
    /// </summary>
    private static void SaveMultiplayerChanges()
    {
        StoreGameSave(GetSaveString());
    }

    /// <summary>
    /// Returns false when there is no save, the save is empty or the version does not match.
    /// PostLoadProcess runs only when the save was read.
    /// </summary>
    public static bool Load()
    {
        openWorld = false; // needed, because in other case coduse cause wrong behavior in getting OW attrubutes
        if (Platform.testVersionWithoutSaves) return false;
        // These session flags are cleared before reading, so a loaded game never starts inside a
        // town or base attack.
        manifestsRemovedInMultiplayer = null;
        canShowAdsInCurrentTrip = false;
        attackingEnemyBase = false;
        attackTown = false;

        if (!HaveGameSave())
            return false;
        string st = LoadGameSave();
        if (st.Length == 0)
            return false;
        else
        {
            bool ok = LoadFromString(st);
            if (ok) PostLoadProcess();
            return ok;
        }
    }

    /// <summary>
    /// Repairs loaded data in two passes. First it resets invalid ship areas to 0. Then it marks
    /// non-ship manifests that repeat another's typeID in the same area with typeID -1 and compacts
    /// the array without them.
    /// </summary>
    public static void PostLoadProcess()
    {
        foreach (Manifest m in manifest) // remove old not resulved saves because of Guadeloupe bug
            if (m.type == eManifest.ship)
            {
                // A ship in an area of 1000 or more stays only if that town is uncovered. A ship
                // anywhere from 201 to 999 is always moved. Both cases go to area 0.
                if (m.area >= 1000 && !IsTownUncovered(m.area))
                    m.area = 0;
                if (m.area > 200 && m.area < 1000)
                    m.area = 0;
            }

        // Every ordered pair is compared, but once an entry is marked it no longer matches. For
        // two typeID-3 buildings in area 0 at indices 2 and 5, index 2 is marked when compared
        // with 5; later index 5 meets index 2's -1 and is kept.
        int multiCount = 0;
        foreach (Manifest m1 in manifest)
            foreach (Manifest m2 in manifest)
                if (m1 != null && m2 != null && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(m1, m2))
                    if (!m1.IsShip() && !m2.IsShip())
                        if (m1.area == m2.area && m1.typeID != -1)
                            if (m1.typeID == m2.typeID)
                            {
                                m1.typeID = -1;
                                multiCount++;
                            }
        if (multiCount > 0)
        { // after confirming bug for duplicating buildings, remove damaged part of array
            // Each marked slot is filled with the current last entry, which is then nulled, and
            // this repeats while the moved entry is also marked; i ends on the last kept index.
            // For length 5 with slot 1 marked, slot 1 takes slot 4, i becomes 3, and slots 0–3 are
            // copied.
            int i = manifest.Length - 1;
            for (int j = 0; j < manifest.Length; j++)
                while (manifest[j] != null && manifest[j].typeID == -1)
                {
                    manifest[j] = manifest[i];
                    manifest[i] = null;
                    i--;
                }
            Manifest[] temp = manifest;
            manifest = new Manifest[i + 1];
            for (int j = 0; j < manifest.Length; j++)
                manifest[j] = temp[j];
        }
    }

    /// <summary>
    /// Grows the array by one and puts ma last. manifest must already be non-null. Index order
    /// matters elsewhere: GetNext and GetPrevManifestInThisBase walk it, and lastActiveShip maps to
    /// it.
    /// </summary>
    public static void AddManifest(Manifest ma)
    {
        Manifest[] temp = manifest;
        manifest = new Manifest[temp.Length + 1];
        int i = 0;
        for (; temp.Length > i; i++)
            manifest[i] = temp[i];
        manifest[i] = ma;
    }
    /// <summary>
    /// Moves the last entry into the matching slot and drops the last slot, so order changes:
    /// removing B from [A, B, C, D] gives [A, D, C]. Matching uses Boo's
    /// RuntimeServices.EqualityOperator, and nothing happens when ma is absent.
    /// </summary>
    public static void RemoveManifest(Manifest ma)
    {
        bool ok = false;
        for (int i = 0; i < manifest.Length; i++)
            if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(manifest[i], ma))
            {
                Manifest temp = manifest[i];
                manifest[i] = manifest[manifest.Length - 1];
                ok = true;
                break;
            }

        if (!ok) return;
        Manifest[] temp2 = manifest;
        manifest = new Manifest[temp2.Length - 1];
        int i2 = 0;
        for (; (i2) < temp2.Length - 1; i2++)
            manifest[i2] = temp2[i2];

        // During a multiplayer match the removed manifest is also recorded for BackFromMulti.
        if (MultiplayerGame.instance)
        { // Don't save changes in manifest removed in multiplayer, because we don't want to store player progress
            if (manifestsRemovedInMultiplayer == null)
                manifestsRemovedInMultiplayer = new List<Manifest>();
            manifestsRemovedInMultiplayer.Add(ma);
        }
    }

    /// <summary>
    /// Random secured against two saves generated at the same frame. New save is needed when user loads two games, changes few things and saves both
    /// after first save we don't know what is the progess in second save.
    /// </summary>
    public static string GenerateSaveUID()
    {
        uint uid = (uint)((Time.time + UnityEngine.Random.Range(0f, 1f)) * 10000);
        return "#!" + uid;
    }

    /// <summary>
    /// Builds the save as fields joined and ended by ';'. Fields 0–15 sit at fixed positions, then
    /// come counted sections, each a count followed by its entries. Every field must be free of
    /// ';', which is why names are cleaned or Base64 encoded. LoadFromString reads in exactly this
    /// order.
    /// </summary>
    private static string GetSaveString()
    {
        string s = string.Empty + saveVersion + ";";
        s += gold + ";";
        s += area + ";";
        s += day + ";";
        s += hour + ";";
        s += pseudominute + ";";
        s += maxBaseArea + ";";
        s += maxMap + ";";
        s += task + ";";
        s += experience + ";";
        s += lastPaymentDay + ";";
        // Field 11 is 2 when ads are removed and 0 otherwise.
        int tempInt = special.HasRemovedAds() ? 2 : 0;
        s += tempInt + ";";
        tempInt = (int)homeParty;
        s += tempInt + ";";

        // don't save names with ';' because it's breakes save loading
        netName = netName.Replace(';', ' ');
        netName = netName.Replace(',', ' ');
        // each player needs own name, to ensure store seperate save when overiding online saves
        if (!HaveSaveUIDInNetName(netName)) netName = GenerateSaveUID();
        // If the name lacked a UID, it has just been replaced entirely by a fresh one from
        // GenerateSaveUID.
        s += netName + ";";

        s += skillPoints + ";";
        s += level + ";";

        // The upgrade string takes a single field.
        s += upgrade.GetSaveString() + ";";

        // Writes every entry, but LoadFromString reads exactly six, so the array has to stay six
        // long.
        foreach (int r in reputation)
            s += r + ";";
        // Ship-book preview manifests are left out. The count and the write loop use the same
        // filter, so the count matches the entries that follow.
        int numN = 0;
        foreach (Manifest m in manifest)
            if (!m.isShipBook)
                numN++;
        s += numN + ";";
        foreach (Manifest m in manifest)
            if (!m.isShipBook)
                s += m.GetSaveString() + ";";

        // Null mission slots are neither counted nor written, so on load the array is exactly as
        // long as the count and the gaps disappear.
        numN = 0;
        if (mis != null)
            foreach (Mission m in mis)
                if (m != null) numN++;
        s += numN + ";";
        if (mis != null)
            foreach (Mission m in mis)
                if (m != null)
                    s += m.GetSaveString() + ";";

        // Null and empty lists both become "0;", and LoadFromString turns a count below 1 back
        // into null.
        if (towns != null && towns.Length > 0)
        {
            s += towns.Length + ";";
            foreach (int t in towns)
                s += t + ";";
        }
        else s += "0;";

        // special writes one field here, closed by the single ';' below.
        s += special.GetSaveString();
        s += ";";

        if (hiddenTowns != null && hiddenTowns.Length > 0)
        {
            s += hiddenTowns.Length + ";";
            foreach (int t in hiddenTowns)
                s += t + ";";
        }
        else s += "0;";

        s += reputationSmuggler + ";";
        s += reputationFerry + ";";

        if (shipPlans != null && shipPlans.Length > 0)
        {
            s += shipPlans.Length + ";";
            foreach (int sp in shipPlans)
                s += sp + ";";
        }
        else s += "0;";

        s += currTreasureIslandId + ";";
        s += currTreasureIslandTownId + ";";

        // Marker that LoadFromString must find before it reads the bonus-item list and everything
        // after it.
        s += "VER45FIX" + ";";

        if (usedFreeBonusItems != null && usedFreeBonusItems.Length > 0)
        {
            s += usedFreeBonusItems.Length + ";";
            foreach (int sp in usedFreeBonusItems)
                s += sp + ";";
        }
        else s += "0;";

        s += reputationCaptain + ";";

        s += pirateFlags.GetSaveString() + ";";

        s += reputationPortugal + ";";
        s += reputationHaiti + ";";
        s += reputationUSA + ";";
        s += reputationColombia + ";";
        s += reputationVenezuela + ";";
        s += reputationMexico + ";";
        s += reputationPanama + ";";
        s += reputationDominican + ";";

        if (customizedShipColors != null && customizedShipColors.Length > 0)
        {
            s += customizedShipColors.Length + ";";
            foreach (Color color in customizedShipColors)
                s += Manifest.ColorToInt(color) + ";";
        }
        else s += "0;";

        if (netBannedPlayersIDs != null && netBannedPlayersIDs.Length > 0)
        {
            s += netBannedPlayersIDs.Length + ";";
            foreach (uint netBan in netBannedPlayersIDs)
                s += netBan + ";";
        }
        else s += "0;";

        if (netBannedPlayersNames != null && netBannedPlayersNames.Length > 0)
        {
            s += netBannedPlayersNames.Length + ";";
            foreach (string bannedName in netBannedPlayersNames)
            { // encode names, because people use ';' char 
                byte[] utf8Bytes = System.Text.Encoding.UTF8.GetBytes(bannedName);
                string b64 = Convert.ToBase64String(utf8Bytes);
                s += b64 + ";";
            }
        }
        else s += "0;";

        // The ban lists now sit in the string about to be stored, so the change flag is cleared.
        netBannedPlayersChanged = false;

        // Fields this code does not parse are re-emitted unchanged after the known ones.
        if (unknownRestOfSave.Length > 0)
        {
            s += unknownRestOfSave;
            s += ";";
        }

        return s;
    }

    /// <summary>
    /// Reads fields by position: 0–15 are fixed, then i walks through the counted sections. Every
    /// section after special is optional. When the string ends or a count fails to parse, the
    /// method returns true and the remaining statics keep what Init or earlier loads set. upgrade,
    /// reputation, special and pirateFlags must already exist.
    /// </summary>
    private static bool LoadFromString(string ss)
    {
        unknownRestOfSave = string.Empty;
        string[] words = ss.Split(';');
        int version = int.Parse(words[0]);
        if (version != saveVersion) return false;

        gold = int.Parse(words[1]);
        area = int.Parse(words[2]);
        // An area from 201 to 999 is replaced with 101, so a save stored in such an area (e.g.
        // 350) loads in area 101.
        if (area > 200 && area < 1000) area = 101;

        day = int.Parse(words[3]);
        hour = int.Parse(words[4]);
        pseudominute = int.Parse(words[5]);
        maxBaseArea = int.Parse(words[6]);
        maxMap = int.Parse(words[7]);
        task = int.Parse(words[8]);
        experience = int.Parse(words[9]);
        lastPaymentDay = int.Parse(words[10]);
        // words[11]
        homeParty = (eParty)int.Parse(words[12]);
        netName = words[13];

        skillPoints = int.Parse(words[14]);
        level = int.Parse(words[15]);

        // Field 16 is the upgrade string; i then points at the six reputation values.
        int i = 15;
        i++;
        upgrade.LoadFromString(words[i]);
        i++;

        for (int j = 0; j < 6; j++)
            reputation[j] = int.Parse(words[i + j]);
        i += 6;

        int num = int.Parse(words[i]);
        i++;
        // The manifest array is rebuilt from its count; each entry parses one field.
        manifest = new Manifest[num];
        int j2 = 0;
        for (; j2 < num; j2++)
        {
            manifest[j2] = new Manifest();
            manifest[j2].LoadFromString(words[i + j2]);
        }
        i += j2;

        num = int.Parse(words[i]);
        i++;
        mis = new Mission[num];
        j2 = 0;
        for (; j2 < num; j2++)
        {
            mis[j2] = new Mission();
            mis[j2].LoadFromString(words[i + j2]);
        }
        // After the mission entries, i points at the conquered-town count.
        i += num;

        num = int.Parse(words[i]);
        i++;
        if (num < 1) towns = null;
        else
        {
            towns = new int[num];
            j2 = 0;
            for (; j2 < num; j2++)
                towns[j2] = int.Parse(words[j2 + i]);
            i += num;
        }

        // special must parse its field even when later sections are absent.
        special.LoadFromString(words[i]);
        i++;

        if (words.Length <= i) return true; // conditions for favourable saves (feature post 1.38)

        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        i++;
        if (num < 1) hiddenTowns = null;
        else
        {
            hiddenTowns = new int[num];
            j2 = 0;
            for (; j2 < num; j2++)
                hiddenTowns[j2] = int.Parse(words[j2 + i]);
            i += num;
        }

        if (words.Length <= i) return true; // conditions for favourable saves (feature post 1.8.5d)

        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        reputationSmuggler = num;
        i++;
        reputationFerry = int.Parse(words[i]);
        i++;

        if (words.Length <= i) return true; // conditions for favourable saves (feature post 1.9.1d)

        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        i++;
        if (num < 1) shipPlans = null;
        else
        {
            shipPlans = new int[num];
            j2 = 0;
            for (; j2 < num; j2++)
                shipPlans[j2] = int.Parse(words[j2 + i]);
            i += num;
        }


        if (words.Length <= i) return true; // conditions for favourable saves (feature post 1.9.1w)

        // An unparseable treasure-island id becomes 0 but reading continues, unlike the count
        // fields, which stop loading.
        if (int.TryParse(words[i], out num))
            currTreasureIslandId = num;
        else
            currTreasureIslandId = 0;

        i++;

        if (words.Length <= i) return true; // conditions for favourable saves (feature post 1.9.2b)

        if (int.TryParse(words[i], out num))
            currTreasureIslandTownId = num;
        else
            currTreasureIslandTownId = 0;

        // Ids read from the save are validated by the next StartMission against the current map.
        checkLoadedTreasureIslandId = true;

        i++;

        if (words.Length <= i) return true; // conditions for favourable saves (feature 1.9.9)

        if (words[i] != "VER45FIX") return true;  // conditions for favourable saves (to eliminate using non relevant data)

        i++;

        if (words.Length <= i) return true; // conditions for favourable saves (feature 1.9.9)

        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        i++;
        if (num < 1) usedFreeBonusItems = null;
        else
        {
            usedFreeBonusItems = new int[num];
            j2 = 0;
            for (; j2 < num; j2++)
                usedFreeBonusItems[j2] = int.Parse(words[j2 + i]);
            i += num;
        }

        // Runs whenever the save reaches this point, including saves that end right after the
        // bonus list.
        FixMissingBuildings(); // because of bug in 1.9.8, better add missing buildings than require given player to complete a game

        if (words.Length <= i) return true; // conditions for favourable saves (feature 1.9.8)

        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        reputationCaptain = num;
        i++;

        // The pirate flags are loaded only when their field parses as an int; otherwise loading
        // ends with the flags left as Init built them.
        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        pirateFlags.LoadFromString(words[i]);
        i++;

        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        reputationPortugal = num;
        i++;

        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        reputationHaiti = num;
        i++;
        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        reputationUSA = num;
        i++;
        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        reputationColombia = num;
        i++;
        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        reputationVenezuela = num;
        i++;
        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        reputationMexico = num;
        i++;
        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        reputationPanama = num;
        i++;
        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        reputationDominican = num;
        i++;

        if (words.Length <= i) return true; // conditions for favourable saves (feature 1.9.10 - customized colors)

        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        i++;
        if (num < 1) customizedShipColors = null;
        else
        {
            customizedShipColors = new Color[num];
            j2 = 0;
            for (; j2 < num; j2++)
                customizedShipColors[j2] = Manifest.IntToColor(int.Parse(words[j2 + i]));
            i += num;
        }

        if (words.Length <= i) return true; // conditions for favourable saves (feature 1.9.13)

        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        i++;
        if (num < 1) netBannedPlayersIDs = null;
        else
        {
            netBannedPlayersIDs = new uint[num];
            j2 = 0;
            for (; j2 < num; j2++)
                netBannedPlayersIDs[j2] = uint.Parse(words[j2 + i]);
            i += num;
        }

        if (words.Length <= i) return true; // conditions for favourable saves

        if (!int.TryParse(words[i], out num)) return true;  // conditions for favourable saves

        i++;
        if (num < 1) netBannedPlayersNames = null;
        else
        {
            netBannedPlayersNames = new string[num];
            j2 = 0;
            for (; j2 < num; j2++)
            {
                // Names are Base64 of UTF-8 bytes, as GetSaveString writes them; a field that is
                // not valid Base64 makes Convert.FromBase64String throw.
                byte[] utf8Bytes = Convert.FromBase64String(words[j2 + i]);
                string st = System.Text.Encoding.UTF8.GetString(utf8Bytes, 0, utf8Bytes.Length);
                netBannedPlayersNames[j2] = st;
            }
            i += num;
        }

        netBannedPlayersChanged = false;

        // Joins the fields that remain. The empty piece Split leaves after the final ';' is
        // skipped, so ["x", "y", ""] becomes "x;y", and GetSaveString later writes "x;y;" back.
        unknownRestOfSave = string.Empty;
        int d = 0;
        for (; i < words.Length; i++)
            if (i < words.Length - 1 || words[i].Length > 0)
            {
                if (d > 0)
                    unknownRestOfSave = unknownRestOfSave + ";";
                unknownRestOfSave = unknownRestOfSave + words[i];
                d++;
            }
        return true;
    }

    /// <summary>
    /// nodraw
    /// </summary>
    public static void RaiseChangesCounter()
    {
        // Most setters of saved state call this after changing it.
        pseudominute++;
    }

    /// <summary>
    /// When no save exists the reward is queued in addInitGold for the next new game. Otherwise the
    /// stored string is patched directly: the second field is the gold.
    /// </summary>
    public static void AddRewardFromMainMenu(int reward)
    {
        if (!HaveGameSave())
        {
            addInitGold += reward;
            return;
        }

        string s = LoadGameSave();
        int i = s.IndexOf(";");
        if (i < 0) return;
        int ni = s.IndexOf(";", i + 1);
        if (ni < 0) return;
        // With "3;120;267;..." and a reward of 50, ints is "120", num is 170, and the stored
        // string becomes "3;170;267;...".
        string ints = s.Substring(i + 1, ni - i - 1);
        int num = UnityScript.Lang.UnityBuiltins.parseInt(ints) + reward;
        s = s.Substring(0, i + 1) + num.ToString() + s.Substring(ni);
        StoreGameSave(s);

        // In-memory gold also has to change while the game is running, since the next
        // GetSaveString writes the in-memory value over the patched one.
        if (initialized) AddGold(reward);
    }

    public static int GetMissionsNum()
    {
        int num = 0;
        if (mis != null)
            foreach (Mission m in mis)
                if (m != null)
                    num++;
        return num;
    }

    /// <summary>
    /// Parties indexed inside the reputation array reset there; the eight named nations reset their
    /// own fields to 50.
    /// </summary>
    public static void ClearReputation(eParty p)
    {
        if (p >= 0 && (int)p < reputation.Length)
            reputation[(int)p] = 50;
        if (p == eParty.portugal) reputationPortugal = 50;
        if (p == eParty.usa) reputationUSA = 50;
        if (p == eParty.haiti) reputationHaiti = 50;
        if (p == eParty.venezuela) reputationVenezuela = 50;
        if (p == eParty.colombia) reputationColombia = 50;
        if (p == eParty.mexico) reputationMexico = 50;
        if (p == eParty.panama) reputationPanama = 50;
        if (p == eParty.dominican) reputationDominican = 50;
    }
    /// <summary>
    /// Returns a 0–1 value: array parties first, then the named nation fields, and 0.5 for any
    /// other party or while reputation is null.
    /// </summary>
    public static float GetReputation(eParty p)
    {
        if (reputation != null && p >= 0 && (int)p < reputation.Length)
            return reputation[(int)p] * 0.01f;
        switch (p)
        {
            case eParty.haiti: return (reputationHaiti * 0.01f);
            case eParty.portugal: return (reputationPortugal * 0.01f);
            case eParty.usa: return (reputationUSA * 0.01f);
            case eParty.venezuela: return (reputationVenezuela * 0.01f);
            case eParty.colombia: return (reputationColombia * 0.01f);
            case eParty.mexico: return (reputationMexico * 0.01f);
            case eParty.panama: return (reputationPanama * 0.01f);
            case eParty.dominican: return (reputationDominican * 0.01f);
            default:
                return 0.5f;
        }
    }

    /// <summary>
    /// Custom types of cargo increases reputation with nations.
    /// Transactions on less than 100$ aren't count.
    /// Repeated transactions are counted once.
    /// </summary>
    public static void AddReputationFromShopTransaction(int v)
    {
        if (lastshopTransactionArea == area) return;
        Location loc = Map.GetLocation(area);
        v /= 100;
        if (v > 0)
        {
            lastshopTransactionArea = area;
            int val;
            if (v < 6) val = 1;
            else if (v >= 12) val = 3;
            else val = 2;

            Message.Show(Trl.Get("tReputation") + " +" + val, 10f);

            AddReputation(val, loc.party);
        }
    }

    /// <summary>
    /// Adds v and clamps to 0–100. Array parties are always updated; named nations are updated only
    /// when Party.IsAvailable reports them, otherwise the call changes nothing except bumping the
    /// change counter.
    /// </summary>
    public static void AddReputation(int v, eParty p)
    {
        if (p >= 0 && (int)p < reputation.Length)
            reputation[(int)p] = Mathf.Clamp(reputation[(int)p] + v, 0, 100);
        else if (p == eParty.haiti && Party.IsAvailable(eParty.haiti))
            reputationHaiti = Mathf.Clamp(reputationHaiti + v, 0, 100);
        else if (p == eParty.portugal && Party.IsAvailable(eParty.portugal))
            reputationPortugal = Mathf.Clamp(reputationPortugal + v, 0, 100);
        else if (p == eParty.usa && Party.IsAvailable(eParty.usa))
            reputationUSA = Mathf.Clamp(reputationUSA + v, 0, 100);
        else if (p == eParty.venezuela && Party.IsAvailable(eParty.venezuela))
            reputationVenezuela = Mathf.Clamp(reputationVenezuela + v, 0, 100);
        else if (p == eParty.colombia && Party.IsAvailable(eParty.colombia))
            reputationColombia = Mathf.Clamp(reputationColombia + v, 0, 100);
        else if (p == eParty.mexico && Party.IsAvailable(eParty.mexico))
            reputationMexico = Mathf.Clamp(reputationMexico + v, 0, 100);
        else if (p == eParty.panama && Party.IsAvailable(eParty.panama))
            reputationPanama = Mathf.Clamp(reputationPanama + v, 0, 100);
        else if (p == eParty.dominican && Party.IsAvailable(eParty.dominican))
            reputationDominican = Mathf.Clamp(reputationDominican + v, 0, 100);
        RaiseChangesCounter();
    }

    /// <summary>
    /// Linear search of the conquered list; null means nothing is conquered.
    /// </summary>
    public static bool IsTownConquered(int i)
    {
        if (towns == null) return false;
        foreach (int t in towns)
            if (t == i) return true;
        return false;
    }

    public static int TownsFound()
    {
        return hiddenTowns != null ? hiddenTowns.Length : 0;
    }

    public static bool IsTownUncovered(int i)
    {
        if (hiddenTowns == null) return false;
        foreach (int t in hiddenTowns)
            if (t == i) return true;
        return false;
    }

    /// <summary>
    /// Appends t once. Repeated calls for an uncovered town return before changing anything or
    /// bumping the counter.
    /// </summary>
    public static void UncoverTown(int t)
    {
        if (IsTownUncovered(t)) return;

        if (hiddenTowns == null)
        {
            hiddenTowns = new int[1];
            hiddenTowns[0] = t;
            RaiseChangesCounter();
        }
        else
        {
            int[] temp = hiddenTowns;
            hiddenTowns = new int[temp.Length + 1];
            int i = 0;
            for (; i < temp.Length; i++)
                hiddenTowns[i] = temp[i];
            hiddenTowns[i] = t;
            RaiseChangesCounter();
        }
    }

    public static int GetGold()
    {
        return gold.value;
    }

    public static void SetGold(int val)
    {
        gold = val;
    }

    public static void AddGold(int val)
    {
        // The result never goes below zero: with 30 gold, AddGold(-50) leaves 0.
        gold = Mathf.Max(0, GetGold() + val);
    }

    public static int GetExperience()
    {
        return experience.value;
    }

    public static int GetLevel()
    {
        return level.value;
    }
    public static void SetLevel(int l)
    {
        level = l;
        RaiseChangesCounter();
    }

    /// <summary>
    /// Upgrade 15 scales the gain by 1.2 and truncates, so 50 becomes 60. The loop then levels up
    /// while experience exceeds the next level's threshold, so one large gain can raise several
    /// levels.
    /// </summary>
    public static void AddExperience(int i)
    {
        if (upgrade.Has(15))
            i = (int)(i * 1.2f);
        experience = experience.value + i;
        while (GetExperience() > ExpPerLevel(GetLevel() + 1))
        {
            // Leaving level 1 gives two skill points instead of one. From level 1 with 0
            // experience, adding 400 passes 160 and 360, so the player reaches level 3 with 3
            // points.
            if (GetLevel() == 1) AddSkillPoints(1);
            SetLevel(GetLevel() + 1);
            AddSkillPoints(1);
        }
        RaiseChangesCounter();
    }

    public static int GetSkillPoints()
    {
        return skillPoints;
    }

    public static void AddSkillPoint()
    {
        skillPoints = skillPoints.value + 1;
        RaiseChangesCounter();
    }
    public static void AddSkillPoints(int i)
    {
        skillPoints = skillPoints.value + i;
        RaiseChangesCounter();
    }

    public static int ExpPerLevel(int l)
    {
        // Cumulative threshold: level 2 at 160, level 3 at 360, level 4 at 640.
        return (40 * l * l);
    }

    /// <summary>
    /// Fraction of the way from the current level's threshold to the next. At level 3 with 400
    /// experience: (400 − 360) / (640 − 360) ≈ 0.14. Level 1 measures from 0 against 160.
    /// </summary>
    public static float ExpProgress()
    {
        if (GetLevel() == 1)
            return (GetExperience() * 1f / ExpPerLevel(2));
        float d = ExpPerLevel(GetLevel() + 1) - ExpPerLevel(GetLevel());
        float diff = GetExperience() - ExpPerLevel(GetLevel());
        return diff / d;
    }

    /// <summary>
    /// Compresses the mission's damage in place, as the experience from it counts.
    /// </summary>
    public static int ProcessMissionDamage()
    {
        // Stores the compressed value back into missionDamage, so calling this twice compresses
        // twice.
        return missionDamage = ProcessMissionDamage(missionDamage);
    }

    public static int ProcessMissionDamage(int damage)
    {
        // Up to 100 is unchanged. 101–200 adds half the excess (160 → 130). 201–300 adds a quarter
        // of the excess over 200 to 150 (260 → 165). Above 300 gives a random 175–199. The bands
        // meet at 150 and 175.
        if (damage > 300)
            damage = 175 + UnityEngine.Random.Range(0, 25);
        else
            if (damage > 200)
            damage = 150 + (damage - 200) / 4;
        else
                if (damage > 100)
            damage = 100 + (damage - 100) / 2;
        return damage;
    }

    public static int CalcExperienceFromMultiplayerDamage(int damage)
    {
        return ProcessMissionDamage(damage);
    }

    /// <summary>
    /// The shown figure d includes upgrade 15's 1.2 bonus, while AddExperience receives the
    /// unscaled missionDamage and applies that bonus itself. With 150 raw damage: 125 after
    /// compression, +30 gives 155, shown as 186.
    /// </summary>
    public static void VictoryMerchant()
    {
        Mission m = GetMission(area);
        if (m == null) return;
        ProcessMissionDamage();
        missionDamage += 30;
        missionDamage += captureExp;
        captureExp = 0;
        if (attackTown)
            missionDamage += 50;
        int d = missionDamage;
        if (upgrade.Has(15))
            d = (int)(d * 1.2f);
        string st = Trl.Get("tMerchantSaved") + "\n" + Trl.Get("tExperience") + " +" + d;
        st += "\n" + Trl.Get("tReputation") + " +15";

        Mission_UI.SetVictoryText(st);
        AddExperience(missionDamage);
        missionDamage = 0;
        // Reputation is only granted to parties that come before freelancer in eParty.
        if (m.party < eParty.freelancer) AddReputation(15, m.party);
    }
    public static void VictoryKillPirates()
    {
        Mission m = GetMission(area);
        if (m == null) return;
        ProcessMissionDamage();
        missionDamage += 30;
        missionDamage += captureExp;
        captureExp = 0;
        // This local gold hides the static field; AddGold below still updates the static one.
        int gold = m.PiratesReward();
        if (attackTown)
            missionDamage += 50;
        int d = missionDamage;
        if (upgrade.Has(15))
            d = (int)(d * 1.2f);
        string st = Trl.Get("tExperience") + " +" + d;
        st += "\n" + Trl.Get("tReputation") + " +15";
        AddGold(gold);
        st += "\n" + Trl.Get("tGold") + " +" + gold;
        Mission_UI.SetVictoryText(st);
        AddExperience(missionDamage);
        missionDamage = 0;
        if (m.party < eParty.freelancer) AddReputation(15, m.party);
    }
    /// <summary>
    /// Cargo missions end here without rewards. Otherwise 10 plus a fixed 50 is added to the
    /// compressed damage, and the base-under-siege mark is cleared.
    /// </summary>
    public static void VictorySiege()
    {
        Mission m = GetMission(area);
        if (m == null) return;
        if (m.type == eMission.cargo) return;
        ProcessMissionDamage();
        missionDamage += 10;
        missionDamage += captureExp;
        captureExp = 0;
        missionDamage += 50;
        int d = missionDamage;
        if (upgrade.Has(15))
            d = (int)(d * 1.2f);
        string st = Trl.Get("tSiegeEnd");
        st += "\n\n" + Trl.Get("tExperience") + " +" + d;
        AddExperience(missionDamage);
        missionDamage = 0;

        special.ClearBaseUnderSiege();

        Mission_UI.SetVictoryText(st);
    }

    /// <summary>
    /// General battle victory: compressed damage plus 10, plus 50 in a town attack, and −7
    /// reputation with the mission's party. Capturing a base area below 100 or conquering a town
    /// adds further results.
    /// </summary>
    public static void Victory()
    {
        Mission m = GetMission(area);
        if (m == null) return;
        if (m.type == eMission.cargo) return;
        ProcessMissionDamage();
        missionDamage += 10;
        missionDamage += captureExp;
        captureExp = 0;
        if (attackTown)
            missionDamage += 50;
        int d = missionDamage;
        if (upgrade.Has(15))
            d = (int)(d * 1.2f);
        string st = Trl.Get("tExperience") + " +" + d;
        AddExperience(missionDamage);
        missionDamage = 0;
        if (m.party < eParty.freelancer) AddReputation(-7, m.party);
        if (area < 100)
        {
            // Capturing area N makes N the highest base. IsInBase then accepts areas up to N, and
            // N + 1 becomes the next base to attack.
            maxBaseArea = area;
            st += "\n" + Trl.Get("tBaseCaptured");
            if (maxBaseArea == 0
                || maxBaseArea == 5
                || maxBaseArea == 6
                || maxBaseArea == 10
                || maxBaseArea == 11)
            {
                Manifest mb = BData.Construct(eBuilding.Warehouse);
                // Cotton is (240 − gold) / 18, clamped to 2–8: 60 gold gives 8, 200 gold gives 2,
                // and 300 gold gives 2 because the negative result is clamped up.
                int w = Mathf.Clamp((240 - GetGold()) / 18, 2, 8);
                mb.hold.Add(eCargo.cotton, w);
                mb.hold.Add(eCargo.ball, 30);
                AddManifest(mb);
                AddManifest(BData.Construct(eBuilding.Shipyard));
                AddManifest(BData.Construct(eBuilding.Farm));
            }
            // The sets are nested, so areas 10 and 11 receive all three groups: six buildings from
            // the first two blocks plus two from the last.
            if (maxBaseArea == 5
                || maxBaseArea == 6
                || maxBaseArea == 10
                || maxBaseArea == 11)
            {
                AddManifest(BData.Construct(eBuilding.Shop));
                AddManifest(BData.Construct(eBuilding.Tavern));
                AddManifest(BData.Construct(eBuilding.Rummaker));
            }
            if (maxBaseArea == 10
                || maxBaseArea == 11)
            {
                AddManifest(BData.Construct(eBuilding.Lumbermill));
                AddManifest(BData.Construct(eBuilding.Sailmaker));
            }
        }

        if (attackTown)
        {
            // −100 drives that party's reputation to the 0 floor through the clamp in
            // AddReputation.
            AddReputation(-100, m.party);
            AddTown(area);
            AddGold(1000);
            st += "\n" + Trl.Get("tTownConquered");
            // An attack-town job pays its price only when it targets this same area, then it is
            // cleared.
            if (job != null && job.GetJobType() == eJob.attackTown && job.GetArea() == area)
            {
                st += "\n" + Trl.GetFormat("tJobAttackTownEnd", "" + job.price);
                AddGold(job.price);
                job.Clear();
            }
        }
        Mission_UI.SetVictoryText(st);
    }

    public static void AddTown(int t)
    {
        if (towns == null)
        {
            towns = new int[1];
            towns[0] = t;
        }
        else
        {
            int[] temp = towns;
            towns = new int[temp.Length + 1];
            int i = 0;
            for (; i < temp.Length; i++)
                towns[i] = temp[i];
            towns[i] = t;
        }
    }

    /// <summary>
    /// Returns a random conquered town id, or -1 when none.
    /// </summary>
    public static int GetRandomConqueredTown()
    {
        if (towns != null)
            return towns[UnityEngine.Random.Range(0, towns.Length)];
        return (-1);
    }

    public static void RemoveTown(int t)
    {
        if (towns == null) return;
        if (towns.Length == 1)
        {
            if (towns[0] == t) towns = null;
        }
        else
        {
            int idx = -1;
            for (int i = 0; i < towns.Length; i++)
                if (towns[i] == t)
                {
                    idx = i;
                    break;
                }
            if (idx < 0) return;
            // The last entry is copied over the match and the array shrinks by one: removing 4
            // from [4, 7, 9] gives [9, 7].
            towns[idx] = towns[towns.Length - 1];
            int[] temp = towns;
            towns = new int[temp.Length - 1];
            int i2 = 0;
            for (; i2 < towns.Length; i2++)
                towns[i2] = temp[i2];
        }
    }

    /// <summary>
    /// Prepares a multiplayer match: sets up the PvP location 500, takes the local player's party,
    /// hides its start markers, places the chosen ships at one of them, and starts a multiplayer
    /// mission.
    /// </summary>
    public static void StartMissionMulti()
    {
        missionDamage = 0;
        captureExp = 0;
        if (!MultiplayerGame.instance) return;

        Location pvpLocation = Map.GetLocation(500);
        pvpLocation.StartMissionMulti(MultiplayerGame.instance.GetGameConfig().map);

        // A missing manifest forces a full Init, which loads the stored save or starts a new game.
        if (manifest == null)
        {
            Debug.LogError("Player.manifest is missing");
            initialized = false;
            Init();
        }

        MultiplayerPlayer me = MultiplayerGame.instance.GetLocalPlayer();
        if (me == null)
        {
            Debug.LogError("Cen't find localplayer");
            return;
        }
        party = me.party;
        Party.SetPlayer(me.party);
        nextMultiplayerID = 1;
        GameObject[] gos;
        // Start markers are tagged "Start_" plus the eParty name of the local player's party.
        gos = GameObject.FindGameObjectsWithTag("Start_" + System.Enum.GetName(typeof(eParty), party));
        int randomStartIdx = MultiplayerGame.instance.Rand(me.networkNum);
        Vector3 pos;
        if (gos != null && gos.Length > 0)
        {
            foreach (GameObject go in gos)
            {
                go.SetActive(false);
            }
            // The index from MultiplayerGame.Rand is taken modulo the marker count, so any value
            // maps to an existing marker.
            pos = gos[randomStartIdx % gos.Length].transform.position;
            DevConsole.Log("Player networkNum=" + me.networkNum + " startGO=" + gos[randomStartIdx % gos.Length].name + " randIdx=" + randomStartIdx + " idx=" + (randomStartIdx % gos.Length) + " pos=" + pos);
        }
        else pos = Vector3.zero;
        pos.y = 0;
        SpawnShipsMulti(me, pos);

        Mission mis = new Mission();
        mis.Generate(500, eMission.multiplayer);
        mis.StartMission();

        MultiplayerGame.instance.AfterPlayerStartMissionMulti();
    }

    /// <summary>
    /// Restores the flags by array index, so the manifest order has to be the one captured in
    /// SpawnShipsMulti.
    /// </summary>
    public static void EndMultiMission()
    { // return previously selected ships
        if (lastActiveShip != null)
        {
            for (int i = 0; i < lastActiveShip.Length; i++)
                if (manifest != null && i < manifest.Length)
                    manifest[i].activeShip = lastActiveShip[i];
            lastActiveShip = null;
        }
        party = eParty.player;
        Party.SetPlayer(party);
    }

    /// <summary>
    /// Starts a single-player scene: builds the open world or the location, places the fleet at a
    /// start marker, sets the ship-book spot, and starts the area's mission or shows the map.
    /// </summary>
    public static void StartMission()
    {
        missionDamage = 0;
        captureExp = 0;
        if (openWorld)
            OpenWorld.Initialize();
        else Map.GetLocation(area).StartMission();

        if (manifest == null) Debug.LogError("No manifest in start mission");
        Party.SetPlayer(party);

        // After a load, a stored island that no longer matches the map is replaced with a random
        // valid pair, or the map is reset when none exists.
        if (checkLoadedTreasureIslandId)
        {
            checkLoadedTreasureIslandId = false;
            if (HaveTreasureMap() && !Map.IsValidTreasureIsland(currTreasureIslandId, currTreasureIslandTownId))
            {
                PairTownTreasureIsland w = Map.SelectRandomTreasureIsland();
                if (w != null)
                {
                    currTreasureIslandId = w.treasureIslandId;
                    currTreasureIslandTownId = w.townId;
                }
                else ResetTreasureMap();
            }
        }

        // The attack-base start marker is used for town attacks, for the base under siege and for
        // the base right after maxBaseArea.
        GameObject[] gos;
        if (openWorld)
            gos = GameObject.FindGameObjectsWithTag("Start_Player");
        else if (attackTown)
            gos = GameObject.FindGameObjectsWithTag("Start_Player_AttackBase");
        else if (area == special.GetBaseUnderSiege())
            gos = GameObject.FindGameObjectsWithTag("Start_Player_AttackBase");
        else if (area == maxBaseArea + 1)
            gos = GameObject.FindGameObjectsWithTag("Start_Player_AttackBase");
        else
            gos = GameObject.FindGameObjectsWithTag("Start_Player");

        Vector3 pos;
        if (gos != null && gos.Length > 0)
        {
            foreach (GameObject go in gos)
            {
                go.SetActive(false);
            }
            pos = gos[UnityEngine.Random.Range(0, gos.Length)].transform.position;
        }
        else pos = Vector3.zero;
        pos.y = 0;

        // An area with no ships gets a new type-304 ship, so there is always something to spawn.
        if (GetNumberOfShipsInArea(area) < 1)
            AddShip(304);

        SpawnShips(pos);
        currSpawnShipBookPos = pos;

        // The ship-book marker, when present, overrides the fleet position set above.
        gos = GameObject.FindGameObjectsWithTag("Start_ShipBook");
        if (gos != null && gos.Length > 0)
        {
            foreach (GameObject go in gos)
            {
                go.SetActive(false);
            }
            currSpawnShipBookPos = gos[UnityEngine.Random.Range(0, gos.Length)].transform.position;
            currSpawnShipBookPos.y = 0;
        }

        // GetMission can build a town or base mission on the fly; only other areas with no stored
        // mission fall back to the map.
        Mission m = GetMission(area);
        if (m != null)
            m.StartMission();
        else
        {
            Debug.Log("No mission for area: " + area);
            Mission_UI.EnableMap();
        }
    }

    /// <summary>
    /// Slots 0–3 run along Z at 30 units; later slots jump to X 630, so slot 5 is (630, 0, 350).
    /// </summary>
    public static Vector3 GetPortShipPos(int i)
    {
        return i < 4 ? new Vector3(0, 0, i * 30) : new Vector3(630, 0, 200 + i * 30);
    }

    /// <summary>
    /// Places the player's ships of the current area. In a base or town every ship spawns at a port
    /// slot, rotated to 270 degrees and anchored. Elsewhere only active ships spawn in lines at 90
    /// degrees.
    /// </summary>
    public static void SpawnShips(Vector3 pos)
    {
        currSpawnShipsStartPos = pos;

        int hPos = 0;
        int vPos = 0;
        int pPos = 0;
        int num = GetNumberOfShipsInArea(area);
        num /= 2;
        num *= -1;

        bool portTile;
        int shipSpread, shipSpreadX;
        if (IsInBaseOrTown())
        {
            portTile = true;
            shipSpread = spawnspreadport;
            shipSpreadX = spawnspreadportX;
        }
        else
        {
            portTile = false;
            shipSpread = spawnspread;
            shipSpreadX = spawnspreadX;
        }

        foreach (Manifest m in manifest)
        {
            if (m != null && m.area == area && m.type == eManifest.ship)
                if (portTile || m.activeShip)
                {
                    Vector3 p; // new pos
                    if (portTile) p = pos + GetPortShipPos(pPos);
                    else p = pos + new Vector3(hPos * shipSpreadX, 0, vPos * shipSpread);
                    pPos++;

                    m.SpawnShip(p, 30f);
                    if (m.ship)
                    {
                        m.ship.SetParty(eParty.player);
                        if (IsInBaseOrTown())
                        {
                            const int rotAngle = 270;

                            Vector3 vector = m.ship.transform.localEulerAngles;
                            vector.y = rotAngle;
                            m.ship.transform.localEulerAngles = vector;

                            m.ship.anchored = true;
                        }
                        else
                        {
                            const int rotAngle = 90;

                            Vector3 vector = m.ship.transform.localEulerAngles;
                            vector.y = rotAngle;
                            m.ship.transform.localEulerAngles = vector;


                        }
                    }
                    // At sea, 8 active ships fill one line of six at Z 0–250 in steps of 50, then
                    // ships 7 and 8 start the next line at X 90.
                    vPos++;
                    if (vPos >= maxspawninrow)
                    {
                        vPos = 0;
                        hPos++;
                    }
                }
        }
    }

    /// <summary>
    /// The stored spawn points move by the same offset. In ship-book mode the hidden ships move
    /// too, so they come back in matching places.
    /// </summary>
    public static void OnOffsetPositions(Vector3 offset)
    {
        currSpawnShipBookPos += offset;
        currSpawnShipsStartPos += offset;
        if (shipBookMode)
        {
            foreach (Manifest m in manifest)
                if (m.ship && !m.ship.gameObject.activeSelf)
                    m.ship.gameObject.transform.position += offset;
        }
    }


    /// <summary>
    /// Spawns one extra ship at the first port slot with no non-preview ship of this area within 10
    /// units. A ship-book preview always uses slot 0 at the ship-book position. If all 64 slots are
    /// taken, the last slot tried is used.
    /// </summary>
    public static void SpawnNewShip(Manifest m, bool shipBook)
    {
        bool ok = false;
        Vector3 pos;
        pos = new Vector3();
        for (int i = 0; i < 64; i++)
        {
            pos = (!shipBook ? currSpawnShipsStartPos : currSpawnShipBookPos) + GetPortShipPos(i);
            pos.y = 0;
            if (shipBook) break;
            ok = false;
            foreach (Manifest m1 in manifest)
                if (m1.area == area && m1.type == eManifest.ship
                    && m1.ship != null && !m1.isShipBook)
                    if ((m1.ship.transform.position - pos).magnitude < 10)
                    {
                        ok = true;
                        break;
                    }
            if (!ok) break;
        }
        m.SpawnShip(pos, 30f);
        m.activeShip = true;

        if (m.ship)
        {
            ShipControl.AddShip(m.ship);
            m.ship.SetParty(party);
            if (IsInBaseOrTown())
            {
                const int rotAngle = 270;
                Vector3 vector = m.ship.transform.localEulerAngles;
                vector.y = rotAngle;
                m.ship.transform.localEulerAngles = vector;


                m.ship.anchored = true;
            }
            // During ship-book mode a real new ship is hidden and remembered, to be shown when the
            // mode ends.
            if (shipBookMode && !m.isShipBook)
            {
                m.ship.gameObject.SetActive(false);
                shipBeforeBookMode = m.ship;
            }
            else ShipControl.SelectShip(m.ship);
        }
    }

    public static void CreateBoughtShip(Manifest m)
    {
        AddManifest(m);
        SpawnNewShip(m, false);
    }

    /// <summary>
    /// Certain type ids get a fixed name and color index; the rest keep the values Manifest.Init
    /// gives.
    /// </summary>
    public static void CreateBoughtShip(int typeID)
    {
        Manifest m = new Manifest();
        m.Init(eManifest.ship, typeID);
        m.hold.Clear();

        if (typeID == 281)
        {
            m.myName = "HMS Nimble";
            m.color = 1;
        }

        if (typeID == 481)
        {
            m.myName = "HMS Pickle";
            m.color = 1;
        }

        if (typeID == 681)
        {
            m.myName = "HMS Interceptor";
            m.color = 1;
        }
        if (typeID == 781)
        {
            m.myName = "HMS Ontario";
            m.color = 1;
        }

        if (typeID == 881)
        {
            m.myName = "Black";
            m.color = 9;
        }
        if (typeID == 882)
        {
            m.myName = "Black";
            m.color = 9;
        }
        if (typeID == 981)
        {
            m.myName = "USS Constitution";
            m.color = 2;
        }
        if (typeID == 1181)
        {
            m.myName = "HMS Tonnant";
            m.color = 0;
        }
        if (typeID == 1281)
        {
            m.myName = "HMS Victory";
            m.color = 1;
        }
        if (typeID == 1282)
        {
            m.myName = "Santísima Trinidad";
            m.color = 4;
        }
        if (typeID == 1283)
        {
            m.myName = "Montagne";
            m.color = 0;
        }
        if (typeID == 1981)
        {
            m.myName = "Esperanza";
            m.color = 4;
        }
        if (typeID == 2181)
        {
            m.myName = "Le Sphinx";
            m.color = 0;
        }
        CreateBoughtShip(m);
    }

    /// <summary>
    /// Destroys the spawned ship, sets area to -1, removes the manifest and then switches control
    /// with ChangeShip(1).
    /// </summary>
    public static void RemoveShip(Manifest m)
    {
        if (m == null) return;
        if (m.ship)
        {
            ShipsManager.Remove(m.ship);
            Destroy(m.ship.gameObject);
        }
        m.area = -1;
        RemoveManifest(m);

        ShipControl.Instance().ChangeShip(1);
    }

    /// <summary>
    /// Saves every manifest's activeShip flag for EndMultiMission and deactivates all of them. It
    /// then activates and spawns only the ships the player selected, numbering them from 1 and
    /// laying them out in lines.
    /// </summary>
    public static void SpawnShipsMulti(MultiplayerPlayer player, Vector3 pos)
    {
        Manifest m = null;
        int i;
        lastActiveShip = new bool[manifest.Length];
        for (i = 0; i < manifest.Length; i++)
        {
            lastActiveShip[i] = manifest[i].activeShip;
            manifest[i].activeShip = false;
        }


        Manifest[] multiAvailableShips = GetShipsManifestsAvailableForMultiplayer();

        int hPos = 0;
        int vPos = 0;
        nextMultiplayerID = 1;

        int shipSpread = spawnspread;
        if (IsInBaseOrTown()) shipSpread = spawnspreadport;
        int shipSpreadX = spawnspreadX;
        if (IsInBaseOrTown()) shipSpreadX = spawnspreadportX;
        for (i = 0; i < player.selectedShips.Count; i++)
            if (player.selectedShips[i].localIndex < 0 || player.selectedShips[i].localIndex >= multiAvailableShips.Length)
                Debug.LogError("invalic localIndex");
            else
            {
                m = multiAvailableShips[player.selectedShips[i].localIndex];
                m.activeShip = true;

                m.multiplayerID = nextMultiplayerID++;

                Vector3 p = pos + new Vector3(vPos * shipSpreadX, 0, hPos * shipSpread);
                DevConsole.Log("Player spawnShip typeID=" + m.typeID + " posS=" + p + " multiID=" + m.multiplayerID);

                m.SpawnShip(p, 30f);

                if (m.ship)
                {
                    m.ship.InitMultiplayer(false, false);
                    m.ship.SetParty(party);
                }
                // With MultiplayerConfig.addDebugAmmo, each spawned ship gets 100 of four ammo
                // types.
                if (MultiplayerConfig.addDebugAmmo)
                {
                    m.hold.Add(eCargo.ball, 100);
                    m.hold.Add(eCargo.chainball, 100);
                    m.hold.Add(eCargo.crewball, 100);
                    m.hold.Add(eCargo.explball, 100);
                }
                vPos++;
                if (vPos >= maxspawninrow)
                {
                    vPos = 0;
                    hPos++;
                }
            }
    }

    /// <summary>
    /// False in multiplayer, open world and either attack. Otherwise true for a town, or for a base
    /// whose area is not above maxBaseArea. With maxBaseArea 5, base area 5 counts and base area 6
    /// does not.
    /// </summary>
    public static bool IsInBaseOrTown()
    {
        if (MultiplayerGame.instance || openWorld)
            return false;

        if (attackingEnemyBase)
            return false;

        if (attackTown)
            return false;

        Location l = Map.GetLocation(area);
        if (!l) return false;

        bool ret = l.type == eLoc.town;
        if (!ret)
        {
            ret = l.type == eLoc.@base;
            if (ret)
            {
                ret = area <= maxBaseArea;
            }
        }
        return ret;
    }

    public static bool IsInBase()
    {
        return IsInBase(true);
    }

    /// <summary>
    /// Unlike IsInBaseOrTown, a town attack does not exclude this, and checkMultiplayer false
    /// ignores a running match.
    /// </summary>
    public static bool IsInBase(bool checkMultiplayer)
    {
        if ((checkMultiplayer && MultiplayerGame.instance) || openWorld)
            return false;

        if (attackingEnemyBase)
            return false;

        Location l = Map.GetLocation(area);
        if (!l) return false;

        bool ret = l.type == eLoc.@base;
        if (ret)
        {
            ret = area <= maxBaseArea;
        }
        return ret;
    }

    public static bool IsInTown()
    {
        return IsInTown(true);
    }

    /// <summary>
    /// Towns need no capture check; only open world, a town attack and, optionally, multiplayer
    /// exclude them.
    /// </summary>
    public static bool IsInTown(bool checkMultiplayer)
    {
        if ((checkMultiplayer && MultiplayerGame.instance) || openWorld)
            return false;

        if (attackTown)
            return false;

        Location l = Map.GetLocation(area);
        return l ? l.type == eLoc.town : false;
    }

    public static int GetNumberOfManifestsInThisArea()
    {
        int num = 0;
        foreach (Manifest m in manifest)
            if (m.area == area)
                num++;
        return num;
    }

    /// <summary>
    /// Counts manifests in this area that have a hold.
    /// </summary>
    public static int GetNumberOfManifestsForShop()
    {
        int num = 0;
        foreach (Manifest m in manifest)
            if (m.area == area && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(m.hold, null))
                num++;
        return num;
    }

    public static int GetNumberOfShipsInArea(int a)
    {
        int num = 0;
        if (manifest != null)
            foreach (Manifest m in manifest)
                if (m.area == a && m.type == eManifest.ship)
                    num++;
        return num;
    }
    /// <summary>
    /// Counts only ships whose hull and hullLeft are both above zero; StartTrip restarts the game
    /// when this is zero.
    /// </summary>
    public static int GetNumberOfLifeShipsInThisArea()
    {
        int num = 0;
        if (manifest != null)
            foreach (Manifest m in manifest)
                if (m.area == area && m.type == eManifest.ship && m.hull > 0 && m.hullLeft > 0)
                    num++;
        return num;
    }

    public static int GetNumberOfCreatedShipsInThisArea()
    {
        int num = 0;
        foreach (Manifest m in manifest)
            if (m.area == area && m.type == eManifest.ship && m.ship)
                num++;
        return num;
    }


    /// <summary>
    /// Cycles forward through the current area's ships and typeID-0 manifests, skipping m2. It
    /// finds m1, returns the next match after it, wraps to the start if needed, and returns m1
    /// itself when it comes round first. A null m1 returns the first match.
    /// </summary>
    public static Manifest GetNextManifestInThisBase(Manifest m1, Manifest m2)
    {
        if (manifest == null)
        {
            return null;
        }
        bool b = false;
        if (m1 == null) b = true;
        for (int i = 0; i < manifest.Length; i++)
        {
            if (!b)
            {
                if (manifest[i] != null && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(manifest[i], m1))
                    b = true;
            }
            else if (manifest[i] != null && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(manifest[i], m2) && manifest[i].area == area)
                if (manifest[i].type == eManifest.ship || manifest[i].typeID == 0)
                    return manifest[i];
        }
        for (int i = 0; i < manifest.Length; i++)
        {
            if (manifest[i] != null && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(manifest[i], m2) && manifest[i].area == area)
                if (manifest[i].type == eManifest.ship || manifest[i].typeID == 0)
                    return manifest[i];
            if (manifest[i] != null && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(manifest[i], m1))
                return manifest[i];
        }
        Debug.LogError("Player next manifest not found");
        return null;
    }

    /// <summary>
    /// Same cycle as GetNextManifestInThisBase but walking backward from the end of the array.
    /// </summary>
    public static Manifest GetPrevManifestInThisBase(Manifest m1, Manifest m2)
    {
        if (manifest == null)
        {
            return null;
        }
        bool b = false;
        if (m1 == null) b = true;
        for (int i = manifest.Length - 1; i >= 0; i--)
        {
            Manifest m = manifest[i];
            if (!b)
            {
                if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(m, null) && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(m, m1))
                    b = true;
            }
            else if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(m, null) && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(m, m2) && m.area == area)
                if (m.type == eManifest.ship || m.typeID == 0)
                    return m;
        }
        for (int i = manifest.Length - 1; i >= 0; i--)
        {
            Manifest m = manifest[i];
            if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(m, null) && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(m, m2) && m.area == area)
                if (m.type == eManifest.ship || m.typeID == 0)
                    return m;
            if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(m, null) && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(m, m1))
                return m;
        }
        Debug.LogError("Player prev manifest not found");
        return null;
    }

    public static Manifest GetBuildingManifestInThisBase(eBuilding type)
    {
        if (manifest == null)
        {
            return null;
        }
        foreach (Manifest m in manifest)
            if (m != null && m.area == area)
                if (m.type == eManifest.building && m.typeID == (int)type)
                    return m;
        return null;
    }

    /// <summary>
    /// Returns b_level of the first typeID-12 building in the current area, or 0 when none exists.
    /// </summary>
    public static int GetFortLevel()
    {
        if (manifest == null)
        {
            return 0;
        }
        foreach (Manifest m in manifest)
            if (m != null && m.area == area)
                if (m.type == eManifest.building && m.typeID == 12)
                    return m.b_level;
        return 0;
    }

    public static int GetFortLevel(int inArea)
    {
        if (manifest == null)
        {
            return 0;
        }
        foreach (Manifest m in manifest)
            if (m != null && m.area == inArea)
                if (m.type == eManifest.building && m.typeID == 12)
                    return m.b_level;
        return 0;
    }

    /// <summary>
    /// With no warehouse in this area, the first non-ship typeID-0 manifest found in an area above
    /// 99 is moved here and returned.
    /// </summary>
    public static Manifest GetWarehouseManifestInThisBase()
    {
        Manifest m = GetBuildingManifestInThisBase(eBuilding.Warehouse);
        if (m == null)
        {
            foreach (Manifest m1 in manifest)
                if (m1 != null && !m1.IsShip() && m1.area > 99)
                {
                    Debug.Log("found manifest building in area:" + m1.area);
                    if (m1.typeID == 0)
                    {
                        m1.area = area;
                        return m1;
                    }
                }
        }
        return m;
    }

    public static Manifest GetShipyardManifestInThisBase()
    {
        return GetBuildingManifestInThisBase(eBuilding.Shipyard);
    }

    public static bool IsShopInThisBase()
    {
        return !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(GetBuildingManifestInThisBase(eBuilding.Shop), null);
    }

    public static bool HasMissionInArea(int a)
    {
        if (mis != null)
            foreach (Mission m in mis)
                if (m != null && m.In(a))
                    return true;
        return false;
    }

    public static Mission GetMissionMission(int inArea)
    {
        if (mis != null)
            foreach (Mission m in mis)
                if (m != null && m.In(inArea))
                    return m;
        return null;
    }

    /// <summary>
    /// Checks tmpMission first, then stored missions. For a town or base it builds a mission that
    /// is not stored: attackTown in a town attack, fightForBase past maxBaseArea, siege for the
    /// base under siege, otherwise base or town. Other areas return null.
    /// </summary>
    private static Mission GetMission(int inArea)
    {
        if (tmpMission != null && tmpMission.In(inArea))
            return tmpMission;

        if (mis != null)
            foreach (Mission m in mis)
                if (m != null && m.In(inArea))
                    return m;

        Location l = Map.GetLocation(inArea);
        if (l.type == eLoc.town)
        {
            Mission m = new Mission();

            if (attackTown)
                m.Generate(area, eMission.attackTown);
            else
                m.Generate(area, eMission.town);
            return m;
        }
        else if (l.type == eLoc.@base)
        {
            Mission m = new Mission();
            if (inArea > maxBaseArea)
                m.Generate(area, eMission.fightForBase);
            else if (inArea == special.GetBaseUnderSiege())
                m.Generate(area, eMission.siege);
            else
                m.Generate(area, eMission.@base);
            return m;
        }
        return null;
    }

    public static Mission GenerateFirstMission()
    {
        Mission m = new Mission();
        m.Generate(267, eMission.cargo);
        AddMission(m);
        return m;
    }

    public static Mission GenerateSecondMission()
    {
        Mission m = new Mission();
        m.Generate(260, eMission.cargo);
        AddMission(m);
        return m;
    }

    /// <summary>
    /// Picks a random free location within 160 of the current area and stores the mission, or
    /// returns null when none is free.
    /// </summary>
    public static Mission GenerateMission(eMission mType)
    {
        int[] temp = Map.GetFreeMissionLocationAround(area, 160);
        if (temp == null) return null;
        int randomA = temp[UnityEngine.Random.Range(0, temp.Length)];

        Mission m = new Mission();
        m.Generate(randomA, mType);
        AddMission(m);
        return m;
    }

    /// <summary>
    /// Clears any previous encounter first, so a null return also means no encounter is pending.
    /// </summary>
    public static Mission GeneratePiratesMission()
    {
        tmpMission = null;
        if (task <= 18) return null;

        int[] temp = Map.GetFreeMissionLocationBetween(area, nextLocation.area);
        if (temp == null) return null;
        int randomA = temp[UnityEngine.Random.Range(0, temp.Length)];
        tmpMission = new Mission();
        tmpMission.Generate(randomA, eMission.meetPirates);
        return tmpMission;
    }

    public static void GenerateSmugglingMission()
    {
        tmpMission = null;
        // No patrol meeting is generated when the destination belongs to the home party.
        if (nextLocation.party == homeParty) return;
        if (task <= 18) return;

        int[] temp = Map.GetFreeMissionLocationBetween(area, nextLocation.area);
        if (temp == null) return;
        int randomA = temp[UnityEngine.Random.Range(0, temp.Length)];
        tmpMission = new Mission();
        tmpMission.Generate(randomA, eMission.meetPatrol);
        tmpMission.party = nextLocation.party;
    }

    public static void GeneratePursuitMission(eParty mParty)
    {
        tmpMission = null;
        if (task <= 18) return;

        int[] temp = Map.GetFreeMissionLocationBetween(area, nextLocation.area);
        if (temp == null) return;
        int randomA = temp[UnityEngine.Random.Range(0, temp.Length)];

        tmpMission = new Mission();
        tmpMission.Generate(randomA, eMission.meetPatrol);
        tmpMission.party = mParty;
    }


    /// <summary>
    /// Nulls every slot but keeps the array; it does nothing while task is 0.
    /// </summary>
    public static void RemoveAllMissions()
    {
        if (mis == null) return;
        if (task == 0) return;
        for (int i = 0; i < mis.Length; i++)
            if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(mis[i], null))
                mis[i] = null;
    }
    public static void RemoveMission(Mission mission)
    {
        if (mission == null) return;
        if (task == 6) return;
        for (int i = 0; i < mis.Length; i++)
            if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(mis[i], mission))
            {
                mis[i] = null;
                break;
            }
    }


    /// <summary>
    /// Only ids up to 99 can be banned: from 3 up while task is below 28, and any id past the next
    /// base to attack. With maxBaseArea 1 and task 30, area 2 is open and area 3 is banned.
    /// </summary>
    public static bool IsAreaBanned(int id)
    {
        if (id <= 99)
        {
            if (id >= 3 && task < 28) return true;
            return id > maxBaseArea + 1;
        }
        return false;
    }

    /// <summary>
    /// A new array gets 8 slots, and the first null slot is reused. Only when all are full does it
    /// grow by one.
    /// </summary>
    public static void AddMission(Mission mission)
    {
        if (mis == null)
            mis = new Mission[8];

        for (int i = 0; i < mis.Length; i++)
            if (mis[i] == null)
            {
                mis[i] = mission;
                return;
            }

        Mission[] temp = mis;
        mis = new Mission[temp.Length + 1];
        int i2 = 0;
        for (; i2 < temp.Length; i2++)
            mis[i2] = temp[i2];
        mis[i2] = mission;
    }

    /// <summary>
    /// Result is indexed by typeID, so building typeIDs must be 0 to 12, and a later building of
    /// the same type replaces an earlier one.
    /// </summary>
    public static Manifest[] GetBuildingsInThisBase()
    {
        Manifest[] temp = new Manifest[13];
        foreach (Manifest m in manifest)
            if (m != null && m.type == eManifest.building && m.In(area))
                temp[m.typeID] = m;
        return temp;
    }

    /// <summary>
    /// Collects every spawned ship in manifest order; no area filter is applied.
    /// </summary>
    public static Ship[] GetSpawnedShipsInThisArea()
    {
        int n = 0;
        foreach (Manifest m in manifest)
            if (m != null && m.ship)
                n++;
        Ship[] temp = new Ship[n];
        int j = 0;
        for (int i = 0; i < manifest.Length; i++)
        {
            Manifest m = manifest[i];
            if (m != null && m.ship)
                temp[j++] = m.ship;
        }
        return temp;
    }

    public static int GetNumberOfShipsReadyToSail()
    {
        int num = 0;
        foreach (Manifest m in manifest)
            if (m != null && m.type == eManifest.ship && m.In(area) && m.activeShip)
                num++;
        return num;
    }
    public static Manifest[] GetShipsManifestsReadyToSail()
    {
        int n = 0;
        foreach (Manifest m in manifest)
            if (m != null && m.type == eManifest.ship && m.In(area) && m.activeShip)
                n++;
        Manifest[] temp = new Manifest[n];
        int j = 0;
        for (int i = 0; i < manifest.Length; i++)
        {
            Manifest m = manifest[i];
            if (m != null && m.type == eManifest.ship && m.In(area) && m.activeShip)
                temp[j++] = m;
        }
        return temp;
    }

    public static Manifest[] GetShipsManifestsInArea(int a)
    {
        int n = 0;
        foreach (Manifest m in manifest)
            if (m != null && m.type == eManifest.ship && m.In(a))
                n++;
        Manifest[] temp = new Manifest[n];
        int j = 0;
        for (int i = 0; i < manifest.Length; i++)
        {
            Manifest m = manifest[i];
            if (m != null && m.type == eManifest.ship && m.In(a))
                temp[j++] = m;
        }
        return temp;
    }

    /// <summary>
    /// All ships in the current area, active or not, in manifest order. SpawnShipsMulti depends on
    /// this order for localIndex.
    /// </summary>
    public static Manifest[] GetShipsManifestsAvailableForMultiplayer()
    {
        int n = 0;
        foreach (Manifest m in manifest)
            if (m != null && m.type == eManifest.ship && m.In(area))
                n++;
        Manifest[] temp = new Manifest[n];
        int j = 0;
        foreach (Manifest m in manifest)
            if (m != null && m.type == eManifest.ship && m.In(area))
                temp[j++] = m;
        return temp;
    }

    public static bool HaveShipsManifestsAvailableForMultiplayerMatchingTier(int minTier, int maxTier)
    {
        foreach (Manifest m in manifest)
            if (m != null && m.type == eManifest.ship && m.In(area))
            {
                int tier = ShipData.tier[(int)ShipData.Get(m.typeID).type];
                if (tier >= minTier && tier <= maxTier) return true;
            }
        return false;
    }

    /// <summary>
    /// Sets one bit per tier present (tier &amp; 31): tiers 1 and 3 give 0b1010, which is 10.
    /// </summary>
    public static int GetShipsTiersMasksAvailableForMultiplayer()
    {
        int tierMask = 0;
        foreach (Manifest m in manifest)
            if (m != null && m.type == eManifest.ship && m.In(area))
            {
                int tier = ShipData.tier[(int)ShipData.Get(m.typeID).type];
                tierMask = tierMask | (1 << (tier & 31));
            }
        return tierMask;
    }

    /// <summary>
    /// Every manifest entry must be non-null here.
    /// </summary>
    public static Manifest FindManifestByUID(int uid)
    {
        for (int i = 0; i < manifest.Length; i++)
            if (manifest[i].uid == uid)
                return manifest[i];
        return null;
    }

    public static void SetNextLocation(Location l)
    {
        nextLocation = l;
    }

    /// <summary>
    /// Remembers the area and stores the save first when in a base or town, so BackFromMulti's
    /// reload returns to this state.
    /// </summary>
    public static void StartMulti()
    {
        areaBeforeMulti = area;
        if (IsInBaseOrTown())
            Save();
    }

    /// <summary>
    /// Reloads the stored save to drop what the match changed. After Victory, Defeat or Exit it
    /// re-applies the match's results: cargo, current gold and repair kits, reward gold and
    /// experience. It then stores the result.
    /// </summary>
    public static void BackFromMulti(eBackFromMulti result)
    {
        List<Manifest> removedShips = null;
        int i;
        bool loadBefore = false;
        int goldBefore = 0;
        int kitBefore = 0;
        // The ban lists are captured before Load replaces them with the stored ones.
        uint[] netBannedIDs = Player.netBannedPlayersIDs;
        string[] netBannedNames = Player.netBannedPlayersNames;
        bool netBannedChanged = Player.netBannedPlayersChanged;

        switch (result)
        {
            case eBackFromMulti.Victory:
            case eBackFromMulti.Defeat:
            case eBackFromMulti.Exit:
                loadBefore = true;
                break;
        }

        if (loadBefore)
        {
            removedShips = manifestsRemovedInMultiplayer;
            if (removedShips == null)
                removedShips = new List<Manifest>();
            // Spawned ships of the match are added to the removed list, so the cargo of every ship
            // used is copied onto its reloaded manifest by uid.
            for (i = 0; i < manifest.Length; i++)
                if (manifest[i] != null && manifest[i].ship)
                    removedShips.Add(manifest[i]);

            kitBefore = special.GetRepairKitCount();
            goldBefore = GetGold();
        }

        Load();

        if (loadBefore)
        {
            for (i = 0; i < removedShips.Count; i++)
            {
                Manifest m = FindManifestByUID(removedShips[i].uid);
                if (m != null)
                    m.hold.CopyCargoFromMultiplayer(removedShips[i].hold);
            }
            // Gold and repair kits return to their values at the end of the match, before Load
            // reverted them, and then the match reward is added.
            special.SetRepairKitCount(kitBefore);
            SetGold(goldBefore);
            if (MultiplayerGame.instance)
                AddGold(MultiplayerGame.instance.GetFinishMissionTotalRewardGold());
            if (MultiplayerGame.instance)
            {
                // Experience comes from hull, sail and crew damage together, compressed by
                // ProcessMissionDamage, so 260 total damage gives 165.
                int xp = CalcExperienceFromMultiplayerDamage(
                        (int)(MultiplayerGame.instance.GetTotalDealtDamage_hull() + MultiplayerGame.instance.GetTotalDealtDamage_sail() + MultiplayerGame.instance.GetTotalDealtDamage_crew()));
                AddExperience(xp);
            }

            SaveMultiplayerChanges();
            if (MultiplayerGame.instance)
                MultiplayerGame.instance.SendScoreToServer();
        }
        manifestsRemovedInMultiplayer = null;
        // Ban edits made during the session are put back over the loaded lists and stored.
        if (netBannedChanged)
        {
            netBannedPlayersIDs = netBannedIDs;
            netBannedPlayersNames = netBannedNames;
            netBannedPlayersChanged = false;
            SaveMultiplayerChanges();
        }

        Map.BackFromMulti(result);
    }

    public static void AfterTransationInMultiplayerShop()
    {
        SaveMultiplayerChanges();
    }

    /// <summary>
    /// Switches to open world: makes sure one ship is active, banks pending mission experience,
    /// drops the area's mission and ends any town attack.
    /// </summary>
    public static void StartOpenWorld()
    {
        ActivateOneShipInPort();

        if (missionDamage > 0)
        {
            ProcessMissionDamage();
            AddExperience(missionDamage);
        }
        missionDamage = 0;

        RemoveMission(GetMission(area));
        attackTown = false;

        openWorld = true;
    }

    /// <summary>
    /// Leaves open world at nextLocation. Arriving at the next base to attack or at the base under
    /// siege sets attackingEnemyBase and skips saving; any other arrival saves.
    /// </summary>
    public static void SwitchToTown()
    {
        openWorld = false;
        area = nextLocation.area;
        attackingEnemyBase = maxBaseArea + 1 == area;

        ProcessBuildings();

        if (area == special.GetBaseUnderSiege()) attackingEnemyBase = true;
        else Save();
    }

    /// <summary>
    /// Sails the active fleet from area to nextLocation. It may redirect the trip into an
    /// encounter, then adds trip experience and time, charges the town fee, moves the ships and
    /// saves on arrival in a base or town.
    /// </summary>
    public static void StartTrip()
    {
        // A home party whose reputation falls below Reputation.smuggler is dropped back to
        // freelancer.
        if (homeParty != eParty.freelancer && !(GetReputation(homeParty) >= Reputation.smuggler))
            homeParty = eParty.freelancer;

        openWorld = false; // conditional end of Open World

        int num = GetNumberOfLifeShipsInThisArea();
        // With no living ship the game is reinitialized, which reloads the stored save or starts a
        // new game.
        if (num < 1)
        {
            // u nas nie mozna respic
            initialized = false;
            Init();
            return;
        }

        isSailing = true;

        if (missionDamage > 0)
        {
            ProcessMissionDamage();
            AddExperience(missionDamage);
        }
        missionDamage = 0;

        bool randomTimePass = MUI_data.Get(eCheck.randomPassTime);
        if (!nextLocation)
        {
            Debug.LogError("StartTrip  has no nextLocation");
            return;
        }
        expensiveCargo = nextLocation.GetExpensiveCargo();
        cheapCargo = nextLocation.GetCheapCargo();
        if (attackingEnemyBase)
        {
            attackingEnemyBase = false;
            if (nextLocation.area == area)
                Save();
        }
        // A town attack drops its mission and saves the departure.
        if (attackTown)
        {
            RemoveMission(GetMission(area));
            Save();
        }
        else
        {
            if (!IsInBaseOrTown())
                RemoveMission(GetMission(area));
            else Save();
        }

        foreach (Manifest m in manifest)
        {
            if (m != null && m.ship)
            {
                m.ship.UnloadAllAmmo();
            }
        }


        tmpMission = null;

        if (!attackTown && GetLevel() > 5)
        {
            Location l = Map.GetLocation(area);
            if ((l.type == eLoc.town || l.type == eLoc.@base))
                if (nextLocation.type == eLoc.town)
                {
                    // Encounter hour is (area + destination + day + hour) mod 24: 267 + 260 + 3 +
                    // 9 = 539 gives 11. With no job, 11–13 means a Spanish pursuit if Spain is not
                    // home and its reputation is below smuggler. An active ship whose typeID / 100
                    // is 17 forces hour 0, a pirate encounter.
                    int encounterHour = (area + nextLocation.area + day + hour) % 24;
                    foreach (Manifest m in manifest)
                        if (m != null && m.area == area && m.activeShip && m.IsShip())
                            if (m.typeID / 100 == 17)
                            {
                                encounterHour = 0;
                                break;
                            }
                    if (job.Has() && job.GetJobType() == eJob.escort)
                        GeneratePiratesMission();
                    else if (job.Has() && job.GetJobType() == eJob.smuggle && encounterHour < 18)
                        GenerateSmugglingMission();
                    else if (job.Has() && encounterHour < 18)
                        GeneratePiratesMission();
                    else if (encounterHour < 8)
                        GeneratePiratesMission();
                    else if (encounterHour >= 8 && encounterHour < 11 && homeParty != eParty.british
                          && !(GetReputation(eParty.british) >= Reputation.smuggler))
                        GeneratePursuitMission(eParty.british);
                    else if (encounterHour >= 11 && encounterHour < 14 && homeParty != eParty.spain
                          && !(GetReputation(eParty.spain) >= Reputation.smuggler))
                        GeneratePursuitMission(eParty.spain);
                    else if (encounterHour >= 14 && encounterHour < 17 && homeParty != eParty.french
                          && !(GetReputation(eParty.french) >= Reputation.smuggler))
                        GeneratePursuitMission(eParty.french);
                    else if (encounterHour >= 17 && encounterHour < 19 && homeParty != eParty.denmark
                          && !(GetReputation(eParty.denmark) >= Reputation.smuggler))
                        GeneratePursuitMission(eParty.denmark);
                    else if (encounterHour >= 19 && encounterHour < 21 && homeParty != eParty.netherland
                          && !(GetReputation(eParty.netherland) >= Reputation.smuggler))
                        GeneratePursuitMission(eParty.netherland);
                    // A generated encounter becomes the trip's destination and ends any town
                    // attack.
                    if (tmpMission != null)
                    {
                        attackTown = false;
                        nextLocation = Map.GetLocation(tmpMission.area);
                    }
                }
        }

        int dist = Map.GetDistanceInMiles(area, nextLocation.area);
        // Ads become allowed only on a trip from above area 200 to below it.
        if (area > 200 && nextLocation.area < 200)
            canShowAdsInCurrentTrip = true;
        else
            canShowAdsInCurrentTrip = false;

        int oldArea = area;
        area = nextLocation.area;
        // Experience is 1 + dist / 40, capped at 8: 200 miles gives 6.
        AddExperience(Mathf.Min(8, 1 + dist / 40));
        // TripHours(200) is 40 with no upgrades. From hour 9 that is hour 49, which rolls into two
        // more days and hour 1.
        int d = TripHours(dist);
        if (Platform.testScreenshotsActive && Platform.testScreenshotsNoTripHours) d = 0;
        hour += d;
        day += hour / 24;
        hour = hour % 24;
        pseudominute = 0;
        // With random time passing, an arrival after hour 22 moves to the next day, and any
        // arrival before hour 4 is set to a random hour 5–11.
        if (randomTimePass)
            if (!Platform.testScreenshotsActive || !Platform.testScreenshotsNoTripHours)
            {
                if (hour > 22)
                {
                    day++;
                    hour = UnityEngine.Random.Range(5, 12);
                }
                if (hour < 4)
                    hour = UnityEngine.Random.Range(5, 12);
            }

        GameDate.Init();

        if (IsInTown())
            if (!IsTownConquered(area))
            {
                // The fee is computed on oldArea before the ships move below, because it sums the
                // active ships still in the departure area.
                AddGold(-GetTownFeeForCurrentFleet(nextLocationParty, oldArea));
                if (GetGold() < 0)
                    SetGold(0);
            }

        // Active ships follow the player to the new area; inactive ones stay behind.
        foreach (Manifest m in manifest)
            if (m != null && m.area == oldArea && m.activeShip && m.IsShip())
                m.area = area;

        attackingEnemyBase = maxBaseArea + 1 == area;
        if (area == special.GetBaseUnderSiege()) attackingEnemyBase = true;

        ProcessBuildings();
        if (IsInBaseOrTown())
        {
            if (task > 6) RemoveAllMissions();
            Save();
        }
    }

    /// <summary>
    /// Runs BData.Process on every building of the current base, and only inside a captured base.
    /// </summary>
    public static void ProcessBuildings()
    {
        if (IsInBase())
        {
            Manifest[] temp = GetBuildingsInThisBase();
            foreach (Manifest m in temp)
                if (m != null)
                    BData.Process(m);
        }
    }

    public static int TripHours(int dist)
    {
        // Hours are dist / 5, or dist / 6 with upgrade 3, or dist / 7 with upgrade 4, which takes
        // precedence: 210 miles gives 42, 35 or 30.
        return upgrade.Has(4) ? dist / 7 : (upgrade.Has(3) ? dist / 6 : dist / 5);
    }

    public static bool IsNobleMerchant()
    {
        Location loc = Map.GetLocation(area);
        // True in a town whose party's reputation is above Reputation.nobleMerchant.
        return (loc.type == eLoc.town && !(GetReputation(loc.party) <= Reputation.nobleMerchant));
    }

    public static int GetTownFeeForCurrentFleet(eParty p)
    {
        return GetTownFeeForCurrentFleet(p, area);
    }

    /// <summary>
    /// Sums PortFee of the active ships in lArea. The sum is waived above merchant reputation,
    /// doubled at or below sailor reputation, and paid once in between. Non-nation parties charge
    /// nothing.
    /// </summary>
    public static int GetTownFeeForCurrentFleet(eParty p, int lArea)
    {
        if (Party.IsNation(p))
        {
            int fee = 0;
            float r = GetReputation(p);
            int mul = 1;
            if (r > Reputation.merchant)
                mul = 0;
            else if (r <= Reputation.sailor)
                mul = 2;
            foreach (Manifest m in manifest)
                if (m.activeShip && m.IsShip() && m.area == lArea)
                    fee += m.PortFee();
            fee *= mul;
            return fee;
        }
        return 0;
    }

    public static bool CanSailTo(int newArea, eParty p)
    {
        // Re-entering the current area is allowed only during a base or town attack.
        if (newArea == area && attackingEnemyBase) return true;
        if (newArea == area && attackTown) return true;
        if (area == newArea) return false;
        if (IsTownConquered(newArea)) return true;
        if (newArea > 99 && newArea < 200)
        {
            float r = GetReputation(p);
            if (r < Reputation.smuggler) return false;
        }
        return true;
    }

    public static bool CanAutoSailTo(int newArea, eParty p)
    {
        // Staying put always passes. Otherwise the target must be conquered. Areas of 1000 and up
        // must also be uncovered to pass early, and 100–199 still need smuggler reputation.
        if (newArea == area) return true;

        // cannot use CanSailTo here, because there is no attack on base or town
        if (!IsTownConquered(newArea)) return false;
        if (newArea >= 1000 && IsTownUncovered(newArea)) return true;

        if (newArea > 99 && newArea < 200)
        {
            float r = GetReputation(p);
            if (r < Reputation.smuggler) return false;
        }
        return true;
    }

    /// <summary>
    /// Sums crew over all ships anywhere, cuts it by 30% with upgrade 16 and never returns below 1:
    /// 50 crew gives 35.
    /// </summary>
    public static int GetCrewPayment()
    {
        int i = 0;
        foreach (Manifest m in manifest)
            if (m.type == eManifest.ship) i += m.crew;
        if (upgrade.Has(16))
            i = (int)(i * 0.7f);
        return Mathf.Max(1, i);
    }

    /// <summary>
    /// Each ship loses a random 0 to num − 1 crew, where num is half its crew over the minimum and
    /// must exceed 1. With 30 crew and a minimum of 20, num is 5, so 0–4 leave. A total of 1 is
    /// reported as 2, though only 1 was removed.
    /// </summary>
    public static int Deserters()
    {
        int des = 0;
        foreach (Manifest m in manifest)
            if (m.type == eManifest.ship)
            {
                int num = (m.crew - ShipData.GetMinCrew(m.typeID)) / 2;
                if (num > 1)
                {
                    int n = UnityEngine.Random.Range(0, num);
                    des += n;
                    m.crew = m.crew - n;
                }
            }
        if (des == 1) des = 2;
        return des;
    }

    /// <summary>
    /// Needs an active ship in this area with upgrade 24 and at least 20 explball.
    /// </summary>
    public static bool HaveFleetToAttackTown()
    {
        foreach (Manifest m in manifest)
            if (m.type == eManifest.ship && m.area == area && m.activeShip)
                if (m.upgrade.Has(24))
                    if (m.hold.GetCount(eCargo.explball) > 19)
                        return true;
        return false;
    }

    public static int ShipsInTownsCount()
    {
        int res = 0;
        Location l;
        foreach (Manifest m in manifest)
            if (m.type == eManifest.ship)
            {
                l = Map.GetLocation(m.area);
                if (l && l.type == eLoc.town)
                    res++;
            }
        return res;
    }

    /// <summary>
    /// Largest building count among areas 0 to maxBaseArea; 0 when no base is captured.
    /// </summary>
    public static int GetMaxHousesCountInBase()
    {
        int res = 0;
        int temp;
        for (int i = 0; i < maxBaseArea + 1; i++)
        {
            temp = 0;
            foreach (Manifest m in manifest)
                if (m.type == eManifest.building && m.area == i)
                    temp++;
            if (temp > res)
                res = temp;
        }
        return res;
    }

    public static int TotalShipsCount()
    {
        int res = 0;
        foreach (Manifest m in manifest)
            if (m.type == eManifest.ship)
                res++;
        return res;
    }

    public static int CountShipOfType(eShipType type)
    {
        int res = 0;
        foreach (Manifest m in manifest)
            if (m != null && m.type == eManifest.ship && ShipData.Get(m.typeID).type == type)
                res++;
        return res;
    }

    /// <summary>
    /// Swaps the two entries in the array and swaps their ships' world positions. Both manifests
    /// must have spawned ships.
    /// </summary>
    public static void ChangeShipOrder(Manifest m1, Manifest m2)
    {
        for (int i = 0; i < manifest.Length; i++)
            if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(manifest[i], m1))
                manifest[i] = m2;
            else if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(manifest[i], m2))
                manifest[i] = m1;
        Vector3 pos = m1.ship.transform.position;
        m1.ship.transform.position = m2.ship.transform.position;
        m2.ship.transform.position = pos;
    }

    /// <summary>
    /// Games on rules version 1 or later allow 2 ships, 3 with upgrade 28 and 4 with upgrade 29.
    /// Older games allow 1024.
    /// </summary>
    public static int GetMaxFleetSize()
    {
        if (special.GetGameRulesVersion() >= 1)
        {
            return upgrade.Has(29) ? 4 : (upgrade.Has(28) ? 3 : 2);
        }
        else
        {
            return 1024;
        }
    }

    /// <summary>
    /// In a base or town with no active ship here, the first ship in this area is activated.
    /// </summary>
    public static void ActivateOneShipInPort()
    {
        if (!IsInBaseOrTown()) return;
        foreach (Manifest m in manifest)
            if (m != null && m.type == eManifest.ship && m.area == area && m.activeShip) return;
        foreach (Manifest m in manifest)
            if (m != null && m.type == eManifest.ship && m.area == area)
            {
                m.activeShip = true;
                break;
            }
    }

    /// <summary>
    /// Smuggler reputation is 0 - 1 of range, where 0 means smuggler unfriendly, and 1 - best smuggler friend
    /// </summary>  
    public static float GetReputationSmuggler()
    {
        return (reputationSmuggler * 0.01f);
    }

    public static float SmugglerPriceMul()
    {
        // Reputation 50 gives 2.0, and the range is 1.0 to 3.0.
        return 1 + GetReputationSmuggler() * 2;
    }

    /// <summary>
    /// Ferry reputation is 0 - 1 of range, where 0 means ferry unfriendly, and 1 - best ferry friend
    /// </summary>  
    public static float GetReputationFerry()
    {
        return (reputationFerry * 0.01f);
    }

    public static float FerryPriceMul()
    {
        // Reputation 50 gives 3.0, and the range is 1.0 to 5.0.
        return 1 + GetReputationFerry() * 4;
    }

    public static void AddReputationPassenger(int i)
    {
        reputationFerry = Mathf.Clamp(reputationFerry + i, 0, 100);
        RaiseChangesCounter();
    }

    public static void AddReputationSmuggler(int i)
    {
        reputationSmuggler = Mathf.Clamp(reputationSmuggler + i, 0, 100);
        RaiseChangesCounter();
    }

    public static void AddShipPlans(int id, int percent)
    {
        SetShipPlans(id, percent, true);
    }

    /// <summary>
    /// Rebuild lost ship. Eg. taken from player after surrender or captured by pirates
    /// </summary>
    public static void RestoreShipPlans(int id, int percent)
    {
        SetShipPlans(id, percent, false);
    }

    /// <summary>
    /// Ship type 'id' will unlock for extra (val1/100)% exp
    /// </summary>       
    public static void SetShipPlans(int id, int percent, bool increase)
    {
        if (shipPlans == null)
        {
            shipPlans = new int[2];
            shipPlans[0] = id;
            shipPlans[1] = Mathf.Clamp(percent, 0, 100);
            RaiseChangesCounter();
            PrintPlans();
            return;
        }
        int vars = shipPlans.Length;
        for (int i = 0; i < vars; i += 2)
            if (shipPlans[i] == id)
            {
                if (increase)
                    shipPlans[i + 1] = Mathf.Clamp(shipPlans[i + 1] + percent, 0, 100);
                else
                    shipPlans[i + 1] = Mathf.Clamp(Mathf.Max(shipPlans[i + 1], percent), 0, 100);
                PrintPlans();
                RaiseChangesCounter();
                return;
            }
        int[] temp = shipPlans;
        shipPlans = new int[vars + 2];
        int j = 0;
        for (; j < vars; j++)
            shipPlans[j] = temp[j];
        shipPlans[j] = id;
        shipPlans[j + 1] = percent;
        RaiseChangesCounter();
        PrintPlans();
    }

    public static void PrintPlans()
    {
    }

    public static int[] GetShipPlans()
    {
        return shipPlans;
    }

    /// <summary>
    /// Grants 10–49% plans for the military ship ShipData picks for maxMap and returns the
    /// localized message.
    /// </summary>
    public static string FoundShipPlans()
    {
        if (special == null) return string.Empty;
        int a = ShipData.GetMilitaryShip(maxMap);
        int mod = UnityEngine.Random.Range(10, 50);
        ShipDataElement shipel = ShipData.Get(a);
        string aname = ShipData.GetTypeName(a);
        int cnum = shipel.GetTotalGunsCount(true, true);
        Player.AddShipPlans(a, mod);
        return Trl.GetFormat("tShipBlueprintsFor",
                             string.Empty + mod, aname, string.Empty + cnum);
    }

    public static int GetTreasureMap()
    {
        return (special.GetTreasureMap());
    }

    public static bool HaveTreasureMap()
    {
        return GetTreasureMap() > 0 ? true : false;
    }
    public static bool CanAddNextTreasureMap()
    {
        return GetTreasureMap() <= 0 ? true : false;
    }

    public static bool FoundNextTreasureMap_FromWreck()
    {
        return FoundNextTreasureMap(25);
    }

    public static bool FoundNextTreasureMap_FromFloatingSailor()
    {
        return FoundNextTreasureMap(10);
    }

    public static bool FoundNextTreasureMap_FromCapturedPirateShip()
    {
        return FoundNextTreasureMap(35);
    }

    public static bool FoundNextTreasureMap_FromTreasureIslandChest()
    { 
        return FoundNextTreasureMap(25);
    }

    public static bool FoundNextTreasureMap()
    {
        return FoundNextTreasureMap(100);
    }

    public static void ResetTreasureMap()
    {
        special.SetTreasureMap(0);
        currTreasureIslandId = 0;
        currTreasureIslandTownId = 0;
        RaiseChangesCounter();
    }

    /// <summary>
    /// A positive map value means a map is held; zero or negative allows a new one. The roll
    /// succeeds when Random.Range(0, 100) is below chance, e.g. 25%. A new map is 1 from 0, or −n +
    /// 1 from −n, so −2 becomes 3.
    /// </summary>
    private static bool FoundNextTreasureMap(int chance)
    {
        if (special == null) return false;
        int tm = 0;
        if (!CanAddNextTreasureMap()) return false;
        if (UnityEngine.Random.Range(0, 100) >= chance) return false;

        if (GetTreasureMap() == 0) tm = +1;
        else if (GetTreasureMap() < 0) tm = -GetTreasureMap() + 1;
        else return false;
        
        PairTownTreasureIsland pair = Map.SelectRandomTreasureIsland();
        if (pair == null) return false;
        currTreasureIslandId = pair.treasureIslandId;
        currTreasureIslandTownId = pair.townId;

        special.SetTreasureMap(tm);
        RaiseChangesCounter();
        return true;
    }

    public static void OnFoundTreasureOnTreasureIsland()
    {
        if (special == null) return;

        // Negating keeps the map count as the magnitude while marking it as no longer active: 3
        // becomes −3.
        special.SetTreasureMap(-special.GetTreasureMap());
        currTreasureIslandId = 0;
        currTreasureIslandTownId = 0;
        RaiseChangesCounter();
    }

    public static string GetNextTreasureMapFoundText()
    {
        return HaveTreasureMap() ? Trl.Get("tFoundTreasureMap") : string.Empty;
    }

    /// <summary>
    /// Entering saves the selected ship and hides every spawned ship. Leaving removes the preview
    /// ship first, shows all ships again and reselects the saved one.
    /// </summary>
    public static void OnSetShipBookMode(bool on)
    {
        shipBookMode = on;
        if (on)
            shipBeforeBookMode = ShipControl.GetShip();
        else
            RemoveShipBookShip();
        foreach (Manifest m in manifest)
            if (m.ship)
                m.ship.gameObject.SetActive(!shipBookMode);
        if (on)
            ShipControl.SelectShip(null);
        else
            ShipControl.SelectShip(shipBeforeBookMode);
        CameraMovement.ResetCameraOnSetShipBookMode(on);
    }

    /// <summary>
    /// Only one preview exists at a time. The previous one is removed, and a new isShipBook
    /// manifest is added, which GetSaveString leaves out.
    /// </summary>
    public static void CreateShipBookShip(int typeID)
    {
        RemoveShipBookShip();
        Manifest m = new Manifest();
        m.isShipBook = true;
        m.Init(eManifest.ship, typeID);
        m.hold.Clear();
        AddManifest(m);
        SpawnNewShip(m, true);

        CameraMovement.ResetCameraOnChangeShipBook();
    }

    public static void RemoveShipBookShip()
    {
        // Removes the selected ship only when it is a preview.
        if (ShipControl.GetShip() && ShipControl.GetShip().manifest.isShipBook)
            RemoveShip(ShipControl.GetShip().manifest);
    }

    public static void WeeklyMaintanence()
    {
        foreach (Manifest m in manifest)
            m.Maintanence();
    }

    /// <summary>
    /// ustawienie flagi z inventory
    /// </summary>
    public static void SetMyFlag(int i)
    {
        if (special != null) special.SetFlag(i);
    }

    public static int GetMyFlag()
    {
        return (special == null) ? 0 : special.GetFlag();
    }

    public static bool HaveUsedFreeBonusItem(int id)
    {
        if (usedFreeBonusItems == null) return false;
        for (int i = 0; i < usedFreeBonusItems.Length; i++)
            if (usedFreeBonusItems[i] == id) return true;
        return false;
    }

    /// <summary>
    /// Appends id, growing the array by one.
    /// </summary>
    public static void SetUsedFreeBonusItem(int id)
    {
        int i = 0;
        if (usedFreeBonusItems != null)
        {
            int[] temp = usedFreeBonusItems;
            usedFreeBonusItems = new int[temp.Length + 1];
            i = 0;
            for (; i < temp.Length; i++)
                usedFreeBonusItems[i] = temp[i];
        }
        else usedFreeBonusItems = new int[1];
        usedFreeBonusItems[i] = id;
    }

    /// <summary>
    /// Empties that cargo from every manifest with a hold in this area, buildings included, and
    /// returns the total removed.
    /// </summary>
    public static int ClearCargoInAllShips(eCargo cargo)
    {
        int num = 0;
        foreach (Manifest m in manifest)
            if (m != null && m.area == area && m.hold != null && m.hold.GetCount(cargo) > 0)
            {
                num += m.hold.GetCount(cargo);
                m.hold.ClearCargo(cargo);
            }
        return num;
    }

    public static float GetReputationCaptain()
    {
        return reputationCaptain * 0.01f;
    }

    public static void AddReputationCaptain(int i)
    {
        if (i < 0)
            Message.Show(Trl.GetFormat("tCaptainReputationChange", string.Empty + i), 5f);
        else
            Message.Show(Trl.GetFormat("tCaptainReputationChange", "+" + i), 5f);
        // Clamped to 0–100 after the message shows the requested change.
        reputationCaptain = Mathf.Clamp(reputationCaptain + i, 0, 100);
    }

    /// <summary>
    /// Number of crew np.: 1-4.
    /// </summary>
    public static int HirePrice()
    {
        // Reputation 100 gives 5 − 4 = 1.
        return 5 - reputationCaptain / 21; // 4 - 25 reputation; 5 - 0 reputation
    }

    public static float HireCrewMul()
    {
        // Reputation 25 gives 1.5, and 100 gives 3.0.
        return 1.0f + reputationCaptain * 0.02f;
    }

    /// <summary>
    /// Every non-ship manifest in an area above 99 is moved into a base area chosen by
    /// FindFreeAreaForBuilding.
    /// </summary>
    private static void FixMissingBuildings()
    {
        foreach (Manifest m in manifest)
            if (m != null && !m.IsShip() && m.area > 99)
            {
                m.area = FindFreeAreaForBuilding(m.typeID);
                Debug.Log("Missing building " + m.typeID + " moved to area " + m.area);
            }
    }

    /// <summary>
    /// First area from 0 to 19 with no building of that typeID; 20 when all of them already have
    /// one.
    /// </summary>
    private static int FindFreeAreaForBuilding(int typeID)
    {
        int area = 0;
        for (; area < 20; area++)
        {
            bool isEmpty = true;
            foreach (Manifest m in manifest)
                if (m != null && !m.IsShip() && m.area == area && m.typeID == typeID)
                    isEmpty = false;

            if (isEmpty) return area;
        }
        return area;
    }

    public static Color GetCustomizedShipColor(int i)
    {
        if (customizedShipColors != null && i >= 0 && i < customizedShipColors.Length)
            return customizedShipColors[i];
        // Out-of-range or unset slots read as white.
        return new Color(1.0f, 1.0f, 1.0f, 1.0f); // White
    }

    public static void SetCustomizedShipColor(int i, Color col)
    {
        if (customizedShipColors != null && i >= 0 && i < customizedShipColors.Length)
        {
            customizedShipColors[i] = col;
            RaiseChangesCounter();
        }
    }

    /// <summary>
    /// Should be called only on server when using world servers
    /// </summary>
    public static bool IsNetBannedPlayerID(uint uid)
    {
        if (netBannedPlayersIDs == null) return false;
        for (int i = 0; i < netBannedPlayersIDs.Length; i++)
            if (netBannedPlayersIDs[i] == uid) return true;
        return false;
    }

    /// <summary>
    /// Should be called only on server when using world servers
    /// </summary> 
    public static void AddNetBannedPlayerID(uint uid, string name)
    {
        uint[] tempIDs = Player.netBannedPlayersIDs;
        string[] tempNames = Player.netBannedPlayersNames;
        if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(tempIDs, null)) Player.netBannedPlayersIDs = new uint[tempIDs.Length + 1];
        else Player.netBannedPlayersIDs = new uint[1];
        if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(tempNames, null)) Player.netBannedPlayersNames = new string[tempNames.Length + 1];
        else Player.netBannedPlayersNames = new string[1];
        int i;
        if (tempIDs != null)
            for (i = 0; i < tempIDs.Length; i++)
                Player.netBannedPlayersIDs[i] = tempIDs[i];
        if (tempNames != null)
            for (i = 0; i < tempNames.Length; i++)
                Player.netBannedPlayersNames[i] = tempNames[i];
        Player.netBannedPlayersIDs[Player.netBannedPlayersIDs.Length - 1] = uid;
        Player.netBannedPlayersNames[Player.netBannedPlayersNames.Length - 1] = name;
        RaiseChangesCounter();
        netBannedPlayersChanged = true;
    }

    public static void ClearNetBannedPlayersIDs(bool saveChanges)
    {        
        // Does nothing when both lists are already null; otherwise it clears both, flags the
        // change and stores at once if asked.
        if (netBannedPlayersIDs!=null || netBannedPlayersNames!=null ) {
            netBannedPlayersIDs = null;
            netBannedPlayersNames = null;
            RaiseChangesCounter();

            netBannedPlayersChanged = true;
            if (saveChanges)
                SaveMultiplayerChanges();
        }
    }

    public static bool HasRemovedAds()
    {
        return special != null && special.HasRemovedAds();
    }

    /// <summary>
    /// True when the name carries a save UID made by GenerateSaveUID ("#!" and digits).
    /// </summary>
    public static bool HaveSaveUIDInNetName(string netName)
    {
        // "Ann#!128000" passes; "#!" alone or "#!x1" fails, since a digit must follow.
        if (netName == null)
            return false;
        int i = netName.IndexOf("#!");
        return i >= 0 && i + 2 < netName.Length && char.IsDigit(netName[i + 2]);
    }
}
