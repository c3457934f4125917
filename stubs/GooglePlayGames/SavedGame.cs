// Stands in for Google Play Games' saved-games service (PlayGamesPlatform.Instance.SavedGame): no Play account or
// server is here. A save opened and committed for the signed-in local user (UnityEngine.Social) is kept as a file
// in the data folder (Application.persistentDataPath), the latest one replacing the one before; each commit prints
// its size.
using System;
using System.IO;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames
{
    /// <summary>
    /// Opening a save through Instance yields the metadata whose Filename the commit uses to name
    /// its file, so open comes first.
    /// </summary>
    public class PlayGamesPlatform
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();

        public ISavedGameClient SavedGame { get; } = new SavedGameClient();
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy { UseLongestPlaytime }

    public enum SavedGameRequestStatus { Success = 1, AuthenticationError = -3 }

    public struct SavedGameMetadataUpdate
    {
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    class SavedGameClient : ISavedGameClient
    {
        class Metadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
        }

        /// <summary>
        /// Source and strategy are ignored here, unlike Play Games, which uses them to pick cached
        /// or network data and settle conflicts.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            bool signedIn = Social.localUser != null && Social.localUser.authenticated;
            completedCallback(signedIn ? SavedGameRequestStatus.Success : SavedGameRequestStatus.AuthenticationError, signedIn ? new Metadata { Filename = filename } : null);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, metadata.Filename + ".save"), updatedBinaryData);
            Debug.Log("Saved games: '" + metadata.Filename + "' saved for " + Social.localUser.userName + " (" + updatedBinaryData.Length + " bytes)");
            callback(SavedGameRequestStatus.Success, metadata);
        }
    }
}
