/*
 * Loads the game's design tables from CSV text assets under Resources into ID-keyed dictionaries
 * at startup. It also keeps the player's profile, per-stage records, items and unlocks in one JSON
 * object that is written to save.json under the persistent data path. Awake loads the sprite
 * sheets first, then runs the table loaders in an order where later steps look up earlier ones:
 * patterns before stages, and stages and dresses before the starting boss is picked. Each loader
 * reads row 0 as header names and maps every later row into one object by column name, through a
 * csvTable field the loaders share. The Set methods write in-memory state into saveJSON and only
 * SaveMergedJSON puts it on disk, while the Get methods read saveJSON back, so saveJSON must be
 * non-null first (MakeNewPlayer creates a fresh one). Run state such as lives, coins, continue
 * cost and item buffs is reset by ResetPlayerEquip and then adjusted by CalculateBuff.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using Fungus;
using UnityEngine.SocialPlatforms;
using UnityEngine.Analytics;

public class DataManager : MonoBehaviour {

    //Singleton
    private static DataManager _instance;

    /// <summary>
    /// Lazy singleton: the first read searches the scene for an existing DataManager and, only when
    /// none exists, creates a new GameObject with one attached. A component created this way runs
    /// Awake, and so all CSV loading, as soon as AddComponent returns, but it has none of the
    /// inspector-assigned references such as bulletPrefab or shootingScene.
    /// </summary>
    public static DataManager instance {
        get {
            // Unity's overloaded truth test also treats a destroyed DataManager as absent, so
            // after its object is destroyed the next read searches again instead of returning the
            // dead component.
            if (!_instance) {
                _instance = FindObjectOfType (typeof(DataManager)) as DataManager;
                if (!_instance) {
                    GameObject container = new GameObject ("DataManager");
                    _instance = container.AddComponent<DataManager> ();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Reset to zero by ResetPlayerEquip at the start of each run.
    /// </summary>
    [HideInInspector]
    public int firedBulletCount;

    /// <summary>
    /// When not assigned in the inspector, Awake looks these up as direct children named
    /// PoolManager and BackKeyManager of this object.
    /// </summary>
    [HideInInspector]
    public Transform poolManager, backKeyManager;

    public Transform shootingScene;  

    /// <summary>
    /// Found by the Player tag in Awake only when left unassigned; it stays null if no object with
    /// that tag is active at that moment, and the boss reference below works the same way with the
    /// Boss tag.
    /// </summary>
    [HideInInspector]
    public GameObject playerObject;
    [HideInInspector]
    public GameObject bossObject;

    public GameObject bulletPrefab, enemyPrefab;

    [HideInInspector]
    public Sprite coinSprite;

    /// <summary>
    /// Filled in Awake from sprite sheets in Resources and searched by sprite name when the Bullet,
    /// Enemy, FinalAction and Bomb tables resolve their image columns, so these arrays must be
    /// loaded before those loaders run.
    /// </summary>
    [HideInInspector]
    public Sprite[] bullets;
    [HideInInspector]
    public Sprite[] enemys;
    [HideInInspector]
    public Sprite[] buttons;

    /// <summary>
    /// Taken from ButtonBombCharger.instance in Awake when empty; ResetPlayerEquip zeroes its
    /// bonuses and bomb count, and CalculateBuff then writes item bonuses onto it.
    /// </summary>
    public ButtonBombCharger buttonBomb;

    /// <summary>
    /// Found in the scene in Awake when unassigned; it must exist before GetGameInfoFromCSV, which
    /// clears its cache and sets its active language.
    /// </summary>
    public Localization localization;

    public UnityEngine.UI.Text currentCoinText;

    /// <summary>
    /// Holds the whole save file as one JSON object with the keys playerInfo, clearedStage,
    /// failedStage, userItem and unlockedItem. Every Set method edits it in memory, and the file
    /// changes only when SaveMergedJSON runs.
    /// </summary>
    public JSONObject saveJSON;

    int currentBombNumber;
    int currentFANumber;

    /// <summary>
    /// IDs of items queued for the next run; CalculateBuff applies and then empties it, and
    /// SetUserItem mirrors it into saveJSON.
    /// </summary>
    public List<string> userItem = new List<string> ();

    /// <summary>
    /// Resource folder prefixes. Resources.Load paths are relative to a Resources folder and carry
    /// no file extension, so a table is loaded as this prefix plus its bare name, as in CSV/Bullet.
    /// </summary>
    [HideInInspector]
    public readonly string CSV_FILE_PATH = "CSV/";
    [HideInInspector]
    public readonly string BOSS_INFO_PATH = "Images/Enemy/";
    [HideInInspector]
    public readonly string ENEMY_IMAGE_PATH = "Images/Enemy/";
    [HideInInspector]
    public readonly string FINAL_ACTION_PREFAB_PATH = "Prefabs/FA/";
    [HideInInspector]
    public readonly string FINAL_ACTION_DAMAGE_PREFAB_PATH = "Prefabs/Dead/";
    [HideInInspector]
    public readonly string BULLET_IMAGE_PATH = "Images/Bullet/";
    [HideInInspector]
    public readonly string DRESS_IMAGE_PATH = "Images/Illust/";
    [HideInInspector]
    public readonly string DRESS_INGAME_IMAGE_PATH = "Images/Enemy/";
    [HideInInspector]
    public readonly string BUTTON_IMAGE_PATH = "Images/Buttons/";
    [HideInInspector]
    public readonly string COIN_IMAGE_PATH = "Images/Bullet/coin";
    [HideInInspector]
    public readonly string STAGE_IMAGE_PATH = "Images/Background/";

    /// <summary>
    /// Each table dictionary is keyed by the value of that table's ID column. Filling uses Add, so
    /// a duplicate ID in a CSV throws ArgumentException and stops the rest of Awake.
    /// </summary>
    public Dictionary<string, Names> names = new Dictionary<string, Names> ();
    public Dictionary<string, Descriptions> descriptions = new Dictionary<string, Descriptions> ();
    public Dictionary<string, Terms> terms = new Dictionary<string, Terms> ();
    public Dictionary<string, Bullet> bullet = new Dictionary<string, Bullet> ();
    public Dictionary<string, Enemy> enemy = new Dictionary<string, Enemy> ();
    public Dictionary<string, Shot> shot = new Dictionary<string, Shot> ();
    public Dictionary<string, Move> move = new Dictionary<string, Move> ();
    public Dictionary<string, FinalAction> finalAction = new Dictionary<string, FinalAction> ();
    public Dictionary<string, Pattern> patterns = new Dictionary<string, Pattern> ();
    public Dictionary<string, Bomb> bomb = new Dictionary<string, Bomb> ();
    public Dictionary<string, Dress> dress = new Dictionary<string, Dress> ();
    public Dictionary<string, Item> item = new Dictionary<string, Item> ();
    public Dictionary<string, BossInfo> bossInfo = new Dictionary<string, BossInfo> ();
    public Dictionary<string, StageInfo> stageInfo = new Dictionary<string, StageInfo> ();

    /// <summary>
    /// Failed-run count per stage ID; SetFailedStage increments it and GetFailedStage replaces it
    /// from the save.
    /// </summary>
    public Dictionary<string, int> failedStage = new Dictionary<string, int>();
    /// <summary>
    /// Clear records per stage ID, kept across sessions: clear count, best time, best coin gain,
    /// and how often each final action and bomb was equipped on a clear.
    /// </summary>
    public Dictionary<string, StageClearInfo> stageClearInfo = new Dictionary<string, StageClearInfo>();

    //CurrentStage
    public string currentStageID = "stage001_001";
    /// <summary>
    /// The default currentStageID above must exist in the StageInfo table, because Awake derives
    /// this boss ID from it. ResetPlayerEquip later goes the other way and sets the stage from this
    /// boss's start stage.
    /// </summary>
    public string currentBossID = "boss001";

    /// <summary>
    /// These run values are stored in ObscuredTypes fields, which keep them masked in memory. The
    /// public int and bool properties convert implicitly on each read and write, so callers see
    /// plain values.
    /// </summary>
    ObscuredInt _live = 1;
    public int live {
        get { return _live; }
        set { _live = value; }
    }
    ObscuredInt _remainADs = 5;
    public int remainADs {
        get { return _remainADs; }
        set { _remainADs = value; }
    }
    //currentClearTime
    public float currentClearTime = float.PositiveInfinity;

    /// <summary>
    /// Coins picked up in the current stage. Together with lastCoinInStage it gives the gain that
    /// SetClearedStage records, and CalculateCoinsInStage moves it into the player's gold and
    /// zeroes both.
    /// </summary>
    ObscuredInt _currentCoinInStage = 0;
    [HideInInspector]
    public int currentCoinInStage {
        get { return _currentCoinInStage; }
        set { _currentCoinInStage = value; }
    }
    [HideInInspector]
    public ObscuredInt lastCoinInStage = 0;
    /// <summary>
    /// Coin multiplier per pickup; ResetPlayerEquip sets it back to 1 and CalculateBuff multiplies
    /// it by item coin values.
    /// </summary>
    [HideInInspector]
    public ObscuredInt currentCoinPerChip = 1;
    /// <summary>
    /// Proxies playerInfo.userGold and has no storage of its own, so reading it before Awake
    /// creates playerInfo throws NullReferenceException.
    /// </summary>
    [HideInInspector]
    public int totalCoin {
        get { return playerInfo.userGold; }
        set { playerInfo.userGold = value; }
    }
    /// <summary>
    /// Set to the table's continuePrice when GameInfo loads, and set back to that price by
    /// ResetPlayerEquip at each run start.
    /// </summary>
    public int costForContinue {
        get { return _costForContinue; }
        set { _costForContinue = value; }
    }
    ObscuredInt _costForContinue;
    /// <summary>
    /// Death distance for the player, 0.05 by default; ResetPlayerEquip restores 0.05 and
    /// CalculateBuff scales it by item hit-point factors.
    /// </summary>
    ObscuredFloat _distanceOfPlayerDeath = 0.05f;
    public float distanceOfPlayerDeath {
        get { return _distanceOfPlayerDeath; }
        set { _distanceOfPlayerDeath = value; }
    }
    [HideInInspector]
    public BULLET_PROPERTY ignoreBulletProperty = BULLET_PROPERTY.NONE;

    [HideInInspector]
    public ObscuredInt clearedStageCount = 0;
    /// <summary>
    /// gameInfo is a component added to this GameObject in Awake, while playerInfo is a plain
    /// object created there; both are null until Awake runs.
    /// </summary>
    public GameInfo gameInfo;
    public PlayerInfo playerInfo;
    /// <summary>
    /// Reset to zero by ResetPlayerEquip and reported in the analytics event sent on player death.
    /// </summary>
    public float totalClearTime;
    float countedPlaytime;
    /// <summary>
    /// Read by MakeNewPlayer: guest play inside the editor keeps a random ID instead of the
    /// platform account.
    /// </summary>
    ObscuredBool _isGuestPlay = false;
    public bool isGuestPlay {
        get { return _isGuestPlay; }
        set { _isGuestPlay = value; }
    }
    /// <summary>
    /// When true, ResetPlayerEquip starts each run with FA003 instead of FA001.
    /// </summary>
    ObscuredBool _isGodVersion = false;
    public bool isGodVersion {
        get { return (bool)_isGodVersion; }
        set { _isGodVersion = (ObscuredBool)value; }
    }
    /// <summary>
    /// Cleared to false by ResetPlayerEquip at each run start.
    /// </summary>
    [HideInInspector]
    public bool isPlayerInvincible;

    public bool makePlayerInvinsible;

    //FROM CSV
    TextAsset tempTextAsset;
    /// <summary>
    /// Scratch table that all loaders share along with tempTextAsset. Each loader overwrites both,
    /// so they hold only the last table read, and no two loaders may run interleaved.
    /// </summary>
    string[] [] csvTable;
    /// <summary>
    /// Filled in CSV row order as the Bomb and FinalAction tables load. They are only appended to
    /// and never cleared, so a second load would list every ID twice.
    /// </summary>
    List<string> bombIDs = new List<string> ();
    List<string> faIDs = new List<string> ();

    /// <summary>
    /// Resolves scene references, loads the sprite sheets and every CSV table, and picks the
    /// starting boss. A missing table or an unparsable number throws here and leaves every later
    /// table empty.
    /// </summary>
    void Awake () {

        // Only references left empty in the inspector are filled, so assigned values win.
        if (poolManager == null) {
            poolManager = transform.Find ("PoolManager");
        }

        if (backKeyManager == null) {
            backKeyManager = transform.Find ("BackKeyManager");
        }

        //Player Setting
        if (playerObject == null)
            playerObject = GameObject.FindGameObjectWithTag ("Player");
        //Boss Setting
        if (bossObject == null)
            bossObject = GameObject.FindGameObjectWithTag ("Boss");
        //Localize Setting
        if (localization == null)
            localization = FindObjectOfType<Localization> ();
        //bossBomb Setting
        if (buttonBomb == null) {
            buttonBomb = ButtonBombCharger.instance;
        }

        // LoadAll on a sliced sprite sheet returns every sub-sprite of the bullets texture. The
        // one named coin is also kept on its own, and if several share that name the last one
        // found wins.
        bullets = Resources.LoadAll<Sprite> (BULLET_IMAGE_PATH + "bullets");
        for (int i = 0; i < bullets.Length; i++) {
            if (bullets [i].name == "coin") {
                coinSprite = bullets [i];
            }
        }
        // These two arrays must be loaded before GetEnemyFromCSV and before the FinalAction and
        // Bomb loaders, which match sprite names against them.
        enemys = Resources.LoadAll<Sprite> (ENEMY_IMAGE_PATH + "enemies");
        buttons = Resources.LoadAll<Sprite> (BUTTON_IMAGE_PATH + "icons");

        // Created before the loaders because GetGameInfoFromCSV writes into gameInfo while it
        // parses.
        gameInfo = gameObject.AddComponent<GameInfo> ();
        playerInfo = new PlayerInfo ();
        //load data from CSV
        // The tables write a decimal point, so their numbers are read with the invariant culture.
        var deviceCulture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        // GameInfo goes first because it sets the active language and the base continue price.
        GetGameInfoFromCSV ();
        //Names > Descriptions > Terms
        GetNamesFromCSV ();
        GetDescriptionsFromCSV ();
        GetTermsFromCSV ();

        // FinalAction and Bomb need the buttons sprites loaded above; they look up no other table,
        // so their place among the remaining loaders does not matter to them.
        GetFinalActionFromCSV ();
        GetBombFromCSV ();
        GetBulletFromCSV ();
        GetMoveFromCSV ();

        // Patterns must be loaded before GetStageInfoFromCSV, which looks each pattern ID up in
        // the patterns dictionary and throws KeyNotFoundException for one not yet there.
        GetPatternsFromCSV ();

        GetEnemyFromCSV ();
        GetShotFromCSV ();

        GetBossInfoFromCSV ();
        // Dress and StageInfo must both be loaded before the boss lookup at the end of Awake.
        GetDressFromCSV ();
        GetStageInfoFromCSV ();

        GetItemFromCSV ();
        // Restores the device culture only if every loader returned; an exception above leaves the
        // invariant culture in place.
        System.Globalization.CultureInfo.CurrentCulture = deviceCulture;

        // Initial frame-rate cap; GetPlayerDataJSON later replaces it with the player's saved
        // targetFramerate.
        Application.targetFrameRate = 100;

        // Two-step lookup: the stage's stageBoss cell holds a dress ID, and that dress's dressBoss
        // cell holds the boss ID. For example, stage001_001 with stageBoss dress001, where
        // dress001 has dressBoss boss001, yields boss001. Either missing key throws
        // KeyNotFoundException.
        currentBossID = dress [stageInfo [currentStageID].stageBoss].dressBoss;

    }

    /// <summary>
    /// Reads GameInfo rows into gameInfo fields by header name. If the table has several data rows,
    /// each one overwrites the previous, so the last row's values remain.
    /// </summary>
    public void GetGameInfoFromCSV () {
        tempTextAsset = (TextAsset)Resources.Load (CSV_FILE_PATH + "GameInfo");
        csvTable = GetTableFromCSV (tempTextAsset);

        // Row 0 holds the header names, and fields[j] tells which setting column j holds, so
        // columns may come in any order and unknown headers are ignored.
        string[] fields = csvTable [0];

        for (int i = 1; i < csvTable.Length; i++) {
            for (int j = 0; j < csvTable [i].Length; j++) {
                switch (fields [j]) {
                case "gameVersion":
                    gameInfo.gameVersion = csvTable [i] [j];
                    break;
                case "dataVersion":
                    gameInfo.dataVersion = csvTable [i] [j];
                    break;
                case "maxCoins":
                    // int.Parse and float.Parse throw FormatException on a blank or non-numeric
                    // cell, which aborts Awake.
                    gameInfo.maxCoins = int.Parse (csvTable [i] [j]);
                    break;
                case "maxDress":
                    gameInfo.maxDress = int.Parse (csvTable [i] [j]);
                    break;
                case "defaultHit":
                    gameInfo.defaultHit = float.Parse (csvTable [i] [j]);
                    break;
                case "frameRate":
                    gameInfo.frameRate = int.Parse (csvTable [i] [j]);
                    break;
                case "continuePrice":
                    gameInfo.continuePrice = int.Parse (csvTable [i] [j]);
                    // Seeds the continue cost from the table so it already holds the table price
                    // before the first ResetPlayerEquip.
                    _costForContinue = gameInfo.continuePrice;
                    break;
                case "continuePlus":
                    gameInfo.continuePlus = int.Parse (csvTable [i] [j]);
                    break;

                case "language":
                    // The cell's own value is never read: the device language picks Korean or
                    // Japanese, and every other language falls back to English.
                    localization.ClearLocalizeableCache();
                    if (Application.systemLanguage.Equals(SystemLanguage.Korean))
                    {
                        gameInfo.language = LANGUAGE.KOREAN;
                        localization.SetActiveLanguage("KR", true);
                    }
                    else if (Application.systemLanguage.Equals(SystemLanguage.Japanese))
                    {
                        gameInfo.language = LANGUAGE.JAPANESE;
                        localization.SetActiveLanguage("JP", true);
                    }
                    else if (Application.systemLanguage.Equals(SystemLanguage.English))
                    {
                        gameInfo.language = LANGUAGE.ENGLISH;
                        localization.SetActiveLanguage("EN", true);
                    }
                    else
                    {
                        gameInfo.language = LANGUAGE.ENGLISH;
                        localization.SetActiveLanguage("EN", true);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Builds one BossInfo per row keyed by bossID. The bossID cell also names the image loaded
    /// from the enemy image folder.
    /// </summary>
    public void GetBossInfoFromCSV () {
        tempTextAsset = (TextAsset)Resources.Load (CSV_FILE_PATH + "BossInfo");
        csvTable = GetTableFromCSV (tempTextAsset);

        string[] fields = csvTable [0];
        BossInfo temp;
        // tempID lives outside the row loop, so a row without a bossID cell reuses the previous
        // row's ID and Add throws for the duplicate.
        string tempID = string.Empty;

        for (int i = 1; i < csvTable.Length; i++) {
            temp = new BossInfo ();
            for (int j = 0; j < csvTable [i].Length; j++) {
                switch (fields [j]) {
                case "bossID":
                    tempID = csvTable [i] [j];
                    temp.bossImage = Resources.Load (BOSS_INFO_PATH + csvTable [i] [j]) as Sprite;
                    break;
                case "stageStart":
                    temp.stageStart = csvTable [i] [j];
                    break;
                case "bossName":
                    temp.bossName = csvTable [i] [j];
                    break;
                case "bossDesc":
                    temp.bossDesc = csvTable [i] [j];
                    break;
                case "bossShadow":
                    temp.bossShadow = csvTable [i] [j];
                    break;
                case "isUnlock":
                    // Only the exact text 1 unlocks; 0, true or a blank cell all leave the entry
                    // locked, and saved unlocks applied by GetUnlockedItem can turn it on later.
                    if(csvTable[i][j] == string.Empty || csvTable[i][j] != "1")
                        temp.isUnlock = false;
                    else temp.isUnlock = true;
                    break;
                }
            }

            bossInfo.Add (tempID, temp);
            temp = null;
        }
    }

    /// <summary>
    /// Builds each Pattern from repeated columns. Every header starting with wholeShot, wholeMove
    /// or wholeTime appends its cell to the matching list in column order, so a row with
    /// wholeShot1, wholeMove1, wholeTime1, wholeShot2 and so on fills the three lists in that
    /// order.
    /// </summary>
    public void GetPatternsFromCSV () {
        tempTextAsset = (TextAsset)Resources.Load (CSV_FILE_PATH + "Patterns");
        csvTable = GetTableFromCSV (tempTextAsset);

        string[] fields = csvTable [0];
        Pattern temp;
        string tempID = string.Empty;

        for (int i = 1; i < csvTable.Length; i++) {
            temp = new Pattern ();
            temp.patternMove = new List<string> ();
            temp.patternShot = new List<string> ();
            temp.patternTime = new List<float> ();
            // Column 0 is skipped, so patternID must sit in a later column.
            for (int j = 1; j < csvTable [i].Length; j++) {
                // The first blank cell ends the row, and later columns are ignored even when
                // filled. This lets rows have different pattern lengths, but a gap in the middle
                // drops everything after it.
                if (csvTable[i][j].Length == 0) break;
                if (fields [j] == "patternID")
                    tempID = csvTable [i] [j];
                else if (fields [j].StartsWith ("wholeShot")) {
                    temp.patternShot.Add (csvTable [i] [j]);
                } else if (fields [j].StartsWith ("wholeMove")) {
                    temp.patternMove.Add (csvTable [i] [j]);
                } else if (fields [j].StartsWith ("wholeTime")) {
                    // wholeTime cells are parsed under the invariant culture set in Awake, so 1.5
                    // reads as one and a half on every device.
                    temp.patternTime.Add (float.Parse (csvTable [i] [j]));
                }
            }
            patterns.Add (tempID, temp);
            temp = null;
        }
    }

    /// <summary>
    /// Bullet objects are components, so each row is built by adding one to this GameObject,
    /// storing it, and then destroying it.
    /// </summary>
    public void GetBulletFromCSV () {
        tempTextAsset = (TextAsset)Resources.Load (CSV_FILE_PATH + "Bullet");
        csvTable = GetTableFromCSV (tempTextAsset);

        string[] fields = csvTable [0];
        string tempID = string.Empty;

        for (int i = 1; i < csvTable.Length; i++) {
            Bullet temp = gameObject.AddComponent<Bullet> ();
            // Column 0 is skipped, and blank cells keep the component's defaults.
            for (int j = 1; j < csvTable [i].Length; j++) {
                if(csvTable[i][j].Length == 0) {
                    continue;
                }
                switch (fields [j]) {
                case "bulletID":
                    tempID = csvTable [i] [j];
                    temp.bulletID = tempID;
                    break;
                case "bulletImage":
                    // Scans every bullet sprite, so the last sprite with a matching name wins, and
                    // no match leaves bulletImage unset.
                    foreach (Sprite sprite in bullets) {
                        if (sprite.name == csvTable [i] [j]) {
                            temp.bulletImage = sprite;
                        }
                    }
                    break;
                case "bulletSizeX":
                    temp.bulletSizeX = float.Parse (csvTable [i] [j]);
                    break;
                case "bulletSizeY":
                    temp.bulletSizeY = float.Parse (csvTable [i] [j]);
                    break;
                case "bulletProperty":
                    // Matching is case-sensitive and upper case; any other value, including red,
                    // becomes OTHER.
                    if (csvTable [i] [j] == "RED") {
                        temp.bulletProperty = BULLET_PROPERTY.RED;
                    } else if (csvTable [i] [j] == "BLUE") {
                        temp.bulletProperty = BULLET_PROPERTY.BLUE;
                    } else if (csvTable [i] [j] == "GREEN") {
                        temp.bulletProperty = BULLET_PROPERTY.GREEN;
                    } else
                        temp.bulletProperty = BULLET_PROPERTY.OTHER;
                    break;
                }
            }
            bullet.Add (tempID, temp);
            // Destroy takes effect at the end of the frame. The dictionary keeps the managed
            // object, whose fields stay readable, but Unity's equality then reports it as null, so
            // a test like bullet[id] == null turns true afterwards.
            Destroy (temp);
        }
    }

    /// <summary>
    /// Uses the same add-then-destroy approach as bullets. enemySprite is matched by name from the
    /// enemies sheet, and enemyPattern keeps the cell text without checking it against any table.
    /// </summary>
    public void GetEnemyFromCSV () {
        tempTextAsset = (TextAsset)Resources.Load (CSV_FILE_PATH + "Enemy");
        csvTable = GetTableFromCSV (tempTextAsset);

        string[] fields = csvTable [0];
        Enemy temp;
        string tempID = string.Empty;

        for (int i = 1; i < csvTable.Length; i++) {
            temp = gameObject.AddComponent<Enemy> ();
            // Unlike the bullet loader, this one reads every column from 0 and does not skip blank
            // cells.
            for (int j = 0; j < csvTable [i].Length; j++) {
                switch (fields [j]) {
                case "enemyID":
                    tempID = csvTable [i] [j];
                    break;
                case "enemyImage":
                    foreach (Sprite sprite in enemys) {
                        if (sprite.name == csvTable [i] [j]) {
                            temp.enemySprite = sprite;
                        }
                    }
                    break;
                case "enemyPattern":
                    temp.enemyPattern = csvTable [i] [j];
                    break;
                }
            }
            enemy.Add (tempID, temp);
            Destroy (temp);
        }
    }

    /// <summary>
    /// Maps each Shot row to enum values and numbers. Numeric columns left blank keep the Shot
    /// defaults, because blank cells are skipped.
    /// </summary>
    public void GetShotFromCSV () {
        tempTextAsset = (TextAsset)Resources.Load (CSV_FILE_PATH + "Shot");
        csvTable = GetTableFromCSV (tempTextAsset);

        string[] fields = csvTable [0];
        string tempID = string.Empty;

        for (int i = 1; i < csvTable.Length; i++) {
            Shot temp = new Shot ();
            for (int j = 0; j < csvTable [i].Length; j++) {
                // shotType is exempt from the blank skip, but a blank there matches none of the
                // names below, so the default type stays either way.
                if (csvTable[i][j].Length == 0 && fields[j] != "shotType") {
                    continue;
                }
                switch (fields [j]) {
                case "shotID":
                    tempID = csvTable [i] [j];
                    break;
                case "shotType":
                    // Each enum name is accepted only in all upper or all lower case; mixed case
                    // such as Spiral matches nothing and leaves the default.
                    if (csvTable [i] [j] == "NOSHOT" || csvTable [i] [j] == "noshot") {
                        temp.shotType = SHOT_TYPE.NOSHOT;
                    } else if (csvTable [i] [j] == "DIRECTIONAL" || csvTable [i] [j] == "directional") {
                        temp.shotType = SHOT_TYPE.DIRECTIONAL;
                    } else if (csvTable [i] [j] == "SPIRAL" || csvTable [i] [j] == "spiral") {
                        temp.shotType = SHOT_TYPE.SPIRAL;
                    } else if (csvTable [i] [j] == "MULTIPLESPIRAL" || csvTable [i] [j] == "multiplespiral") {
                        temp.shotType = SHOT_TYPE.MULTIPLESPIRAL;
                    } else if (csvTable [i] [j] == "INTERVALMULTIPLESPIRAL" || csvTable [i] [j] == "intervalmultiplespiral") {
                        temp.shotType = SHOT_TYPE.INTERVALMULTIPLESPIRAL;
                    } else if (csvTable [i] [j] == "BIDIRECTIONALSPIRAL" || csvTable [i] [j] == "bidirectionalspiral") {
                        temp.shotType = SHOT_TYPE.BIDIRECTIONALSPIRAL;
                    } else if (csvTable [i] [j] == "NWAY" || csvTable [i] [j] == "nway") {
                        temp.shotType = SHOT_TYPE.NWAY;
                    } else if (csvTable [i] [j] == "RANDOMNWAY" || csvTable [i] [j] == "randomnway") {
                        temp.shotType = SHOT_TYPE.RANDOMNWAY;
                    } else if (csvTable [i] [j] == "ROLLINGNWAY" || csvTable [i] [j] == "rollingnway") {
                        temp.shotType = SHOT_TYPE.ROLLINGNWAY;
                    } else if (csvTable [i] [j] == "WAVINGNWAY" || csvTable [i] [j] == "wavingnway") {
                        temp.shotType = SHOT_TYPE.WAVINGNWAY;
                    } else if (csvTable [i] [j] == "SPREAD" || csvTable [i] [j] == "spread") {
                        temp.shotType = SHOT_TYPE.SPREAD;
                    } else if (csvTable [i] [j] == "OVERTAKING" || csvTable [i] [j] == "overtaking") {
                        temp.shotType = SHOT_TYPE.OVERTAKING;
                    }
                    break;
                case "shotFire":
                    if (csvTable [i] [j] == "BULLET" || csvTable [i] [j] == "bullet") {
                        temp.shotFire = SHOT_FIRE.BULLET;
                    } else if (csvTable [i] [j] == "ENEMY" || csvTable [i] [j] == "enemy") {
                        temp.shotFire = SHOT_FIRE.ENEMY;
                    }
                    break;
                case "shotBullet":
                    temp.shotBullet = csvTable [i] [j];
                    break;
                case "shotEnemy":
                    temp.shotEnemy = csvTable [i] [j];
                    break;
                case "shotAngle":
                    temp.shotAngle = float.Parse (csvTable [i] [j]);
                    break;
                case "shotAngleRate":
                    temp.shotAngleRate = float.Parse (csvTable [i] [j]);
                    break;
                case "shotAngleRate1":
                    temp.shotAngleRate1 = float.Parse (csvTable [i] [j]);
                    break;
                case "angleRange":
                    temp.angleRange = float.Parse (csvTable [i] [j]);
                    break;
                case "shotSpeed":
                    temp.shotSpeed = float.Parse (csvTable [i] [j]);
                    break;
                case "shotCount":
                    temp.shotCount = int.Parse (csvTable [i] [j]);
                    break;
                case "interval":
                    temp.interval = float.Parse (csvTable [i] [j]);
                    break;
                case "bulletAngleRate":
                    temp.bulletAngleRate = float.Parse (csvTable [i] [j]);
                    break;
                case "bulletSpeedRate":
                    temp.bulletSpeedRate = float.Parse (csvTable [i] [j]);
                    break;
                case "waveAngleRate":
                    temp.waveAngleRate = float.Parse (csvTable [i] [j]);
                    break;
                case "cycle":
                    temp.cycle = int.Parse (csvTable [i] [j]);
                    break;
                case "groupSpeed":
                    temp.groupSpeed = float.Parse (csvTable [i] [j]);
                    break;
                case "groupCount":
                    temp.groupCount = int.Parse (csvTable [i] [j]);
                    break;
                case "groupAngle":
                    temp.groupAngle = float.Parse (csvTable [i] [j]);
                    break;
                case "groupInterval":
                    temp.groupInterval = float.Parse (csvTable [i] [j]);
                    break;
                case "isTarget":
                    // Only TRUE or true enable targeting; any other text sets false.
                    if (csvTable [i] [j] == "TRUE" || csvTable [i] [j] == "true") {
                        temp.isTarget = true;
                    } else {
                        temp.isTarget = false;
                    }
                    break;

                }
            }
            shot.Add (tempID, temp);
            temp = null;
        }
    }

    /// <summary>
    /// Builds Move entries keyed by moveID. Column 0 is skipped, blank cells keep defaults, and an
    /// unrecognized moveType leaves the default enum value.
    /// </summary>
    public void GetMoveFromCSV () {
        tempTextAsset = (TextAsset)Resources.Load (CSV_FILE_PATH + "Move");
        csvTable = GetTableFromCSV (tempTextAsset);

        string[] fields = csvTable [0];
        Move temp;
        // Declared outside the row loop, so a row without a moveID reuses the previous ID and Add
        // throws for the duplicate.
        string moveID = string.Empty;

        for (int i = 1; i < csvTable.Length; i++) {
            temp = new Move ();
            for (int j = 1; j < csvTable [i].Length; j++) {
                if (csvTable[i][j].Length == 0) {
                    continue;
                }
                switch (fields [j]) {
                case "moveID":
                    moveID = csvTable [i] [j];
                    break;
                case "moveType":
                    if (csvTable [i] [j] == "MOVETOPOINT" || csvTable [i] [j] == "movetopoint") {
                        temp.moveType = MOVE_TYPE.MOVETOPOINT;
                    } else if (csvTable [i] [j] == "MOVETOPLAYER" || csvTable [i] [j] == "movetoplayer") {
                        temp.moveType = MOVE_TYPE.MOVETOPLAYER;
                    } else if (csvTable [i] [j] == "REMOVE" || csvTable [i] [j] == "remove") {
                        temp.moveType = MOVE_TYPE.REMOVE;
                    } else if (csvTable [i] [j] == "MOVETOBOSS" || csvTable [i] [j] == "movetoboss") {
                        temp.moveType = MOVE_TYPE.MOVETOBOSS;
                    } else if (csvTable [i] [j] == "WAIT" || csvTable [i] [j] == "wait") {
                        temp.moveType = MOVE_TYPE.WAIT;
                    }
                    break;
                case "moveX":
                    temp.moveX = float.Parse (csvTable [i] [j]);
                    break;
                case "moveY":
                    temp.moveY = float.Parse (csvTable [i] [j]);
                    break;
                case "distance":
                    temp.distance = float.Parse (csvTable [i] [j]);
                    break;
                }
            }
            move.Add (moveID, temp);
            temp = null;
        }
    }

    /// <summary>
    /// Reads stage fields by header name, then treats the first column whose header begins with
    /// pattern as the start of the stage's pattern list.
    /// </summary>
    public void GetStageInfoFromCSV() {
        tempTextAsset = (TextAsset)Resources.Load (CSV_FILE_PATH + "StageInfo");
        csvTable = GetTableFromCSV(tempTextAsset);

        string[] fields = csvTable[0];
        StageInfo temp;
        Pattern pattern;
        string tempID = string.Empty;

        for(int i = 1; i < csvTable.Length; i++) {
            temp = new StageInfo();
            temp.pattern = new List<Pattern>();
            // Column 0 is skipped, and blank cells are stored as read rather than skipped.
            for(int j = 1; j < csvTable[i].Length; j++) {
                // Every stage field column must come before the first pattern column; a stageNext
                // column placed after the patterns would be looked up as a pattern ID and throw.
                if (fields[j] == "stageID")
                    tempID = csvTable[i][j];
                else if (fields[j] == "stageBoss")
                    temp.stageBoss = csvTable[i][j];
                else if (fields[j] == "stageBossID")
                    temp.stageBossID = csvTable[i][j];
                else if (fields[j] == "stageBGM")
                    temp.stageBGM = csvTable[i][j];
                else if (fields[j] == "stageBack")
                    temp.stageBack = csvTable[i][j];
                else if (fields[j] == "stageNext")
                    temp.stageNext = csvTable[i][j];
                else if (fields[j] == "clearImage")
                    temp.clearImage = csvTable[i][j];
                else if (fields[j].StartsWith ("pattern")) {
                    // The inner loop takes every cell from j to the end of the row, so reading
                    // stops there and a later column that is also named pattern is not read again.
                    for (int k = j; k < csvTable[i].Length; k++) {
                        // The list holds the shared Pattern instance stored in the patterns
                        // dictionary, so a change made through a stage also shows up in every
                        // other stage that uses that pattern.
                        pattern = patterns[csvTable[i][k]];
                        // Each cell from the first pattern column onward must name a loaded
                        // pattern. For a row ending in p01, p02 the list holds those two patterns
                        // in that order, and a blank or unknown cell throws KeyNotFoundException.
                        temp.pattern.Add(pattern);
                    }
                    break;
                }
            }
            stageInfo.Add(tempID, temp);
            temp = null;
        }
    }

    /// <summary>
    /// Dress rows carry dressName, which SendPlayerDeadEvent uses as a key into names, and
    /// dressBoss, the boss ID that Awake reaches through a stage's stageBoss cell.
    /// </summary>
    public void GetDressFromCSV () {
        tempTextAsset = (TextAsset)Resources.Load (CSV_FILE_PATH + "Dress");
        csvTable = GetTableFromCSV (tempTextAsset);

        string[] fields = csvTable [0];
        Dress temp;
        string tempID = string.Empty;

        for (int i = 1; i < csvTable.Length; i++) {
            temp = new Dress ();
            for (int j = 0; j < csvTable [i].Length; j++) {
                switch (fields [j]) {
                case "dressID":
                    tempID = csvTable [i] [j];
                    break;
                case "dressName":
                    temp.dressName = csvTable [i] [j];
                    break;
                case "dressDesc":
                    temp.dressDesc = csvTable [i] [j];
                    break;
                case "dressBoss":
                    temp.dressBoss = csvTable [i] [j];
                    break;
                }
            }
            dress.Add (tempID, temp);
            temp = null;
        }
    }

    /// <summary>
    /// Stores the three language texts of each ID as read; unlike descriptions and terms, they are
    /// not passed through CSVSupport.Unescape.
    /// </summary>
    public void GetNamesFromCSV () {
        tempTextAsset = (TextAsset)Resources.Load (CSV_FILE_PATH + "Names");
        csvTable = GetTableFromCSV (tempTextAsset);

        string[] fields = csvTable [0];
        Names temp;
        string tempID = string.Empty;

        for (int i = 1; i < csvTable.Length; i++) {
            temp = new Names ();
            // Reads from column 0, so the ID header may be the first column here, while the
            // descriptions and terms loaders skip column 0.
            for (int j = 0; j < csvTable [i].Length; j++) {
                switch (fields [j]) {
                case "ID":
                    tempID = csvTable [i] [j];
                    break;
                case "text_k":
                    temp.text_k = csvTable [i] [j];
                    break;
                case "text_e":
                    temp.text_e = csvTable [i] [j];
                    break;
                case "text_j":
                    temp.text_j = csvTable [i] [j];
                    break;
                }
            }
            names.Add (tempID, temp);
            temp = null;
        }
    }

    /// <summary>
    /// Same layout as Names, but each text goes through CSVSupport.Unescape before it is stored.
    /// </summary>
    public void GetDescriptionsFromCSV () {
        tempTextAsset = (TextAsset)Resources.Load (CSV_FILE_PATH + "Descriptions");
        csvTable = GetTableFromCSV (tempTextAsset);

        string[] fields = csvTable [0];
        Descriptions temp;
        string tempID = string.Empty;
        string tempString = string.Empty;

        for (int i = 1; i < csvTable.Length; i++) {
            temp = new Descriptions ();
            // Column 0 is skipped, so the ID column must not be the first column of this table.
            for (int j = 1; j < csvTable [i].Length; j++) {
                switch (fields [j]) {
                case "ID":
                    tempID = csvTable [i] [j];
                    break;
                case "text_k":
                    tempString = csvTable [i] [j];
                    temp.text_k = CSVSupport.Unescape (tempString);
                    break;
                case "text_e":
                    tempString = csvTable [i] [j];
                    temp.text_e = CSVSupport.Unescape (tempString);
                    break;
                case "text_j":
                    tempString = csvTable [i] [j];
                    temp.text_j = CSVSupport.Unescape (tempString);
                    break;
                }
            }
            descriptions.Add (tempID, temp);
            temp = null;
        }
    }

    /// <summary>
    /// Loaded the same way as descriptions, into the terms dictionary; column 0 is skipped here
    /// too.
    /// </summary>
    public void GetTermsFromCSV () {
        tempTextAsset = (TextAsset)Resources.Load (CSV_FILE_PATH + "Terms");
        csvTable = GetTableFromCSV (tempTextAsset);

        string[] fields = csvTable [0];
        Terms temp;
        string tempID = string.Empty;
        string tempString = string.Empty;

        for (int i = 1; i < csvTable.Length; i++) {
            temp = new Terms ();
            for (int j = 1; j < csvTable [i].Length; j++) {
                switch (fields [j]) {
                case "ID":
                    tempID = csvTable [i] [j];
                    break;
                case "text_k":
                    tempString = csvTable [i] [j];
                    temp.text_k = CSVSupport.Unescape (tempString);
                    break;
                case "text_e":
                    tempString = csvTable [i] [j];
                    temp.text_e = CSVSupport.Unescape (tempString);
                    break;
                case "text_j":
                    tempString = csvTable [i] [j];
                    temp.text_j = CSVSupport.Unescape (tempString);
                    break;
                }
            }
            terms.Add (tempID, temp);
            temp = null;
        }
    }

    /// <summary>
    /// Builds FinalAction entries. The faID cell also names the button sprite and the two prefabs,
    /// so an ID must match those asset names exactly or those fields stay null.
    /// </summary>
    public void GetFinalActionFromCSV () {
        tempTextAsset = (TextAsset)Resources.Load (CSV_FILE_PATH + "FinalAction");
        csvTable = GetTableFromCSV (tempTextAsset);

        string[] fields = csvTable [0];
        FinalAction temp;
        string tempID = string.Empty;

        for (int i = 1; i < csvTable.Length; i++) {
            temp = new FinalAction ();
            for (int j = 1; j < csvTable [i].Length; j++) {
                switch (fields [j]) {
                case "faID":
                    tempID = csvTable [i] [j];
                    faIDs.Add (csvTable [i] [j]);
                    // Exact, case-sensitive name match over every button sprite; the last match
                    // wins.
                    for (int k = 0; k < buttons.Length; k++) {
                        if (buttons [k].name.Equals (csvTable [i] [j]))
                            temp.faImage = buttons [k];
                    }
                    // The FA prefab and its damage prefab share the faID as file name in two
                    // folders, and Resources.Load returns null when no asset is there.
                    temp.faPrefab = Resources.Load (FINAL_ACTION_PREFAB_PATH + csvTable [i] [j]) as GameObject;
                    temp.faDamagedPrefab = Resources.Load<GameObject> (FINAL_ACTION_DAMAGE_PREFAB_PATH + csvTable [i] [j]);
                    break;
                case "faName":
                    temp.faName = csvTable [i] [j];
                    break;
                case "faDesc":
                    temp.faDesc = csvTable [i] [j];
                    break;
                case "faType":
                    // Unmatched types, including lower case, leave faType at its default.
                    if (csvTable [i] [j] == "DECLARE")
                        temp.faType = FA_TYPE.DECLARE;
                    else if (csvTable [i] [j] == "MOVE")
                        temp.faType = FA_TYPE.MOVE;
                    else if (csvTable [i] [j] == "SHOOT")
                        temp.faType = FA_TYPE.SHOOT;
                    else if (csvTable [i] [j] == "SPECIAL")
                        temp.faType = FA_TYPE.SPECIAL;
                    else if (csvTable [i] [j] == "REFLECT")
                        temp.faType = FA_TYPE.REFLECT;
                    break;
                case "cooltime":
                    // A blank numeric cell means 0 instead of throwing, but non-numeric text still
                    // throws FormatException.
                    if (csvTable [i] [j] == string.Empty)
                        temp.coolTime = 0;
                    else
                        temp.coolTime = float.Parse (csvTable [i] [j]);
                    break;
                case "stageUnlock":
                    if (csvTable [i] [j] == string.Empty)
                        temp.stageUnlock = 0;
                    else
                        temp.stageUnlock = int.Parse (csvTable [i] [j]);
                    break;
                case "isUnlock":
                    // Only the exact text 1 sets the flag; isGod follows the same rule.
                    if (csvTable [i] [j] == string.Empty || csvTable [i] [j] != "1")
                        temp.isUnlock = false;
                    else temp.isUnlock = true;
                    break;
                case "isGod":
                    if (csvTable [i] [j] == string.Empty || csvTable [i] [j] != "1")
                        temp.isGod = false;
                    else temp.isGod = true;
                    break;
                case "priceGold":
                    if (csvTable [i] [j] == string.Empty)
                        temp.priceGold = 0;
                    else
                        temp.priceGold = int.Parse (csvTable [i] [j]);
                    break;
                case "priceCash":
                    if (csvTable [i] [j] == string.Empty)
                        temp.priceCash = 0;
                    else
                        temp.priceCash = int.Parse (csvTable [i] [j]);
                    break;

                }
            }
            finalAction.Add (tempID, temp);
            temp = null;
        }
    }

    /// <summary>
    /// Has the same shape as the FinalAction loader; each bombID is recorded in bombIDs and used to
    /// find its button sprite.
    /// </summary>
    public void GetBombFromCSV () {
        tempTextAsset = (TextAsset)Resources.Load (CSV_FILE_PATH + "Bomb");
        csvTable = GetTableFromCSV (tempTextAsset);

        string[] fields = csvTable [0];
        Bomb temp;
        string tempID = string.Empty;

        for (int i = 1; i < csvTable.Length; i++) {
            temp = new Bomb ();
            for (int j = 0; j < csvTable [i].Length; j++) {
                switch (fields [j]) {
                case "bombID":
                    tempID = csvTable [i] [j];
                    bombIDs.Add (csvTable [i] [j]);
                    for (int k = 0; k < buttons.Length; k++) {
                        if (buttons [k].name.Equals (csvTable [i] [j]))
                            temp.bombImage = buttons [k];
                    }
                    break;
                case "name":
                    temp.name = csvTable [i] [j];
                    break;
                case "desc":
                    temp.desc = csvTable [i] [j];
                    break;
                case "bombType":
                    if (csvTable [i] [j] == "DECLARE")
                        temp.bombType = BOMB_TYPE.DECLARE;
                    else if (csvTable [i] [j] == "TIME")
                        temp.bombType = BOMB_TYPE.TIME;
                    else if (csvTable [i] [j] == "SPECIAL")
                        temp.bombType = BOMB_TYPE.SPECIAL;
                    else if (csvTable [i] [j] == "DELETE")
                        temp.bombType = BOMB_TYPE.DELETE;
                    break;
                case "bombTime":
                    if (csvTable [i] [j] == string.Empty)
                        temp.bombTime = 0;
                    else
                        temp.bombTime = float.Parse (csvTable [i] [j]);
                    break;
                case "timeCharge":
                    if (csvTable [i] [j] == string.Empty)
                        temp.timeCharge = 0;
                    else
                        temp.timeCharge = float.Parse (csvTable [i] [j]);
                    break;
                case "timeChargeInc":
                    if (csvTable [i] [j] == string.Empty)
                        temp.timeChargeInc = 0;
                    else
                        temp.timeChargeInc = float.Parse (csvTable [i] [j]);
                    break;
                case "timeCount":
                    // A blank timeCount defaults to 3 instead of 0, unlike every other blank
                    // numeric cell here; a cell of 5 gives 5.
                    if (csvTable [i] [j] == string.Empty)
                        temp.timeCount = 3;
                    else
                        temp.timeCount = int.Parse (csvTable [i] [j]);
                    break;
                case "stageUnlock":
                    if (csvTable [i] [j] == string.Empty)
                        temp.stageUnlock = 0;
                    else
                        temp.stageUnlock = int.Parse (csvTable [i] [j]);
                    break;
                case "isUnlock":
                    if (csvTable [i] [j] == string.Empty || csvTable [i] [j] != "1")
                        temp.isUnlock = false;
                    else temp.isUnlock = true;
                    break;
                case "isGod":
                    if (csvTable [i] [j] == string.Empty || csvTable [i] [j] != "1")
                        temp.isGod = false;
                    else temp.isGod = true;
                    break;
                case "priceGold":
                    if (csvTable [i] [j] == string.Empty)
                        temp.priceGold = 0;
                    else
                        temp.priceGold = int.Parse (csvTable [i] [j]);
                    break;
                case "priceCash":
                    if (csvTable [i] [j] == string.Empty)
                        temp.priceCash = 0;
                    else
                        temp.priceCash = int.Parse (csvTable [i] [j]);
                    break;
                }
            }
            bomb.Add (tempID, temp);
            temp = null;
        }
    }

    /// <summary>
    /// Builds Item entries whose numeric fields are the buffs CalculateBuff applies. Blank cells
    /// are skipped, so a buff the row omits stays 0 and CalculateBuff ignores it.
    /// </summary>
    public void GetItemFromCSV () {
        tempTextAsset = (TextAsset)Resources.Load (CSV_FILE_PATH + "Item");
        csvTable = GetTableFromCSV (tempTextAsset);

        string[] fields = csvTable [0];
        Item temp;
        string tempID = string.Empty;
        for (int i = 1; i < csvTable.Length; i++) {
            temp = new Item ();
            for (int j = 0; j < csvTable [i].Length; j++) {
                if (csvTable[i][j].Length == 0) {
                    continue;
                }
                switch (fields [j]) {
                case "itemID":
                    tempID = csvTable [i] [j];
                    break;
                case "itemName":
                    temp.itemName = csvTable [i] [j];
                    break;
                case "itemDesc":
                    temp.itemDesc = csvTable [i] [j];
                    break;
                case "itemCount":
                    temp.itemCount = int.Parse (csvTable [i] [j]);
                    break;
                // itemCoin is parsed as float, but CalculateBuff truncates it to int when
                // multiplying, so 1.5 acts as 1.
                case "itemCoin":
                    temp.itemCoin = float.Parse (csvTable [i] [j]);
                    break;
                // The header is itemHitpoint with a lower-case p, while the field is itemHitPoint.
                case "itemHitpoint":
                    temp.itemHitPoint = float.Parse (csvTable [i] [j]);
                    break;
                case "itemTime":
                    temp.itemTime = float.Parse (csvTable [i] [j]);
                    break;
                case "itemBomb":
                    temp.itemBomb = int.Parse (csvTable [i] [j]);
                    break;
                case "priceGold":
                    temp.priceGold = int.Parse (csvTable [i] [j]);
                    break;
                case "priceCash":
                    temp.priceCash = int.Parse (csvTable [i] [j]);
                    break;
                case "isUnlock":
                    if (csvTable [i] [j] == string.Empty || csvTable [i] [j] != "1")
                        temp.isUnlock = false;
                    else temp.isUnlock = true;
                    break;
                case "isGod":
                    if (csvTable [i] [j] == string.Empty || csvTable [i] [j] != "1")
                        temp.isGod = false;
                    else temp.isGod = true;
                    break;
                }
            }
            item.Add (tempID, temp);
            temp = null;
        }
    }

    /// <summary>
    /// Rebuilds the playerInfo JSON from the in-memory profile, refreshes userItem, then writes all
    /// of saveJSON to disk, so clearedStage or failedStage changes set earlier are saved as well.
    /// </summary>
    public void SetPlayerDataToJson () {
        JSONObject playerInfoJSON = new JSONObject (JSONObject.Type.OBJECT);

        // Adds only the seconds not yet counted by an earlier save in this session.
        playerInfo.totalPlaytime += Time.realtimeSinceStartup - countedPlaytime;
        // For example, saves at 120 s and 300 s after startup add 120 and then 180 to
        // totalPlaytime, not 120 and then 300.
        countedPlaytime = Time.realtimeSinceStartup;

        playerInfoJSON.AddField ("userID", playerInfo.userID);
        playerInfoJSON.AddField ("userName", playerInfo.userName);
        playerInfoJSON.AddField ("userGold", playerInfo.userGold);
        playerInfoJSON.AddField ("userBomb", playerInfo.userBomb);
        playerInfoJSON.AddField ("userFA", playerInfo.userFA);
        playerInfoJSON.AddField ("enableBGM", playerInfo.enableBGM);
        playerInfoJSON.AddField ("enableSE", playerInfo.enableSE);
        playerInfoJSON.AddField ("controlSensitivity", playerInfo.controlSensitivity);
        playerInfoJSON.AddField ("panelPosition", playerInfo.panelPosition);
        playerInfoJSON.AddField ("buttonPosition", playerInfo.buttonPosition);
        playerInfoJSON.AddField ("targetFramerate", playerInfo.targetFramerate);
        playerInfoJSON.AddField ("totalPlaytime", playerInfo.totalPlaytime);

        // SetField replaces any older playerInfo object; saveJSON must already be non-null here.
        saveJSON.SetField ("playerInfo", playerInfoJSON);

        SetUserItem();

        SaveMergedJSON ();
    }

    public void GetPlayerDataFromJson () {
        // All of the coroutine's work runs during StartCoroutine itself, before its first yield,
        // so the data is in place when this returns.
        StartCoroutine (GetPlayerDataJSON ());
    }

    /// <summary>
    /// Copies the saved profile into playerInfo, then restores records, items and unlocks. With no
    /// playerInfo in the save, the profile keeps its current values, but the other readers still
    /// run.
    /// </summary>
    IEnumerator GetPlayerDataJSON () {
        JSONObject playerInfoJSON = null;
        if (saveJSON != null && saveJSON.HasField ("playerInfo")) {
            playerInfoJSON = saveJSON.GetField ("playerInfo");
        }
        if (playerInfoJSON != null) {
            // Every field here except controlSensitivity is read without a presence check, so the
            // saved profile must contain them all.
            playerInfo.userID = playerInfoJSON.GetField ("userID").str;
            playerInfo.userName = playerInfoJSON.GetField ("userName").str;
            // JSON numbers are read as long through .i and cast to int.
            playerInfo.userGold = (int)playerInfoJSON.GetField ("userGold").i;
            playerInfo.userBomb = playerInfoJSON.GetField ("userBomb").str;
            playerInfo.userFA = playerInfoJSON.GetField ("userFA").str;
            playerInfo.enableBGM = playerInfoJSON.GetField ("enableBGM").b;
            playerInfo.enableSE = playerInfoJSON.GetField ("enableSE").b;
            // controlSensitivity is optional because MakeNewPlayer writes no such field; a profile
            // without it keeps the current value.
            if(playerInfoJSON.HasField("controlSensitivity"))
                playerInfo.controlSensitivity = playerInfoJSON.GetField ("controlSensitivity").f;
            playerInfo.panelPosition = (int)playerInfoJSON.GetField ("panelPosition").i;
            playerInfo.buttonPosition = (int)playerInfoJSON.GetField ("buttonPosition").i;
            playerInfo.targetFramerate = (int)playerInfoJSON.GetField ("targetFramerate").i;
            playerInfo.totalPlaytime = playerInfoJSON.GetField ("totalPlaytime").f;
        }
        // GetUnlockedItem needs a non-null saveJSON, unlike the three readers before it, which do
        // nothing when saveJSON is null.
        GetClearedStage();
        GetFailedStage();
        GetUserItem();
        GetUnlockedItem();

        totalCoin = playerInfo.userGold;
        // Replaces the cap of 100 set in Awake with the saved choice.
        Application.targetFrameRate = playerInfo.targetFramerate;

        yield return new WaitUntil (() => saveJSON != null);
    }

    /// <summary>
    /// Updates the current stage's clear record from this run and rebuilds the whole clearedStage
    /// object in saveJSON; nothing reaches disk until the next SaveMergedJSON.
    /// </summary>
    public void SetClearedStage() {
        JSONObject clearedStage = new JSONObject(JSONObject.Type.OBJECT);
        //Add ClearedStage Data
        if (stageClearInfo.ContainsKey(currentStageID)) {
            stageClearInfo[currentStageID].clearCount++;
            // A lower time is better. currentClearTime starts at positive infinity, so a clear
            // with no time set never replaces a stored best.
            if (currentClearTime < stageClearInfo[currentStageID].bestClearTime) {
                stageClearInfo[currentStageID].bestClearTime = currentClearTime;
            }
            // The gain for this stage is current minus last coins; with 250 and 100 that is 150,
            // stored only if it beats the best so far.
            if ((currentCoinInStage - lastCoinInStage) > stageClearInfo[currentStageID].clearGold) {
                stageClearInfo[currentStageID].clearGold = currentCoinInStage - lastCoinInStage;
            }
            // Counts clears per equipped final action ID and bomb ID, adding the key with 1 on its
            // first clear.
            if (stageClearInfo[currentStageID].clearedFA.ContainsKey(playerInfo.userFA)) {
                stageClearInfo[currentStageID].clearedFA[playerInfo.userFA]++;
            }
            else {
                stageClearInfo[currentStageID].clearedFA.Add(playerInfo.userFA, 1);
            }
            if (stageClearInfo[currentStageID].clearedBomb.ContainsKey(playerInfo.userBomb)) {
                stageClearInfo[currentStageID].clearedBomb[playerInfo.userBomb]++;
            }
            else {
                stageClearInfo[currentStageID].clearedBomb.Add(playerInfo.userBomb, 1);
            }
        }
        else {
            StageClearInfo info = new StageClearInfo();
            info.clearCount = 1;
            info.bestClearTime = currentClearTime;
            info.clearGold = currentCoinInStage - lastCoinInStage;
            info.clearedFA.Add(playerInfo.userFA, 1);
            info.clearedBomb.Add(playerInfo.userBomb, 1);

            stageClearInfo.Add(currentStageID, info);
        }
        // Every stage record is serialized each time, not just the current one, so the JSON always
        // matches the dictionary.
        foreach(KeyValuePair<string, StageClearInfo> temp in stageClearInfo) {
            JSONObject temp1 = new JSONObject(JSONObject.Type.OBJECT);
            temp1.AddField("clearCount", stageClearInfo[temp.Key].clearCount);
            // Saved under clearTime, the key GetClearedStage reads back into bestClearTime.
            temp1.AddField("clearTime", stageClearInfo[temp.Key].bestClearTime);
            temp1.AddField("clearGold", stageClearInfo[temp.Key].clearGold);
            JSONObject clearedFA = new JSONObject(JSONObject.Type.OBJECT);
            JSONObject clearedBomb = new JSONObject(JSONObject.Type.OBJECT);
            foreach(KeyValuePair<string, int> temp2 in temp.Value.clearedFA) {
                clearedFA.AddField(temp2.Key, temp2.Value);
            }
            foreach(KeyValuePair<string, int> temp2 in temp.Value.clearedBomb) {
                clearedBomb.AddField(temp2.Key, temp2.Value);
            }
            temp1.AddField("clearedFA", clearedFA);
            temp1.AddField("clearedBomb", clearedBomb);
            clearedStage.AddField(temp.Key, temp1);
        }
        saveJSON.SetField("clearedStage", clearedStage);
    }

    /// <summary>
    /// Merges the saved clearedStage object into stageClearInfo: existing entries get their saved
    /// values written over, new stage IDs are added, and stages present only in memory are kept.
    /// </summary>
    public void GetClearedStage() {
        if (saveJSON != null && !saveJSON.IsNull) {
            JSONObject clearedStageJson = saveJSON.GetField("clearedStage");
            if (clearedStageJson != null) {
                JSONObject clearedStageTemp = null;
                // keys[i] and list[i] are the name and value of the same field, so both are
                // indexed together.
                for(int i = 0; i < clearedStageJson.list.Count; i++) {
                    clearedStageTemp = clearedStageJson.list[i];
                    JSONObject clearedFATemp = clearedStageTemp.GetField("clearedFA");
                    JSONObject clearedBombTemp = clearedStageTemp.GetField("clearedBomb");
                    if (clearedStageTemp != null) {
                        if (stageClearInfo.ContainsKey(clearedStageJson.keys[i])) {
                            if (clearedStageTemp.HasField("clearCount")) {
                                stageClearInfo[clearedStageJson.keys[i]].clearCount = (int)clearedStageTemp.GetField("clearCount").i;
                            }
                            if (clearedStageTemp.HasField("clearTime")) {
                                stageClearInfo[clearedStageJson.keys[i]].bestClearTime = clearedStageTemp.GetField("clearTime").f;
                            }
                            if (clearedStageTemp.HasField("clearGold")) {
                                stageClearInfo[clearedStageJson.keys[i]].clearGold = (int)clearedStageTemp.GetField("clearGold").i;
                            }
                            // Saved per-FA counts replace the in-memory count for the same ID and
                            // add the rest; IDs present only in memory stay.
                            if(clearedFATemp != null) {
                                for (int j = 0; j < clearedFATemp.list.Count; j++) {
                                    if (stageClearInfo[clearedStageJson.keys[i]].clearedFA.ContainsKey(clearedFATemp.keys[j])) {
                                        stageClearInfo[clearedStageJson.keys[i]].clearedFA[clearedFATemp.keys[j]] = (int)clearedFATemp.list[j].i;
                                    }
                                    else {
                                        stageClearInfo[clearedStageJson.keys[i]].clearedFA.Add(clearedFATemp.keys[j], (int)clearedFATemp.list[j].i);
                                    }
                                }
                            }
                            if (clearedBombTemp != null) {
                                for (int k = 0; k < clearedBombTemp.list.Count; k++) {
                                    if (stageClearInfo[clearedStageJson.keys[i]].clearedBomb.ContainsKey(clearedBombTemp.keys[k])) {
                                        stageClearInfo[clearedStageJson.keys[i]].clearedBomb[clearedBombTemp.keys[k]] = (int)clearedBombTemp.list[k].i;
                                    }
                                    else {
                                        stageClearInfo[clearedStageJson.keys[i]].clearedBomb.Add(clearedBombTemp.keys[k], (int)clearedBombTemp.list[k].i);
                                    }
                                }
                            }
                        }
                        else {
                            // A fresh record keeps its defaults for any field the save lacks.
                            StageClearInfo info = new StageClearInfo();
                            if (clearedStageTemp.HasField("clearCount")) {
                                info.clearCount = (int)clearedStageTemp.GetField("clearCount").i;
                            }
                            if (clearedStageTemp.HasField("clearTime")) {
                               info.bestClearTime = clearedStageTemp.GetField("clearTime").f;
                            }
                            if (clearedStageTemp.HasField("clearGold")) {
                                info.clearGold = (int)clearedStageTemp.GetField("clearGold").i;
                            }
                            if (clearedFATemp != null) {
                                for (int j = 0; j < clearedFATemp.list.Count; j++) {
                                    info.clearedFA.Add(clearedFATemp.keys[j], (int)clearedFATemp.list[j].i);
                                }
                            }
                            if (clearedBombTemp != null) {
                                for (int j = 0; j < clearedBombTemp.list.Count; j++) {
                                    info.clearedBomb.Add(clearedBombTemp.keys[j], (int)clearedBombTemp.list[j].i);
                                }
                            }
                            stageClearInfo.Add(clearedStageJson.keys[i], info);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds one failure to the current stage and writes the full failure map into saveJSON without
    /// writing the file.
    /// </summary>
    public void SetFailedStage() {
        JSONObject failedStageJson = new JSONObject(JSONObject.Type.NUMBER);
        if (failedStage.ContainsKey(currentStageID)) {
            failedStage[currentStageID]++;
        }
        else {
            failedStage.Add(currentStageID, 1);
        }
        foreach(KeyValuePair<string, int> temp in failedStage) {
            failedStageJson.AddField(temp.Key, temp.Value);
        }
        saveJSON.SetField("failedStage", failedStageJson);
    }

    /// <summary>
    /// Replaces failedStage wholesale with the saved map; when the save has no failedStage field,
    /// the map ends up empty.
    /// </summary>
    public void GetFailedStage() {
        if (saveJSON != null && !saveJSON.IsNull) {
            JSONObject failedStageJson = new JSONObject(JSONObject.Type.OBJECT);
            if (saveJSON.HasField("failedStage")) {
                failedStageJson = saveJSON.GetField("failedStage");
            }
            // Cleared before reading, so stages absent from the save do not keep old counts.
            failedStage.Clear();
            if (failedStageJson != null) {
                for (int i = 0; i < failedStageJson.list.Count; i++) {
                    failedStage.Add(failedStageJson.keys[i], (int)failedStageJson.list[i].i);
                }
            }
        }
    }

    /// <summary>
    /// Writes userItem as a JSON list of ID strings into saveJSON, replacing the previous list;
    /// duplicates are kept.
    /// </summary>
    public void SetUserItem() {
        JSONObject userItemJSON = new JSONObject (JSONObject.Type.STRING);

        foreach (string temp in userItem) {
            userItemJSON.Add (temp);
        }

        saveJSON.SetField ("userItem", userItemJSON);
    }

    /// <summary>
    /// Replaces userItem with the saved list. When saveJSON exists but holds no items the list ends
    /// up empty, and when saveJSON is null the list is left untouched.
    /// </summary>
    public void GetUserItem () {
        JSONObject userItemJSON = new JSONObject (JSONObject.Type.OBJECT);

        if (saveJSON != null && !saveJSON.IsNull) {
            userItemJSON = saveJSON.GetField ("userItem");
            userItem.Clear ();
            if (userItemJSON == null || userItemJSON.list == null || userItemJSON.list.Count < 1)
                return;

            for (int i = 0; i < userItemJSON.list.Count; i++) {
                userItem.Add (userItemJSON.list [i].str);
            }
        }
    }

    /// <summary>
    /// Applies saved unlocks to the table entries. On a save without unlockedItem, it first builds
    /// one from the entries the CSV marks unlocked, so the next file write records them.
    /// </summary>
    public void GetUnlockedItem() {
        JSONObject unlockedItemJson = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject unlockedFAJson = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject unlockedBombJson = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject unlockedItemIDsJson = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject unlockedBossJson = new JSONObject(JSONObject.Type.OBJECT);
        if (saveJSON.HasField("unlockedItem")) {
            unlockedItemJson = saveJSON.GetField("unlockedItem");
            unlockedFAJson = unlockedItemJson.GetField("finalAction");
            unlockedBombJson = unlockedItemJson.GetField("bomb");
            unlockedItemIDsJson = unlockedItemJson.GetField("item");
            unlockedBossJson = unlockedItemJson.GetField("boss");
        }
        else {
            // Seeding reads isUnlock as it stands when this runs, which after Awake is the CSV
            // value.
            foreach (KeyValuePair<string, FinalAction> temp in finalAction) {
                if (temp.Value.isUnlock) {
                    unlockedFAJson.Add(temp.Key);
                }
            }
            foreach (KeyValuePair<string, Bomb> temp in bomb) {
                if (temp.Value.isUnlock) {
                    unlockedBombJson.Add(temp.Key);
                }
            }
            foreach (KeyValuePair<string, Item> temp in item) {
                if (temp.Value.isUnlock) {
                    unlockedItemIDsJson.Add(temp.Key);
                }
            }
            foreach (KeyValuePair<string, BossInfo> temp in bossInfo) {
                if (temp.Value.isUnlock) {
                    unlockedBossJson.Add(temp.Key);
                }
            }
            unlockedItemJson.AddField("finalAction", unlockedFAJson);
            unlockedItemJson.AddField("bomb", unlockedBombJson);
            unlockedItemJson.AddField("item", unlockedItemIDsJson);
            unlockedItemJson.AddField("boss", unlockedBossJson);
            // Added to saveJSON in memory only; it reaches disk at the next SaveMergedJSON.
            saveJSON.AddField("unlockedItem", unlockedItemJson);
        }
        // Unlocks are only ever set and never cleared, so an entry unlocked by its CSV row stays
        // unlocked even if the saved list omits it. Each saved ID must exist in its table, or the
        // lookup throws KeyNotFoundException.
        for (int i = 0; i < unlockedFAJson.list.Count; i++) {
            finalAction[unlockedFAJson.list[i].str].isUnlock = true;
        }
        for (int i = 0; i < unlockedBombJson.list.Count; i++) {
            bomb[unlockedBombJson.list[i].str].isUnlock = true;
        }
        for (int i = 0; i < unlockedItemIDsJson.list.Count; i++) {
            item[unlockedItemIDsJson.list[i].str].isUnlock = true;
        }
        for (int i = 0; i < unlockedBossJson.list.Count; i++) {
            bossInfo[unlockedBossJson.list[i].str].isUnlock = true;
        }
    }

    /// <summary>
    /// Serializes all of saveJSON and overwrites save.json under Application.persistentDataPath
    /// with its UTF-8 bytes in one WriteAllBytes call.
    /// </summary>
    public void SaveMergedJSON () {
        string savePath = Application.persistentDataPath + "/save.json";

        File.WriteAllBytes(savePath, Encoding.UTF8.GetBytes(saveJSON.ToString()));
    }

    /// <summary>
    /// Parses a text asset into rows of cells with the bundled CsvParser, with row 0 as the header.
    /// For a missing or empty asset it logs an error and returns null, and the calling loader then
    /// throws on csvTable[0].
    /// </summary>
    public string[][] GetTableFromCSV (TextAsset textAsset) {
        if (textAsset == null || textAsset.text.Length == 0) {
            UnityEngine.Debug.LogError ("TextAsset Not Found");
            return null;
        }
        var parser = new Ideafixxxer.CsvParser.CsvParser();
        string[][] csvtable = parser.Parse (textAsset.text);

        return csvtable;
    }

    /// <summary>
    /// Resets run state for a new run. The default final action and bomb are set first, and pending
    /// achievement rewards then override them or add items. userItem is cleared before that, so
    /// ITEM rewards added here stay for CalculateBuff.
    /// </summary>
    public void ResetPlayerEquip () {
        isPlayerInvincible = false;
        lastCoinInStage = 0;
        currentCoinInStage = 0;
        totalClearTime = 0f;
        playerInfo.userFA = "FA001";

        //God Version
        if(isGodVersion)
             playerInfo.userFA = "FA003";
        playerInfo.userBomb = "bomb001";
        userItem.Clear();

        if (AchievementManager.instance.newItemIDs != null && AchievementManager.instance.newItemIDs.Count > 0) {
            for (int i = 0; i < AchievementManager.instance.newItemIDs.Count; i++) {
                // newItemType[i] gives the kind of newItemIDs[i]; with several FA rewards, the
                // last one is equipped. Both lists are cleared afterwards, so rewards apply to one
                // run only.
                switch (AchievementManager.instance.newItemType[i]) {
                    case ACHIEVE_REWARD.FA:
                        playerInfo.userFA = AchievementManager.instance.newItemIDs [i];
                        break;
                    case ACHIEVE_REWARD.BOMB:
                        playerInfo.userBomb = AchievementManager.instance.newItemIDs [i];
                        break;
                    case ACHIEVE_REWARD.ITEM:
                        userItem.Add (AchievementManager.instance.newItemIDs [i]);
                        break;
                }
            }
            AchievementManager.instance.newItemIDs.Clear ();
            AchievementManager.instance.newItemType.Clear ();
        }
        
        distanceOfPlayerDeath = 0.05f;
        firedBulletCount = 0;
        // The run starts at the chosen boss's first stage, so currentBossID must be a key in
        // bossInfo.
        currentStageID = bossInfo[currentBossID].stageStart;
        currentCoinPerChip = 1;
        clearedStageCount = 0;
        // Bomb bonuses and count go back to zero here, before CalculateBuff sets item effects.
        buttonBomb.bonusTimeCharge = 0f;
        buttonBomb.bonusMaxBombCount = 0;
        buttonBomb.currentBombCount = 0;
        // The continue cost goes back to the base table price for each new run.
        costForContinue = gameInfo.continuePrice;
    }

    /// <summary>
    /// Hands the stage's coins to the result panel, adds them to userGold and zeroes both counters;
    /// with 120 coins and 1000 gold, userGold and totalCoin become 1120.
    /// </summary>
    public void CalculateCoinsInStage () {
        PanelResult.instance.resultCurrentCoin = currentCoinInStage;
        playerInfo.userGold += currentCoinInStage;
        lastCoinInStage = 0;
        currentCoinInStage = 0;
    }

    /// <summary>
    /// Applies each queued item to run values, then consumes the list. Lives add up, and the death
    /// distance multiplies: 0.05 times an itemHitPoint of 0.8 gives 0.04. Bomb and charge bonuses
    /// are set rather than added, so the last item that has one wins. Coin values multiply after
    /// truncating to int, so items of 2 and 3 give 6 per chip. An unknown item ID throws
    /// KeyNotFoundException.
    /// </summary>
    public void CalculateBuff () {
        for (int i = 0; i < userItem.Count; i++) {
            UnityEngine.Debug.Log ("Checking Items...");
            if (item [userItem [i]].itemCount != 0)
                live += item [userItem [i]].itemCount;
            if (item [userItem [i]].itemHitPoint != 0f)
                distanceOfPlayerDeath *= item [userItem [i]].itemHitPoint;
            if (item [userItem [i]].itemBomb != 0) {
                UnityEngine.Debug.Log ("Increase bomb count.");
                buttonBomb.bonusMaxBombCount = item [userItem [i]].itemBomb;
            }
            if (item [userItem [i]].itemTime != 0f) {
                UnityEngine.Debug.Log ("Decrease cool time.");
                buttonBomb.bonusTimeCharge = item[userItem [i]].itemTime;
            }
            if (item [userItem [i]].itemCoin != 0f)
                currentCoinPerChip *= (int) item [userItem [i]].itemCoin;
        }
        // Clearing the list and writing it into saveJSON means queued items last one run; the file
        // changes at the next SaveMergedJSON.
        userItem.Clear ();
        SetUserItem ();
    }

    /// <summary>
    /// Creates a default profile and a brand-new saveJSON that holds only it, then writes the file,
    /// so any records, items and unlocks in the earlier file are dropped.
    /// </summary>
    public void MakeNewPlayer () {
        JSONObject playerInfoJSON = null;
        // Seeds Unity's random generator from the clock; ToBinary gives a long, and the cast keeps
        // its low 32 bits.
        UnityEngine.Random.InitState ((int)System.DateTime.Now.ToBinary ());
        // The random ID is user followed by the number in hex, so 255 gives userFF.
        playerInfo.userID = "user" + UnityEngine.Random.Range (0, int.MaxValue).ToString ("X");
        playerInfo.userName = "BananaMan";
        // The platform account is used except for guest play inside the editor; an empty ID or
        // name from it falls back to a random ID and the default name.
        if (!isGuestPlay || !Application.isEditor) {
            playerInfo.userID = Social.localUser.id;
            playerInfo.userName = Social.localUser.userName;
        }
        if (playerInfo.userID.Length < 1 || playerInfo.userName.Length < 1) {
            playerInfo.userID = "user" + UnityEngine.Random.Range (0, int.MaxValue).ToString ("X");
            playerInfo.userName = "BananaMan";
        }
        playerInfo.userGold = 0;
        playerInfo.userBomb = "bomb001";
        playerInfo.userFA = "FA001";
        playerInfo.enableBGM = true;
        playerInfo.enableSE = true;
        playerInfo.panelPosition = 0;
        playerInfo.buttonPosition = 0;
        playerInfo.targetFramerate = 100;
        playerInfo.totalPlaytime = 0f;

        // No controlSensitivity field is written; GetPlayerDataJSON reads it only when present.
        playerInfoJSON = new JSONObject (JSONObject.Type.OBJECT);

        playerInfoJSON.AddField ("userID", playerInfo.userID);
        playerInfoJSON.AddField ("userName", playerInfo.userName);
        playerInfoJSON.AddField ("userGold", playerInfo.userGold);
        playerInfoJSON.AddField ("userBomb", playerInfo.userBomb);
        playerInfoJSON.AddField ("userFA", playerInfo.userFA);
        playerInfoJSON.AddField ("enableBGM", playerInfo.enableBGM);
        playerInfoJSON.AddField ("enableSE", playerInfo.enableSE);
        playerInfoJSON.AddField ("panelPosition", playerInfo.panelPosition);
        playerInfoJSON.AddField ("buttonPosition", playerInfo.buttonPosition);
        playerInfoJSON.AddField ("targetFramerate", playerInfo.targetFramerate);
        playerInfoJSON.AddField ("totalPlaytime", playerInfo.totalPlaytime);

        saveJSON = new JSONObject (JSONObject.Type.OBJECT);
        saveJSON.AddField ("playerInfo", playerInfoJSON);
        SaveMergedJSON ();
    }

    /// <summary>
    /// Sends an analytics custom event with one text field built from the English name text, the
    /// lives left after this death and totalClearTime. The name comes from the current stage's
    /// dress ID, then that dress's dressName used as a key into names, and any missing key throws
    /// KeyNotFoundException. With live at 3, the text reports 2.
    /// </summary>
    public void SendPlayerDeadEvent() {
        string eventName = "SonnaBanana.dead";
        Dictionary<string, object> customFieldDict = new Dictionary<string, object> {
            {"playerInfo", "Stage : " + names[dress[stageInfo[currentStageID].stageBoss].dressName].text_e + ", live : " + (live -1).ToString() + ", clearTime : " + totalClearTime.ToString()}
        };

        Analytics.CustomEvent(eventName, customFieldDict);
    }

    /// <summary>
    /// Saves the profile, then disposes the process thread handles and kills the current process,
    /// so the process ends right after the save and any quit handler that would run after this one
    /// does not run.
    /// </summary>
    void OnApplicationQuit () {
        SetPlayerDataToJson ();
        foreach (ProcessThread tempThread in Process.GetCurrentProcess ().Threads) {
            tempThread.Dispose ();
        }
        Process.GetCurrentProcess ().Kill ();
    }
}
