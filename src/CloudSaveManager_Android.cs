/*
 * Keeps the player's game profile in sync with a single Play Games saved game on Android. Loads
 * and saves run as Task objects in the Tasks list, and ExecuteNextTask lets only one run at a
 * time; each task ends through EndTask, which starts the next one. Opening the file goes through
 * ResolveConflict, which picks a version by comparing Stats. OnSavedGameOpened then reads the
 * bytes into CurrentProfile and sets Loaded, the flag every waiting coroutine polls. A save made
 * before the first authenticated load (Enabled false) queues a load ahead of it. When cloud data
 * beats the running game's stats under a different profile GUID, OnCloudConflictResolved hands its
 * JSON out.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CloudSaveManager_Android : CloudSaveManager {

    /// <summary>
    /// The three settings below are passed to the saved-game selection UI in ShowUIInternal: show
    /// at most one game, offer no new-game slot, and allow deletion.
    /// </summary>
    private static readonly uint MaxDisplayedSavedGames = 1;
    private static readonly bool AllowCreateSavedGames = false;
    private static readonly bool AllowDeleteSavedGames = true;
    /// <summary>
    /// Name of the one saved game used for loads and saves; it is read only through GetFilename.
    /// </summary>
    private static readonly string Filename = "DoomsdayClickerSaveFile";

    /// <summary>
    /// Queue of pending, running and finished tasks, created in Initialise, so it must exist before
    /// any AddTask call. Finished tasks stay here until a later AddTask of the same type removes
    /// them.
    /// </summary>
    private List<Task> Tasks { get; set; }

    #region Tasks
    /// <summary>
    /// Base for queued cloud work. A task moves from NotStarted to Started in Execute, and to
    /// Finished in EndTask or at once when Execute cannot run. ExecuteNextTask relies on these
    /// states to keep only one task running.
    /// </summary>
    private abstract class Task {
        public enum State : int {
            NotStarted = 0,
            Started = 1,
            Finished = 2,
        }

        public abstract void Execute();

        public Task(CloudSaveManager_Android manager) {
            Manager = manager;
            CurrentState = State.NotStarted;
        }

        public State CurrentState { get; set; }

        protected CloudSaveManager_Android Manager { get; set; }

        /// <summary>
        /// Type and state, used in the queue's log lines.
        /// </summary>
        public override string ToString() {
            return string.Format("{0} [{1}]", GetType(), CurrentState);
        }
    }

    /// <summary>
    /// Opens the saved game but does not finish itself. Its callbacks end with Loaded becoming
    /// true, and the coroutine that queued it (Load or LoadThenSave) then calls EndTask.
    /// </summary>
    private class LoadTask : Task {

        public LoadTask(CloudSaveManager_Android manager)
            : base(manager) {
        }

        public override void Execute() {
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            // Without a manager or saved-game client there is nothing to open, so the task is
            // marked Finished straight away and ExecuteNextTask can move past it.
            if (Manager != null && savedGameClient != null) {
                CurrentState = State.Started;
                // Conflicts go to ResolveConflict; the open result goes to OnSavedGameOpened,
                // which reads the data and sets Loaded.
                savedGameClient.OpenWithManualConflictResolution(Manager.GetFilename(), GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, true, Manager.ResolveConflict, Manager.OnSavedGameOpened);
            } else {
                CurrentState = State.Finished;
            }
        }
    }


    /// <summary>
    /// Carries one profile snapshot to write. Execute hands it to the SaveInternal coroutine, which
    /// calls EndTask once the write, or the decision not to write, is done.
    /// </summary>
    private class SaveTask : Task {

        public SaveTask(CloudSaveManager_Android manager)
            : base(manager) {
        }

        public string Profile { get; set; }

        public CloudSaveManager.Stats Stats { get; set; }

        public string Description { get; set; }

        public override void Execute() {
            if (Manager != null) {
                CurrentState = State.Started;
                Manager.StartCoroutine(Manager.SaveInternal(this));
            } else {
                CurrentState = State.Finished;
            }
        }
    }

    /// <summary>
    /// The predicate picks LoadTasks that are queued or finished, since one fresh load replaces
    /// them. The new task is then queued only when no load is already running; otherwise it is not
    /// added to the list at all.
    /// </summary>
    private void AddTask(LoadTask t) {
        List<Task> oldTasks = Tasks.RemoveIf((s) => {
            return s.GetType() == t.GetType() && s.CurrentState != Task.State.Started;
        });

        Task inProgress = Tasks.Find((s) => {
            return s is LoadTask && s.CurrentState == Task.State.Started;
        });

        LogCloudString(string.Format("CloudSaveManager.AddTask(LoadTask): Num Removed {0}, In Progress: {1}", oldTasks.Count, inProgress));

        if (inProgress == null) {
            Tasks.Add(t);

            ExecuteNextTask();
        }
    }

    /// <summary>
    /// Unlike loads, a save is always queued. Older saves that have not started are dropped in
    /// favour of this newer snapshot, so only the latest waiting save is written. Example: saves A,
    /// B and C made while a load runs leave only C queued.
    /// </summary>
    private void AddTask(SaveTask t) {
        List<Task> oldTasks = Tasks.RemoveIf((s) => {
            return s.GetType() == t.GetType() && s.CurrentState != Task.State.Started;
        });

        Tasks.Add(t);

        LogCloudString("CloudSaveManager.AddTask(SaveTask): Num Removed " + oldTasks.Count);

        ExecuteNextTask();
    }

    /// <summary>
    /// Runs at most one task at a time. While the game is quitting nothing new starts, and
    /// Destroyed is set once no task is mid-flight. Otherwise a Started task blocks everything, and
    /// the first NotStarted task in list order is run.
    /// </summary>
    private void ExecuteNextTask() {
        if (ClickerGameController.Instance.Quitting) {
            bool anyStarted = false;
            for (int i = 0; i < Tasks.Count; i++) {
                if (Tasks[i].CurrentState == Task.State.Started) {
                    anyStarted = true;
                    break;
                }
            }

            if (!anyStarted) {
                Destroyed = true;
            }

            LogCloudString("CloudSaveManager.ExecuteNextTask game is quitting - do nothing");
            return;
        }

        for (int i = 0; i < Tasks.Count; i++) {
            if (Tasks[i].CurrentState == Task.State.Started) {
                LogCloudString("CloudSaveManager.ExecuteNextTask task in progress. Count: " + Tasks.Count);
                return;
            }
        }

        for (int i = 0; i < Tasks.Count; i++) {
            if (Tasks[i].CurrentState == Task.State.NotStarted) {
                LogCloudString("CloudSaveManager.ExecuteNextTask starting " + Tasks[i].GetType().ToString() + ". Count: " + Tasks.Count);
                Tasks[i].Execute();
                return;
            }
        }
    }

    /// <summary>
    /// Marks the task Finished and chains to the next one. While quitting it sets Destroyed
    /// instead, so tasks still queued are never run.
    /// </summary>
    private void EndTask(Task t) {
        LogCloudString("CloudSaveManager.EndTask " + t.GetType().ToString());
        t.CurrentState = Task.State.Finished;

        if (ClickerGameController.Instance.Quitting) {
            Destroyed = true;
            return;
        }

        ExecuteNextTask();
    }

    /// <summary>
    /// Holds one saved game's metadata plus its parsed profile JSON. Profile and Stats are set only
    /// when the data holds every stat that Stats needs.
    /// </summary>
    private class SavedGame {
        public SavedGame(ISavedGameMetadata metadata, byte[] data) {
            Metadata = metadata;

            Profile = null;
            Stats = null;
            SetData(data);
        }

        public ISavedGameMetadata Metadata { get; set; }

        public string Profile { get; private set; }

        public string ProfileGUID { get; private set; }

        public CloudSaveManager.Stats Stats { get; private set; }

        public bool Open { get; set; }

        /// <summary>
        /// Profile and Stats are cleared on each call but ProfileGUID is not, so data without a
        /// ProfileGUID keeps the GUID from an earlier call.
        /// </summary>
        public void SetData(byte[] data) {
            Profile = null;
            Stats = null;
            if (data != null) {
                string json = System.Text.Encoding.UTF8.GetString(data);
                if (!string.IsNullOrEmpty(json)) {
                    Dictionary<string, object> savedGameDict = MiniJsonEL.Json.Deserialize(json) as Dictionary<string, object>;

                    object value = null;
                    double lifetimeEarnings = 0d;
                    double investorEarnings = 0d;
                    double investorsGainedOnRestart = 0d;
                    double currentSessionTotalCash = 0d;
                    int lifeTimeResets = 0;
                    int numRequiredStats = 0;
                    int saveableActions = 0;

                    // Each stat found adds one to numRequiredStats, and the total must reach 6
                    // below.
                    if (savedGameDict.TryGetValue("LifeTimeEarnings", out value)) {
                        lifetimeEarnings = JSONTools.ReadDouble(value);
                        numRequiredStats++;
                    }

                    if (savedGameDict.TryGetValue("CurrentSessionCashTotal", out value)) {
                        currentSessionTotalCash = JSONTools.ReadDouble(value);
                        numRequiredStats++;
                    }

                    if (savedGameDict.TryGetValue("LifeTimeResets", out value)) {
                        lifeTimeResets = JSONTools.ReadInt(value);
                        numRequiredStats++;
                    }

                    // Two of the six stats live in the nested InvestorData object.
                    if (savedGameDict.TryGetValue("InvestorData", out value)) {
                        Dictionary<string, object> investorDict = value as Dictionary<string, object>;
                        if (investorDict.TryGetValue("LifeTimeInvestorsEarned", out value)) {
                            investorEarnings = JSONTools.ReadDouble(value);
                            numRequiredStats++;
                        }

                        if (investorDict.TryGetValue("InvestorsGainedOnRestart", out value)) {
                            investorsGainedOnRestart = JSONTools.ReadDouble(value);
                            numRequiredStats++;
                        }
                    }

                    // SaveableActions is optional: a missing key counts as found with the value 0,
                    // so data lacking it still qualifies.
                    if (savedGameDict.TryGetValue("SaveableActions", out value)) {
                        saveableActions = JSONTools.ReadInt(value);
                        numRequiredStats++;
                    } else {
                        saveableActions = 0;
                        numRequiredStats++;
                    }

                    // Example: JSON with LifeTimeEarnings, CurrentSessionCashTotal, LifeTimeResets
                    // and both investor values but no SaveableActions counts 5 + 1 = 6 and is
                    // accepted. Drop LifeTimeResets and the count is 5, so Profile and Stats stay
                    // null and callers treat this version as having no stats.
                    if (numRequiredStats == 6) {
                        Profile = json;
                        Stats = new CloudSaveManager.Stats(lifetimeEarnings, investorEarnings, investorsGainedOnRestart, currentSessionTotalCash, lifeTimeResets, saveableActions);
                        LogCloudString("Profile Stats: " + Stats.ToString());
                    }

                    // The GUID is read apart from the stats check, so it is set even when the
                    // stats are incomplete.
                    if (savedGameDict.TryGetValue("ProfileGUID", out value)) {
                        ProfileGUID = value.ToString();
                        LogCloudString("Profile GUID: " + ProfileGUID);
                    }
                }
            }
        }

        public override string ToString() {
            string ret = string.Empty;

            ret += "GUID: " + ProfileGUID;
            ret += ", Metadata: " + Metadata;
            ret += ", Open: " + (Metadata != null ? Metadata.IsOpen.ToString() : "null");
            ret += ", Stats: " + Stats;
            
            return ret;
        }
    }
    #endregion

    /// <summary>
    /// The opened saved game. Its Metadata.IsOpen decides whether SaveInternal must reopen the file
    /// before committing.
    /// </summary>
    private CloudSaveManager_Android.SavedGame CurrentProfile { get; set; }

    /// <summary>
    /// Version chosen by ResolveConflict that may need loading into the game.
    /// OnSavedGameOpenedInternal passes it to FireOnCloudConflictResolvedEvent and then clears it.
    /// </summary>
    private CloudSaveManager_Android.SavedGame ResolvedProfile { get; set; }

    /// <summary>
    /// Polled by the waiting coroutines. It is set false before each new open and set true once an
    /// open attempt ends in any way: failure, both versions empty, or data read.
    /// </summary>
    private bool Loaded { get; set; }

    /// <summary>
    /// False until the player is authenticated; Save uses it to decide whether a load must come
    /// first.
    /// </summary>
    private bool Enabled { get; set; }

    /// <summary>
    /// Cloud JSON when a complete profile has been read, otherwise the base value.
    /// </summary>
    public override string Profile {
        get {
            if (CurrentProfile != null && !string.IsNullOrEmpty(CurrentProfile.Profile)) {
                return CurrentProfile.Profile;
            } else {
                return base.Profile;
            }
        }
    }
    

    /// <summary>
    /// Total played time from the first metadata seen; SaveInternal adds the seconds since app
    /// start to it. It is cleared along with CurrentProfile when metadata is null.
    /// </summary>
    private TimeSpan? ProfileTimestamp { get; set; }
    

    /// <summary>
    /// Resets state, and must run before Load or Save because both need Tasks.
    /// </summary>
    public override void Initialise(CloudSaveManagerInstancer instancer) {
        Enabled = false;
        Loaded = false;

        Tasks = new List<Task>();
    }

    /// <summary>
    /// Waits for sign-in or quit. When signed in it queues a load, waits for Loaded, then ends the
    /// load task, which lets any queued save start, and raises OnCloudSaveChanged. When the game
    /// quits before sign-in it sets Destroyed.
    /// </summary>
    public override IEnumerator Load() {
        Debug.Log("CloudSaveManager.Load authenticated: " + PlayGamesPlatform.Instance.IsAuthenticated());
        yield return new WaitUntil(() => {
            return PlayGamesPlatform.Instance.IsAuthenticated() || ClickerGameController.Instance.Quitting;
        });

        if (PlayGamesPlatform.Instance.IsAuthenticated()) {
            Loaded = false;
            Enabled = true;

            LoadTask load = new LoadTask(this);
            AddTask(load);

            // Wait until the load task is completed.
            yield return new WaitUntil(() => {
                return Loaded;
            });

            EndTask(load);

            if (OnCloudSaveChanged != null) {
                OnCloudSaveChanged();
            }

        } else if (ClickerGameController.Instance.Quitting) {
            Destroyed = true;
        }
    }

    /// <summary>
    /// Like Load, but also queues the save. The load starts as soon as it is queued, so the save
    /// waits behind it and starts when EndTask(load) runs.
    /// </summary>
    private IEnumerator LoadThenSave(string profile, CloudSaveManager.Stats stats, string description) {
        Debug.Log("CloudSaveManager.LoadThenSave authenticated: " + PlayGamesPlatform.Instance.IsAuthenticated());
        yield return new WaitUntil(() => {
            return PlayGamesPlatform.Instance.IsAuthenticated() || ClickerGameController.Instance.Quitting;
        });

        if (PlayGamesPlatform.Instance.IsAuthenticated()) {
            Loaded = false;
            Enabled = true;

            LoadTask load = new LoadTask(this);
            AddTask(load);

            SaveTask save = new SaveTask(this) { Profile = profile, Stats = stats, Description = description };
            AddTask(save);

            // Wait until the load task is completed.
            yield return new WaitUntil(() => {
                return Loaded;
            });

            EndTask(load);

            if (OnCloudSaveChanged != null) {
                OnCloudSaveChanged();
            }

        } else if (ClickerGameController.Instance.Quitting) {
            Destroyed = true;
        }
    }

    /// <summary>
    /// Before the first authenticated load the save is routed through LoadThenSave, so the cloud
    /// copy is known before any write.
    /// </summary>
    public override void Save(string profile, CloudSaveManager.Stats stats, string description)  {
        if (!Enabled) {
            StartCoroutine(LoadThenSave(profile, stats, description));
            return;
        }

        SaveTask t = new SaveTask(this) {
            Profile = profile,
            Stats = stats,
            Description = description
        };
        AddTask(t);
    }

    /// <summary>
    /// Writes the task's profile only if its stats beat the cloud copy's. If no open saved game is
    /// held, it first reopens the file and waits for Loaded.
    /// </summary>
    private IEnumerator SaveInternal(SaveTask task) {
        LogCloudString(string.Format("CloudSaveManager.Save attempting to save with stats: {0}", task.Stats));

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        if (CurrentProfile == null || !CurrentProfile.Metadata.IsOpen) {
            Loaded = false;
            LogCloudString("CloudSaveManager.Save opening file");
            // The wrapped resolver drops ResolvedProfile when its stats are missing or below this
            // save's, so OnSavedGameOpenedInternal will not offer a cloud version that this save
            // is about to replace.
            savedGameClient.OpenWithManualConflictResolution(GetFilename(), GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, true, (resolver, original, originalData, unmerged, unmergedData) => {
                ResolveConflict(resolver, original, originalData, unmerged, unmergedData);

                if (ResolvedProfile != null) {
                    if (ResolvedProfile.Stats == null || ResolvedProfile.Stats < task.Stats) {
                        ResolvedProfile = null;
                    }
                }
            }, OnSavedGameOpened);

            yield return new WaitUntil(() => {
                return Loaded;
            });

            if (OnCloudSaveChanged != null) {
                OnCloudSaveChanged();
            }
        }

        LogCloudString(string.Format("CloudSaveManager.Save CurrentProfile: {0}", CurrentProfile));
        if (CurrentProfile != null && CurrentProfile.Metadata != null && CurrentProfile.Metadata.IsOpen) {

            LogCloudString(string.Format("CloudSaveManager.Save checking stats: current {0} > profile {1}", task.Stats, CurrentProfile.Stats));
            // Write when the cloud copy has no stats or this snapshot's stats are greater; equal
            // stats write nothing.
            if (CurrentProfile.Stats == null || task.Stats > CurrentProfile.Stats) {
                // ReadPixels in GetScreenshot needs the frame to be fully rendered, so wait for
                // the end of the frame first.
                yield return new WaitForEndOfFrame();

                // Played time example: a ProfileTimestamp of 2:00:00 and a realtimeSinceStartup of
                // 125.7 give 2:02:05, because the seconds are cast to int.
                SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder()
                    .WithUpdatedDescription(task.Description)
                    .WithUpdatedPlayedTime(ProfileTimestamp.Value.Add(new TimeSpan(0, 0, (int)Time.realtimeSinceStartup)))
                    .WithUpdatedPngCoverImage(GetScreenshot());

                bool writeComplete = false;
                SavedGameMetadataUpdate update = builder.Build();
                byte[] encodedProfile = System.Text.Encoding.UTF8.GetBytes(task.Profile);
                LogCloudString(string.Format("CloudSaveManager.Save committing: {0} {1} SIZE: {2}", CurrentProfile.Metadata.Description, CurrentProfile.Metadata.IsOpen ? " (open)" : " (closed)", encodedProfile.Length));
                // On success the returned metadata replaces CurrentProfile.Metadata. If it reports
                // the file as not open, the next save goes through the reopen branch above.
                savedGameClient.CommitUpdate(CurrentProfile.Metadata, update, encodedProfile, (status, game) => {
                    LogCloudString("CloudSaveManager.OnSavedGameWritten status: " + status);
                    if (status == SavedGameRequestStatus.Success) {
                        UpdateProfileMetadata(game);
                    }
                    writeComplete = true;
                });

                yield return new WaitUntil(() => {
                    return writeComplete;
                });

                // The cached profile takes the bytes just sent even if the commit failed, so later
                // comparisons use this snapshot's stats.
                CurrentProfile.SetData(encodedProfile);

            } else if (CurrentProfile.Stats != null && task.Stats < CurrentProfile.Stats) {
                // The cloud copy is ahead of this snapshot, so it is offered to the game through
                // the GUID and stats check instead of being overwritten.
                FireOnCloudConflictResolvedEvent("CloudSaveManager.Save", CurrentProfile);
            }
        }

        // Reached on every path through this method, so the queue moves on even when nothing was
        // written.
        EndTask(task);
    }

    /// <summary>
    /// Picks between the two conflicting versions by their parsed Stats: a version with stats beats
    /// one without, and otherwise the greater stats win. The winner is kept in ResolvedProfile so
    /// it can be offered to the game once the open completes.
    /// </summary>
    private void ResolveConflict(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData) {
        SavedGame original_sg = new SavedGame(original, originalData);
        SavedGame unmerged_sg = new SavedGame(unmerged, unmergedData);

        LogCloudString(string.Format("CloudSaveManager.ResolveConflict original: {0}, unmerged: {1}", original_sg.Stats, unmerged_sg.Stats));

        if (original_sg.Stats == null && unmerged_sg.Stats != null) {
            // use unmerged
            LogCloudString("CloudSaveManager.ResolveConflict original is null. Choosing unmerged");
            ResolvedProfile = unmerged_sg;
            resolver.ChooseMetadata(unmerged);
        } else if (original_sg.Stats != null && unmerged_sg.Stats == null) {
            // use original
            LogCloudString("CloudSaveManager.ResolveConflict unmerged is null. Choosing original");
            ResolvedProfile = original_sg;
            resolver.ChooseMetadata(original);
        } else if (original_sg.Stats != null && unmerged_sg.Stats != null) {
            // use the most recent one
            if (original_sg.Stats < unmerged_sg.Stats) {
                LogCloudString("CloudSaveManager.ResolveConflict original < unmerged. Choosing unmerged");
                ResolvedProfile = unmerged_sg;
                resolver.ChooseMetadata(unmerged);
            } else if (original_sg.Stats > unmerged_sg.Stats) {
                LogCloudString("CloudSaveManager.ResolveConflict original > unmerged. Choosing original");
                ResolvedProfile = original_sg;
                resolver.ChooseMetadata(original);
            } else {
                // use the original
                LogCloudString("CloudSaveManager.ResolveConflict original and unmerged are equal");
                // Equal stats keep the original, and ResolvedProfile is left as it was, so nothing
                // new is set up to be offered to the game.
                resolver.ChooseMetadata(original);
            }
        } else {
            LogCloudString("CloudSaveManager.ResolveConflict original and unmerged are null");
            // Neither version has usable stats and no metadata is chosen; Loaded is set so that
            // waiting coroutines resume.
            Loaded = true;
        }
    }

    /// <summary>
    /// A failed open still sets Loaded, so Load, LoadThenSave, SaveInternal and LoadGameFromUI stop
    /// waiting.
    /// </summary>
    private void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata metadata) {
        LogCloudString("CloudSaveManager.OnSavedGameOpened status: " + status);
        if (status == SavedGameRequestStatus.Success) {
            StartCoroutine(OnSavedGameOpenedInternal(status, metadata));
        } else {
            Loaded = true;
        }
    }

    /// <summary>
    /// Records the opened metadata, reads its bytes into CurrentProfile and offers any conflict
    /// winner to the game. Loaded is set as the last step, so waiters see the data already read.
    /// </summary>
    private IEnumerator OnSavedGameOpenedInternal(SavedGameRequestStatus status, ISavedGameMetadata metadata) {
        UpdateProfileMetadata(metadata);
        LogCloudString("CloudSaveManager.OnSavedGameOpened current profile: " + metadata.Description);

        bool readComplete = false;

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.ReadBinaryData(metadata, (s, data) => {
            LogCloudString("CloudSaveManager.OnSavedGameDataRead status: " + s);

            if (CurrentProfile != null && s == SavedGameRequestStatus.Success) {
                // we've read the SavedGame off the server so just push the encoded data
                CurrentProfile.SetData(data);
            }

            readComplete = true;
        });

        yield return new WaitUntil(() => {
            return readComplete;
        });

        if (ResolvedProfile != null && !string.IsNullOrEmpty(ResolvedProfile.Profile)) {
            FireOnCloudConflictResolvedEvent("CloudSaveManager.OnSavedGameOpenedInternal", ResolvedProfile);
            ResolvedProfile = null;
        }

        Loaded = true;
    }

    /// <summary>
    /// Creates CurrentProfile on first use with no data and keeps the same object afterwards,
    /// replacing only its metadata. Null metadata clears both the profile and the timestamp.
    /// </summary>
    private void UpdateProfileMetadata(ISavedGameMetadata metadata) {
        if (metadata != null) {
            if (CurrentProfile == null) {
                CurrentProfile = new CloudSaveManager_Android.SavedGame(metadata, null);
            }

            CurrentProfile.Metadata = metadata;

            if (ProfileTimestamp == null) {
                ProfileTimestamp = CurrentProfile.Metadata.TotalTimePlayed;
            }
        } else {
            CurrentProfile = null;
            ProfileTimestamp = null;
        }
    }

    /// <summary>
    /// Captures the screen into a 450x800 PNG cover image. The read height scales 800 by the
    /// whole-number ratio of screen width to 450; for example, a width of 1080 gives 1080 / 450 = 2
    /// and a height of 1600. The texture is destroyed once it is encoded.
    /// </summary>
    private byte[] GetScreenshot() {
        int screenshotWidth = 450;
        int screenshotHeight = 800;

        Texture2D screenShot = new Texture2D(screenshotWidth, screenshotHeight);
        screenShot.ReadPixels(new Rect(0, 0, Screen.width, ((Screen.width / screenshotWidth) * screenshotHeight)), 0, 0);

        byte[] pngEncoded = screenShot.EncodeToPNG();
        UnityEngine.Object.Destroy(screenShot);

        return pngEncoded;
    }

    private string GetFilename() {
        string filename = Filename;
        return filename;
    }

    /// <summary>
    /// Shows the saved-game picker; if the player makes a selection, LoadGameFromUI loads it.
    /// </summary>
    public override void ShowUI() {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        StartCoroutine(ShowUIInternal(savedGameClient));
    }

    private IEnumerator ShowUIInternal(ISavedGameClient savedGameClient) {
        LogCloudString("CloudSaveManager.ShowUIInternal launching saved game UI");
        bool openComplete = false;
        
        // openComplete is set for any result, so the coroutine ends whether the player picks a
        // game, cancels or the UI fails. Only a selection starts a load.
        savedGameClient.ShowSelectSavedGameUI(GetTitle(), MaxDisplayedSavedGames, AllowCreateSavedGames, AllowDeleteSavedGames, (status, metadata) => {
            openComplete = true;
            if (status == SelectUIStatus.SavedGameSelected) {
                LogCloudString(string.Format("CloudSaveManager.ShowUIInternal current profile: {0} {1}, selected game: {2}", 
                    CurrentProfile != null ? CurrentProfile.Metadata.Description : "null",
                    CurrentProfile != null ? CurrentProfile.Metadata.Filename : "null",
                    metadata.Filename));
            
                LogCloudString("CloudSaveManager.ShowUIInternal loading from file: " + metadata.Description);
                UpdateProfileMetadata(metadata);
                StartCoroutine(LoadGameFromUI(savedGameClient, metadata));
            }
        });

        yield return new WaitUntil(() => {
            return openComplete;
        });
    }

    /// <summary>
    /// Opens the chosen file, waits for Loaded, then offers CurrentProfile to the game through the
    /// GUID and stats check.
    /// </summary>
    private IEnumerator LoadGameFromUI(ISavedGameClient savedGameClient, ISavedGameMetadata metadata) {
        Loaded = false;
        savedGameClient.OpenWithManualConflictResolution(metadata.Filename, GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, true, ResolveConflict, OnSavedGameOpened);

        yield return new WaitUntil(() => {
            return Loaded;
        });

        FireOnCloudConflictResolvedEvent("CloudSaveManager.ShowUIInternal", CurrentProfile);

        if (OnCloudSaveChanged != null) {
            OnCloudSaveChanged();
        }
    }

    /// <summary>
    /// Offers a cloud profile to the game only when its GUID differs from the running game's and
    /// its Stats exceed those built from the live controller and investor values. A matching GUID
    /// never triggers a load. The profile passed in must not be null.
    /// </summary>
    private void FireOnCloudConflictResolvedEvent(string context, CloudSaveManager_Android.SavedGame profile) {
        ClickerGameController gameController = ClickerGameController.Instance;

        LogCloudString(string.Format("{0} checking guids before loading: profile {1}, ClickerGameController {2}", context, profile.ProfileGUID, gameController.ProfileGUID));
        if (profile.ProfileGUID != gameController.ProfileGUID) {
            InvestorManager investorManager = InvestorManager.Instance;
            // do a stat comparison before loading
            Stats newStats = new Stats(gameController.LifeTimeEarnings,
                investorManager.LifeTimeInvestorsEarned,
                investorManager.InvestorsGainedOnRestart,
                gameController.CurrentSessionCashTotal,
                gameController.LifeTimeResets,
                gameController.SaveableActions);

            LogCloudString(string.Format("{0} checking stats: resolved profile {1}, current profile {2}", context, profile.Stats, newStats));
            if (profile.Stats > newStats) {
                LogCloudString(context + " firing OnCloudConflictResolved");
                if (OnCloudConflictResolved != null) {
                    OnCloudConflictResolved(profile.Profile);
                }
            }
        }
    }

    /// <summary>
    /// Localised picker title, with a fixed fallback when no LocalizationManager exists.
    /// </summary>
    private string GetTitle() {
        LocalizationManager localizationManager = LocalizationManager.Instance;
        if (localizationManager != null) {
            return localizationManager.GetLocalizedText("CloudSave_SaveDialogTitle", "Doomsday Clicker");
        } else {
            return "Doomsday Clicker";
        }
    }
}
