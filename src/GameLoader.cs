/*
 * Runs startup. It first parses the bundled config JSON to set up localization. It then starts two
 * branches: one connects to the remote service and loads the remote config, and the other loads
 * the Game scene additively. When each branch finishes it calls RefreshLoadingState, which moves
 * LoadPhase through the waiting phases until both flags are set and ClickerGameController reports
 * GoodToGo. Setting LoadPhase keeps the loading objects active in every phase except GameReady.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJsonEL;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.Store;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameLoader : Singleton<GameLoader>
{
    public enum GameLoadPhase
    {
        WaitingForEverything,
        WaitingForScene,
        WaitingForData,
        WaitingForClickerManager,
        GameReady
    }

    private bool m_dataLoaded = false;
    private GameLoadPhase m_loadPhase = GameLoadPhase.WaitingForEverything;
    public GameLoadPhase LoadPhase
    {
        get
        {
            return m_loadPhase;
        }
        private set
        {
            // Logging and toggling the loading objects happen only when the phase actually
            // changes.
            if (m_loadPhase != value)
            {
                m_loadPhase = value;
                Log.Debug("GameLoader: " + m_loadPhase);

                foreach (var obj in m_loadingObjectsToBeDisabled)
                {
                    obj.SetActive(m_loadPhase != GameLoadPhase.GameReady);
                }
            }
        }
    }

    private Dictionary<string, List<object>> m_gameConfigData = null;

    public Dictionary<string, List<object>> GameConfigData
    {
        get { return m_gameConfigData; }
    }

    private string m_remoteConfigJson = null;

    private bool m_remoteConfigDataLoaded = false;

    [SerializeField]
    private bool m_sceneLoaded = false;

    [SerializeField]
    private GameObject[] m_loadingObjectsToBeDisabled = new GameObject[0];

    void Awake()
    {
        // A duplicate loader hides its children and destroys itself. Destroy is deferred to the
        // end of the frame, so the loader is also disabled to stop its Start and Update from
        // running in the meantime.
        if (GameLoader.Instance != null && GameLoader.Instance != this)
        {
            Debug.Log("That bai");
            foreach (Transform t in transform)
            {
                t.gameObject.SetActive(false);
            }

            Destroy(gameObject);

            enabled = false;

            return;
        }

        DebugJournal.SetCustomExceptionLogging(new CrashlyticsCustomExceptionLogging());
        Debug.Log("Thanh cong");
        foreach (Transform t in transform)
        {
            t.gameObject.SetActive(true);
        }
    }

    private IEnumerator Start()
    {
        // Load data from local file
        GetLocalParseData();
        // For example, a DefaultLocalization of "en" looks up the table named "Localizations_en".
        string definedLanguage = LocalizationManager.Instance.DefaultLocalization;
        string locKey = "Localizations_" + definedLanguage;
        if (definedLanguage != null && m_gameConfigData.ContainsKey(locKey))
        {
            LocalizationManager.Instance.Setup(m_gameConfigData[locKey]);
        }
        // The local data is used here only for localization. Clearing it means GameConfigData
        // returns null until LoadOnlineData parses the final config.
        m_gameConfigData = null;

        StartCoroutine(LoadOnlineData());

        // The scene load starts one frame after the online branch begins.
        yield return null;
        StartCoroutine(LoadScene());
    }

    private IEnumerator LoadScene()
    {
        // Because m_sceneLoaded is serialized, setting it in the inspector skips the additive
        // load.
        if (!m_sceneLoaded)
        {
            yield return SceneManager.LoadSceneAsync("Game", LoadSceneMode.Additive);
        }
        m_sceneLoaded = true;
        RefreshLoadingState();
    }

    private IEnumerator LoadOnlineData()
    {
        TIRPCubedManager.Instance.Connect();

        // Login is requested only after the connection wait ends. The remote config is then
        // requested, and the code waits on the flag that OnRemoteConfigLoaded sets.
        yield return StartCoroutine(TIRPCubedManager.Instance.WaitForFenbeLioConnection());
        TIRPCubedManager.Instance.LoginToFenbeLio(null);

        Log.Debug("Loading game data from server");
        var remoteConfigManager = TIRPCubedManager.Instance.RemoteConfigManager;
        remoteConfigManager.OnRemoteConfigLoaded += OnRemoteConfigLoaded;
        remoteConfigManager.LoadConfigs();

        yield return new WaitUntil(() => m_remoteConfigDataLoaded);

        // A null or empty remote payload falls back to the bundled game_data file.
        if (string.IsNullOrEmpty(m_remoteConfigJson))
        {
            GetLocalParseData();
        }
        else
        {
            Log.Debug("Loading data from FenbeLio");
            LoadJSONData(m_remoteConfigJson);

            // Any stored InitialData entry is removed only when the remote config was used.
            if (KeyValueStorage.Contains("InitialData"))
            {
                KeyValueStorage.Remove("InitialData");
            }
        }

        // The catalogue is refreshed after config data is in place, and only then is the data flag
        // set.
        StoreManager.Instance.UpdateCatalogue(true);

        m_dataLoaded = true;
        RefreshLoadingState();
    }

    private void OnRemoteConfigLoaded(string rcd)
    {
        m_remoteConfigDataLoaded = true;
        m_remoteConfigJson = rcd;
    }

    private void GetLocalParseData()
    {
        Log.Debug("Loading data from file");
        // The Resources entry game_data must load as a TextAsset.
        TextAsset asset = Resources.Load("game_data") as TextAsset;
        LoadJSONData(asset.text);
        Resources.UnloadAsset(asset);
    }
    /// <summary>
    /// Expects a root object with a results array, where each result has a name and a pattern
    /// array. In pattern, row 0 holds the headers and every later row becomes a dictionary keyed by
    /// those headers. For example, name "Items" with pattern [["id","cost"],[1,5]] gives Items
    /// -&gt; [{id:1, cost:5}]. An empty pattern adds no table, a pattern with only a header row
    /// adds an empty table, and a duplicate name makes Add throw. Each call replaces
    /// m_gameConfigData.
    /// </summary>
    private void LoadJSONData(string json)
    {
        Dictionary<string, object> data = MiniJsonEL.Json.Deserialize(json) as Dictionary<string, object>;
        List<object> results = data["results"] as List<object>;
        m_gameConfigData = new Dictionary<string, List<object>>();
        foreach (Dictionary<string, object> result in results)
        {
            List<object> configTable = new List<object>();
            List<object> rows = result["pattern"] as List<object>;

            if (rows.Count > 0)
            {
                List<object> headers = rows[0] as List<object>;
                for (int i = 1; i < rows.Count; i++)
                {
                    List<object> rowData = rows[i] as List<object>;
                    Dictionary<string, object> configRow = new Dictionary<string, object>();
                    for (int j = 0; j < rowData.Count; j++)
                    {
                        string header = string.Empty;

                        // Cells past the header count are keyed by the empty string, so a later
                        // extra cell in the same row replaces an earlier one.
                        if (j >= headers.Count)
                        {
                            Debug.Log("Mismatched header count for row. Data: " + rowData.ToString());
                        }
                        else
                        {
                            header = headers[j].ToString();
                        }
                        configRow[header] = rowData[j];
                    }
                    configTable.Add(configRow);
                }

                m_gameConfigData.Add(result["name"].ToString(), configTable);
            }

        }
    }

    /// <summary>
    /// Chooses the phase from the two flags. For example, a loaded scene with data still pending
    /// gives WaitingForData.
    /// </summary>
    private void RefreshLoadingState()
    {
        if (m_sceneLoaded && m_dataLoaded)
        {
            // If both flags are set but the controller is missing or not GoodToGo, a coroutine
            // waits for GoodToGo and then runs this check again.
            LoadPhase = ClickerGameController.Instance != null && ClickerGameController.Instance.GoodToGo ? GameLoadPhase.GameReady : GameLoadPhase.WaitingForClickerManager;

            if (LoadPhase == GameLoadPhase.WaitingForClickerManager)
            {
                StartCoroutine(WaitForClickerManager());
            }
        }
        else if (m_sceneLoaded)
        {
            LoadPhase = GameLoadPhase.WaitingForData;
        }
        else if (m_dataLoaded)
        {
            LoadPhase = GameLoadPhase.WaitingForScene;
        }
        else
        {
            LoadPhase = GameLoadPhase.WaitingForEverything;
        }
    }

    private IEnumerator WaitForClickerManager()
    {
        // The promoted purchase is processed only after this re-check has had the chance to set
        // GameReady.
        yield return new WaitUntil(() => ClickerGameController.Instance.GoodToGo);
        RefreshLoadingState();

        ShopManager.Instance.iapController.ProcessPromotedIAPIfNeeded();
    }
}
