// Stand-in for Google Play Games plugin <= v10's saved games (a service, not rebuilt): each saved game is a file Application.persistentDataPath/savedgames/<name>.bin; callbacks run on the next frame, like the plugin's; an open fails after a test called PlayGamesPlatform.FailNextOpen.
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Each saved game is stored as a local file. Opening checks sign-in, configuration, name and
    /// any pending test failure in that order. Read, commit and delete then accept only metadata
    /// whose name passes the plugin's name rule.
    /// </summary>
    public enum SavedGameRequestStatus { Success = 1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }

    public enum ConflictResolutionStrategy { UseLongestPlaytime }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        public struct Builder
        {
            public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate(); }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
        void Delete(ISavedGameMetadata metadata);
    }

    internal class LocalSavedGameMetadata : ISavedGameMetadata
    {
        public LocalSavedGameMetadata(string filename) { Filename = filename; }

        /// <summary>
        /// Always true here, so metadata stays usable after a commit; the plugin treats committed
        /// metadata as no longer open.
        /// </summary>
        public bool IsOpen { get { return true; } }
        public string Filename { get; private set; }
    }

    internal class LocalSavedGameClient : ISavedGameClient
    {
        // the plugin's rule for names
        private static readonly Regex s_regexName = new Regex(@"^[a-zA-Z0-9\-._~]{1,100}$");

        private readonly PlayGamesPlatform m_pPlatform;

        public LocalSavedGameClient(PlayGamesPlatform platform) { m_pPlatform = platform; }

        private static string GetPath(ISavedGameMetadata metadata)
        {
            return Path.Combine(Application.persistentDataPath, "savedgames", metadata.Filename + ".bin");
        }

        private void Later(Action a)
        {
            Engine.CallNextFrame(() => { if (m_pPlatform.IsAlive) a(); });
        }

        private static bool IsUsable(ISavedGameMetadata metadata)
        {
            return metadata != null && metadata.IsOpen && s_regexName.IsMatch(metadata.Filename ?? "");
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            SavedGameRequestStatus eStatus = SavedGameRequestStatus.Success;
            if (!m_pPlatform.localUser.authenticated) eStatus = SavedGameRequestStatus.AuthenticationError;
            else if (!m_pPlatform.Configuration.EnableSavedGames) eStatus = SavedGameRequestStatus.InternalError;
            else if (filename == null || !s_regexName.IsMatch(filename)) eStatus = SavedGameRequestStatus.BadInputError;
            else if (PlayGamesPlatform.s_bFailOpen) eStatus = SavedGameRequestStatus.InternalError;
            PlayGamesPlatform.s_bFailOpen = false;

            ISavedGameMetadata metadata = eStatus == SavedGameRequestStatus.Success ? new LocalSavedGameMetadata(filename) : null;
            Later(() => completedCallback(eStatus, metadata));
        }

        // the file's bytes; an empty array when nothing was saved yet
        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (!IsUsable(metadata))
            {
                Later(() => completedCallback(SavedGameRequestStatus.BadInputError, null));
                return;
            }
            string strPath = GetPath(metadata);
            byte[] bytes = File.Exists(strPath) ? File.ReadAllBytes(strPath) : new byte[0];
            Later(() => completedCallback(SavedGameRequestStatus.Success, bytes));
        }

        /// <summary>
        /// The metadata update is ignored here, while the plugin applies it to the saved game's
        /// description and play time.
        /// </summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            if (!IsUsable(metadata) || updatedBinaryData == null)
            {
                Later(() => completedCallback(SavedGameRequestStatus.BadInputError, null));
                return;
            }
            string strPath = GetPath(metadata);
            Directory.CreateDirectory(Path.GetDirectoryName(strPath));
            File.WriteAllBytes(strPath, updatedBinaryData);
            Later(() => completedCallback(SavedGameRequestStatus.Success, metadata));
        }

        public void Delete(ISavedGameMetadata metadata)
        {
            if (!IsUsable(metadata)) return;
            string strPath = GetPath(metadata);
            if (File.Exists(strPath)) File.Delete(strPath);
        }
    }
}
